using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI {
	/// <summary>
	/// The view of a gem slot: its frame and the gem in it. The gem's drag events are reported
	/// with the slot.
	/// </summary>
	public class CardGemSlot : MonoBehaviour {
		[SerializeField] private Image _frameImage = default;
		[SerializeField] private CardGem _gem = default;

		public event Action<CardGemSlot, PointerEventData> onGemBeginDrag;
		public event Action<CardGemSlot, PointerEventData> onGemDrag;
		public event Action<CardGemSlot, PointerEventData> onGemEndDrag;

		public void update(CardGemSlotViewData viewData) {
			_frameImage.sprite = viewData.frameSprite;
			_gem.update(viewData.gemViewData);
		}

		public CardGem getGem() {
			return _gem;
		}

		private void Awake() {
			autoBind();
			_gem.onBeginDrag += (gem, data) => onGemBeginDrag?.Invoke(this, data);
			_gem.onDrag += (gem, data) => onGemDrag?.Invoke(this, data);
			_gem.onEndDrag += (gem, data) => onGemEndDrag?.Invoke(this, data);
		}

		public void autoBind() {
			_frameImage = transform.Find("Frame").GetComponent<Image>();
			_gem = transform.Find("Gem").GetComponent<CardGem>();
		}
	}
}
