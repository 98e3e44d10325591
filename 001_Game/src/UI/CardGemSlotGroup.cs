using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI {
	/// <summary>
	/// The view of a group of gem slots. Slot drag events are reported with the group and the
	/// slot's index in it.
	/// </summary>
	public class CardGemSlotGroup : MonoBehaviour {
		[SerializeField] private ElementList _slotList = default;

		public event Action<CardGemSlotGroup, int, PointerEventData> onSlotBeginDrag;
		public event Action<CardGemSlotGroup, int, PointerEventData> onSlotDrag;
		public event Action<CardGemSlotGroup, int, PointerEventData> onSlotEndDrag;

		public void update(CardGemSlotGroupViewData viewData) {
			var slots = viewData.slotsViewData;
			_slotList.updateList(slots.Length, (i, rect) => {
				rect.GetComponent<CardGemSlot>().update(slots[i]);
			}, (rect) => {
				var slot = rect.GetComponent<CardGemSlot>();
				slot.onGemBeginDrag += onSlotBeginDragCallback;
				slot.onGemDrag += onSlotDragCallback;
				slot.onGemEndDrag += onSlotEndDragCallback;
			}, (rect) => {
				var slot = rect.GetComponent<CardGemSlot>();
				slot.onGemBeginDrag -= onSlotBeginDragCallback;
				slot.onGemDrag -= onSlotDragCallback;
				slot.onGemEndDrag -= onSlotEndDragCallback;
			});
		}

		/// <summary>
		/// Returns null for an index with no slot.
		/// </summary>
		public CardGemSlot getSlot(int index) {
			return _slotList.getElement<CardGemSlot>(index);
		}

		/// <summary>
		/// Returns -1 for a slot not in this group.
		/// </summary>
		public int indexOf(CardGemSlot slot) {
			return _slotList.indexOf(slot);
		}

		private void onSlotBeginDragCallback(CardGemSlot slot, PointerEventData data) {
			onSlotBeginDrag?.Invoke(this, indexOf(slot), data);
		}

		private void onSlotDragCallback(CardGemSlot slot, PointerEventData data) {
			onSlotDrag?.Invoke(this, indexOf(slot), data);
		}

		private void onSlotEndDragCallback(CardGemSlot slot, PointerEventData data) {
			onSlotEndDrag?.Invoke(this, indexOf(slot), data);
		}
	}
}
