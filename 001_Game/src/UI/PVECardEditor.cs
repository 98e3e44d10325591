/*
 * Runs the card editor UI: a card face page and a deck page, a gem inventory, the card's gem slot
 * groups and floating gems shown while dragging. It moves no gems itself. Drag events from
 * inventory gems and slot groups are turned into list indices and raised. Its public methods let a
 * listener create dragging gems, find the slot under the pointer, and fetch gems or slots by those
 * same indices. The index lists are rebuilt on each update, and every dragging gem is tracked
 * until it destroys itself.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Game;
using TouhouCardEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI {
	public class PVECardEditor : MonoBehaviour {
		[SerializeField] private Card _card = default;

		/// <summary>
		/// The selected-card content and the not-selected note are toggled as opposites by
		/// setCardSelected.
		/// </summary>
		[SerializeField] private GameObject _cardPageContent = default;
		[SerializeField] private GameObject _cardPageNotSelectedNote = default;
		
		[SerializeField] private Button _cardFacePageButton = default;
		[SerializeField] private Button _deckPageButton = default;
		[SerializeField] private GameObject _cardPage = default;
		[SerializeField] private GameObject _deckPage = default;
		[SerializeField] private GameObject _cardPageIndicator = default;
		[SerializeField] private GameObject _deckPageIndicator = default;
		
		[SerializeField] private Button _closeButton = default;

		[SerializeField] private ElementList _gemInventoryElementList = default;
		[SerializeField] private ElementList _gemSlotGroupElementList = default;
		[SerializeField] private DeckCardList _deckCardList = default;

		[SerializeField] private GameObject _draggingGemTemplate = default;
		[SerializeField] private Transform _draggingGemRoot = default;

		/// <summary>
		/// Entries are appended in the order ElementList runs the per-item callback.
		/// getInventoryGem(i) matches view data i only while that order runs upward from 0.
		/// </summary>
		private List<CardGem> _gemInventoryList = new List<CardGem>();
		private List<CardGemSlotGroup> _gemSlotGroupList = new List<CardGemSlotGroup>();

		/// <summary>
		/// Holds every gem made by createDraggingGem until its onDestroy removes it. resetDragging
		/// destroys all of them.
		/// </summary>
		[SerializeField] private List<DraggingCardGem> _draggingGems = new List<DraggingCardGem>();

		public event Action onCloseClicked;
		public event Action<int, PointerEventData> onInventoryGemBeginDrag;
		public event Action<int, PointerEventData> onInventoryGemDrag;
		public event Action<int, PointerEventData> onInventoryGemEndDrag;
		public event Action<int, int, PointerEventData> onSlotGemBeginDrag;
		public event Action<int, int, PointerEventData> onSlotGemDrag;
		public event Action<int, int, PointerEventData> onSlotGemEndDrag;
		public event Action<int, PointerEventData> onDeckItemClicked;
		public event Action<int, PointerEventData> onDeckItemPointerEnter;
		public event Action<int, PointerEventData> onDeckItemPointerExit;

		/// <summary>
		/// Awaits the card view load, so callers that await this task see the card face filled in.
		/// </summary>
		public async Task setCard(CardDefine define, CardManager cardManager) {
			await UIHelper.setCardDefine(_card, define, cardManager);
		}

		public void setCardSelected(bool value) {
			_cardPageContent.SetActive(value);
			_cardPageNotSelectedNote.SetActive(!value);
		}

		public void updateGemInventory(CardGemViewData[] viewDatas) {
			// The list is cleared first because the per-item callback appends to it. Without the
			// clear, a second update would leave the old gems in front and shift every index.
			_gemInventoryList.Clear();
			_gemInventoryElementList.updateList(viewDatas.Length, (i, rect) => {
				var gem = rect.GetComponent<CardGem>();
				var viewData = viewDatas[i];
				gem.update(viewData);
				_gemInventoryList.Add(gem);
			}, (rect) => {
				// The subscribe lambda and the unsubscribe lambda use the same three method
				// references, so the unsubscribe removes exactly what was added.
				var gem = rect.GetComponent<CardGem>();
				gem.onBeginDrag += onInventoryGemBeginDragCallback;
				gem.onDrag += onInventoryGemDragCallback;
				gem.onEndDrag += onInventoryGemEndDragCallback;
			}, (rect) => {
				var gem = rect.GetComponent<CardGem>();
				gem.onBeginDrag -= onInventoryGemBeginDragCallback;
				gem.onDrag -= onInventoryGemDragCallback;
				gem.onEndDrag -= onInventoryGemEndDragCallback;
			});
		}

		public void updateGemSlot(CardGemSlotGroupViewData[] viewDatas) {
			// Cleared for the same reason as the inventory list. getSlot and
			// getHoveredGemSlotIndex both index into this list.
			_gemSlotGroupList.Clear();
			_gemSlotGroupElementList.updateList(viewDatas.Length, (i, rect) => {
				var group = rect.GetComponent<CardGemSlotGroup>();
				var viewData = viewDatas[i];
				group.update(viewData);
				_gemSlotGroupList.Add(group);
			}, (rect) => {
				var group = rect.GetComponent<CardGemSlotGroup>();
				group.onSlotBeginDrag += onSlotGemBeginDragCallback;
				group.onSlotDrag += onSlotGemDragCallback;
				group.onSlotEndDrag += onSlotGemEndDragCallback;
			}, (rect) => {
				var group = rect.GetComponent<CardGemSlotGroup>();
				group.onSlotBeginDrag -= onSlotGemBeginDragCallback;
				group.onSlotDrag -= onSlotGemDragCallback;
				group.onSlotEndDrag -= onSlotGemEndDragCallback;
			});
		}

		/// <summary>
		/// Indexes the list directly, so an index from before the last updateGemInventory may point
		/// at a different gem or be out of range.
		/// </summary>
		public CardGem getInventoryGem(int index) {
			return _gemInventoryList[index];
		}

		/// <summary>
		/// The group index goes straight into the List indexer. A -1 from a missed
		/// getHoveredGemSlotIndex therefore throws ArgumentOutOfRangeException, so callers check
		/// for it first.
		/// </summary>
		public CardGemSlot getSlot(int groupIndex, int slotIndex) {
			return _gemSlotGroupList[groupIndex].getSlot(slotIndex);
		}

		public CardGem getSlotGem(int groupIndex, int slotIndex) {
			return getSlot(groupIndex, slotIndex).getGem();
		}

		public DraggingCardGem createDraggingGem(CardGemViewData viewData) {
			// Awake deactivates the template, so each clone must be activated here. The clone
			// subscribes removeDraggingGem so that _draggingGems drops it when it destroys itself,
			// whether it got back to its source or resetDragging destroyed it.
			var draggingGemObj = Instantiate(_draggingGemTemplate, _draggingGemRoot);
			draggingGemObj.SetActive(true);
			var draggingGem = draggingGemObj.GetComponent<DraggingCardGem>();
			draggingGem.gem.update(viewData);
			draggingGem.onDestroy += removeDraggingGem;
			_draggingGems.Add(draggingGem);
			return draggingGem;
		}

		public void resetDragging() {
			// Iterates over a copy because each destroy raises onDestroy, which removes the gem
			// from _draggingGems during the loop. Enumerating the list itself would throw
			// InvalidOperationException.
			foreach (var draggingGem in _draggingGems.ToArray()) {
				draggingGem.destroy();
			}
		}

		/// <summary>
		/// Raycasts all UI under the pointer and walks the hits in the order RaycastAll returns
		/// them. It returns the group and slot index of the first hit whose slot belongs to a
		/// current group. A hit on a slot that no group knows is skipped, and the next hit is
		/// tried.
		/// </summary>
		public (int group, int index) getHoveredGemSlotIndex(PointerEventData pointer) {
			var results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(pointer, results);
			foreach (var result in results) {
				// GetComponentInParent also matches a CardGemSlot on the hit object itself, so a
				// hit on a child graphic of a slot still counts.
				var slot = result.gameObject.GetComponentInParent<CardGemSlot>();
				if (slot != null) {
					for (int groupIndex=0; groupIndex<_gemSlotGroupList.Count; groupIndex++) {
						var group = _gemSlotGroupList[groupIndex];
						var index = group.indexOf(slot);
						if (index >= 0) {
							return (groupIndex, index);
						}
					}
				}
			}
			// (-1, -1) means no known slot is under the pointer, for example when a gem is dropped
			// over empty space.
			return (-1, -1);
		}

		public void updateDeck(DeckCardViewData[] viewDatas) {
			_deckCardList.update(viewDatas);
		}

		public void displayCardPage() {
			displayPage(_cardPage, _cardPageIndicator);
		}

		public void displayDeckPage() {
			displayPage(_deckPage, _deckPageIndicator);
		}
		
		private void Awake() {
			// Hides the template so only clones made by createDraggingGem are ever visible.
			_draggingGemTemplate.SetActive(false);
			_cardFacePageButton.onClick.AddListener(onCardFacePageButtonClicked);
			_deckPageButton.onClick.AddListener(onDeckPageButtonClicked);
			_deckCardList.onDeckItemClicked += onDeckItemClickedCallback;
			_deckCardList.onDeckItemPointerEnter += onDeckItemPointerEnterCallback;
			_deckCardList.onDeckItemPointerExit += onDeckItemPointerExitCallback;
			_closeButton.onClick.AddListener(() => onCloseClicked?.Invoke());
		}

		private void OnEnable() {
			// Destroys any dragging gems left over from the last time the editor was shown.
			resetDragging();
		}

		private void displayPage(GameObject toDisplay, GameObject indicator) {
			// All four objects are hidden before the requested pair is shown. Showing first and
			// then hiding would leave the target off whenever it is one of these four.
			_cardPage.SetActive(false);
			_deckPage.SetActive(false);
			_cardPageIndicator.SetActive(false);
			_deckPageIndicator.SetActive(false);
			toDisplay.SetActive(true);
			indicator.SetActive(true);
		}
		
		private void onCardFacePageButtonClicked() {
			displayCardPage();
		}

		private void onDeckPageButtonClicked() {
			displayDeckPage();
		}

		private void onDeckItemClickedCallback(int index, PointerEventData pointer) {
			onDeckItemClicked?.Invoke(index, pointer);
		}

		private void onDeckItemPointerEnterCallback(int index, PointerEventData pointer) {
			onDeckItemPointerEnter?.Invoke(index, pointer);
		}
		
		private void onDeckItemPointerExitCallback(int index, PointerEventData pointer) {
			onDeckItemPointerExit?.Invoke(index, pointer);
		}

		private void onInventoryGemBeginDragCallback(CardGem gem, PointerEventData eventData) {
			// The index is taken from the element list using the gem's RectTransform, not from
			// _gemInventoryList. If the transform is not a RectTransform, the cast passes null.
			onInventoryGemBeginDrag?.Invoke(_gemInventoryElementList.indexOf(gem.transform as RectTransform), eventData);
		}

		private void onInventoryGemDragCallback(CardGem gem, PointerEventData eventData) {
			onInventoryGemDrag?.Invoke(_gemInventoryElementList.indexOf(gem.transform as RectTransform), eventData);
		}

		private void onInventoryGemEndDragCallback(CardGem gem, PointerEventData eventData) {
			onInventoryGemEndDrag?.Invoke(_gemInventoryElementList.indexOf(gem.transform as RectTransform), eventData);
		}

		private void onSlotGemBeginDragCallback(CardGemSlotGroup gem, int index, PointerEventData eventData) {
			// Here the sender is a slot group. Its position in the group element list becomes the
			// first argument, and the slot index inside the group is passed through unchanged.
			onSlotGemBeginDrag?.Invoke(_gemSlotGroupElementList.indexOf(gem.transform as RectTransform), index, eventData);
		}
		
		private void onSlotGemDragCallback(CardGemSlotGroup gem, int index, PointerEventData eventData) {
			onSlotGemDrag?.Invoke(_gemSlotGroupElementList.indexOf(gem.transform as RectTransform), index, eventData);
		}

		private void onSlotGemEndDragCallback(CardGemSlotGroup gem, int index, PointerEventData eventData) {
			onSlotGemEndDrag?.Invoke(_gemSlotGroupElementList.indexOf(gem.transform as RectTransform), index, eventData);
		}
		
		/// <summary>
		/// Runs from each dragging gem's onDestroy. List.Remove returns false and changes nothing
		/// if the gem is not tracked.
		/// </summary>
		private void removeDraggingGem(DraggingCardGem gem) {
			_draggingGems.Remove(gem);
		}

		/// <summary>
		/// Exposes the deck list so callers can reach its items directly, for example on the hover
		/// events raised above.
		/// </summary>
		public DeckCardList deckCardList => _deckCardList;
	}
}
