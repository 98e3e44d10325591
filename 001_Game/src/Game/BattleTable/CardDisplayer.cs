/*
 * Shows a TableCard together with its buff list, and keeps the shown panel inside the parent's
 * vertical bounds by sliding this object up or down.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.BattleTable {
	public class CardDisplayer : MonoBehaviour {
		[SerializeField]
		private RectTransform _rootTransform;

		[SerializeField]
		private TableCard _card;

		[SerializeField]
		private CardBuffList _buffList;

		public TableCard card => _card;

		public void setVisible(bool visible) {
			base.gameObject.SetActive(visible);
		}

		public void setBuffs(CardBuffListItemViewData[] buffs) {
			_buffList.updateBuffs(buffs);
		}

		public void limitCanvasHeight() {
			// Rebuilds layout first so the root's offsets already include the current buff list
			// size.
			LayoutRebuilder.ForceRebuildLayoutImmediate(_rootTransform);
			RectTransform rectTransform = transform as RectTransform;
			RectTransform parentTransform = transform.parent as RectTransform;
			// Parent's bottom edge expressed relative to this object's pivot.
			float yMin = parentTransform.rect.yMin - rectTransform.localPosition.y;
			// Bottom edge of the root relative to the pivot. Example: pivot 0.5, height 400,
			// anchorMin.y 0, offsetMin.y -20 gives -220, which is compared against yMin.
			float rootBottom = (_rootTransform.anchorMin.y - rectTransform.pivot.y) * rectTransform.rect.height + _rootTransform.offsetMin.y;
			if (rootBottom < yMin) {
				rectTransform.anchoredPosition += Vector2.up * (yMin - rootBottom);
			}
			// Measured after any upward shift, since localPosition has moved; if the panel is
			// taller than the parent, this second shift wins and the top edge fits.
			float yMax = parentTransform.rect.yMax - rectTransform.localPosition.y;
			float rootTop = (_rootTransform.anchorMax.y - rectTransform.pivot.y) * rectTransform.rect.height + _rootTransform.offsetMax.y;
			if (rootTop > yMax) {
				rectTransform.anchoredPosition += Vector2.down * (rootTop - yMax);
			}
		}
	}
}
