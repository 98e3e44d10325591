/*
 * Wraps a card view and a button as one selectable choice. update loads a card define into the
 * view asynchronously, and a button click is raised with this component so a listener can tell
 * which choice fired.
 */
using System;
using System.Threading.Tasks;
using Game;
using TouhouCardEngine;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
	public class PVECardChoice : MonoBehaviour {
		[SerializeField] private Card _card = default;
		[SerializeField] private Button _button = default;
		
		public event Action<PVECardChoice> onClicked;
		
		public void setSelected(bool selected) {
		}

		public async Task update(CardDefine card, CardManager cardManager) {
			await UIHelper.setCardDefine(_card, card, cardManager);
		}

		private void Awake() {
			_button.onClick.AddListener(onClickedCallback);
		}

		private void onClickedCallback() {
			onClicked?.Invoke(this);
		}
	}
}
