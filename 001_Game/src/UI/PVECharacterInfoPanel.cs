/*
 * Shows one character's name, portrait, description and deck, and re-raises its button clicks and
 * deck hover events as plain events. PVERoomPanel uses it for both the player and the enemy panel.
 * Any of the four buttons may be left unassigned and is wired only when present. The deck view is
 * wired unconditionally, so it must be assigned.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityUIExtensions;
using Button = UnityEngine.UI.Button;

namespace UI {
	public class PVECharacterInfoPanel : MonoBehaviour {
		[SerializeField] private TextMeshProUGUI _masterName = default;
		[SerializeField] private Image _masterImage = default;
		[SerializeField] private TextMeshProUGUI _descText = default;
		[SerializeField] private Button _confirmButton = default;
		[SerializeField] private Button _giveUpButton = default;
		[SerializeField] private Button _quitButton = default;
		[SerializeField] private Button _inventoryButton = default;
		[SerializeField] private DeckCardList _deckView = default;

		public event Action onConfirmClicked;
		public event Action onGiveUpClicked;
		public event Action onQuitClicked;
		public event Action onInventoryClicked;
		public event Action<int, PointerEventData> onDeckItemPointerEnter;
		public event Action<int, PointerEventData> onDeckItemPointerExit;

		/// <summary>
		/// Sets all three fields together. A null sprite leaves the Image without a sprite.
		/// </summary>
		public void update(string name, Sprite sprite, string desc) {
			_masterName.text = name;
			_masterImage.sprite = sprite;
			_descText.text = desc;
		}

		public void updateDeck(DeckCardViewData[] viewDatas) {
			_deckView.update(viewDatas);
		}

		private void Awake() {
			// Unity's overloaded bool conversion treats an unassigned or destroyed button as
			// false, so a missing button just raises no event.
			if (_confirmButton) {
				_confirmButton.onClick.AddListener(() => onConfirmClicked?.Invoke());
			}
			if (_giveUpButton) {
				_giveUpButton.onClick.AddListener(() => onGiveUpClicked?.Invoke());
			}
			if (_quitButton) {
				_quitButton.onClick.AddListener(() => onQuitClicked?.Invoke());
			}
			if (_inventoryButton) {
				_inventoryButton.onClick.AddListener(() => onInventoryClicked?.Invoke());
			}
			// The lambdas read the event field when they run, so listeners added after Awake still
			// receive hover events. Listeners get the pointer data unchanged.
			_deckView.onDeckItemPointerEnter += (i, data) => 
					onDeckItemPointerEnter?.Invoke(i, data);
			_deckView.onDeckItemPointerExit += (i, data) => 
					onDeckItemPointerExit?.Invoke(i, data);
		}

		public DeckCardList deckCardList => _deckView;

		public Button confirmButton => _confirmButton;
	}
}
