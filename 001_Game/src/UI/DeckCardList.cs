/*
 * Keeps one DeckCardListItem row per view data entry, built from a template, and turns each row's
 * pointer and drag events into events carrying the row's index. The index is found by looking the
 * row up in _itemList when the event fires, so it follows the list's current order. Handlers are
 * added in onAddItem and removed in onDestroyItem, the hooks passed to updateList for rows it
 * makes and removes. A preview card, hidden at start, can be shown and moved to the height of any
 * row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    /// <summary>
    /// The card list of a deck, one row per card, with a preview card shown beside the hovered
    /// row. Row events are reported with the row's index, which is the index of its view data.
    /// </summary>
    public class DeckCardList : MonoBehaviour
    {
        #region 组件
        [SerializeField]
        private RectTransform _listRoot;
        [SerializeField]
        private RectTransform _itemTemplate;
        /// <summary>
        /// Rows made from the template, in display order. A row's position here is the index
        /// reported in its events and the index of its view data.
        /// </summary>
        [SerializeField]
        private List<RectTransform> _itemList = new List<RectTransform>();
        [SerializeField]
        private Card _previewCard;
        #endregion

        #region 事件
        public event Action<int, PointerEventData> onDeckItemClicked;
        public event Action<int, PointerEventData> onDeckItemPointerEnter;
        public event Action<int, PointerEventData> onDeckItemPointerExit;
        public event Action<int, PointerEventData> onDeckItemBeginDrag;
        public event Action<int, PointerEventData> onDeckItemDrag;
        public event Action<int, PointerEventData> onDeckItemEndDrag;
        #endregion

        public Card previewCard => _previewCard;

        public void update(DeckCardViewData[] viewDatas)
        {
            // updateList brings the number of rows to viewDatas.Length, fills row i from
            // viewDatas[i], and is given onAddItem and onDestroyItem for rows it makes and
            // removes.
            BJSYGameCore.UI.UIHelper.updateList(_listRoot, _itemTemplate, _itemList, viewDatas.Length, (i, item) =>
            {
                item.GetComponent<DeckCardListItem>().updateView(viewDatas[i]);
            }, onAddItem, onDestroyItem);
        }

        public DeckCardListItem getListItem(int index)
        {
            // Out-of-range indices, -1 included, give null rather than throwing.
            if (index < 0 || index >= _itemList.Count)
                return null;
            return _itemList[index].GetComponent<DeckCardListItem>();
        }

        public void setPreviewCardVisible(bool visible)
        {
            _previewCard.gameObject.SetActive(visible);
        }

        /// <summary>
        /// Moves the preview card to the height of the row at index.
        /// </summary>
        public void setPreviewCardPosition(int index)
        {
            if (index < 0 || index >= _itemList.Count)
                return;
            // Only y changes, so the preview keeps its x and z and lines up with the row
            // vertically. World positions are used, so this holds whatever the rows' parents are.
            Vector3 position = _previewCard.transform.position;
            position.y = _itemList[index].position.y;
            _previewCard.transform.position = position;
        }

        public void hidePreviewCard()
        {
            setPreviewCardVisible(false);
        }

        private void Awake()
        {
            // The template is hidden only when it sits under _listRoot among the rows.
            if (_itemTemplate.parent == _listRoot)
            {
                _itemTemplate.gameObject.SetActive(false);
            }
            hidePreviewCard();
        }

        private void onAddItem(RectTransform rect)
        {
            var item = rect.GetComponent<DeckCardListItem>();
            // Each handler added here has a matching removal in onDestroyItem; adding another
            // event means updating both.
            item.onClick += onClickItemCallback;
            item.onPointerEnter += onPointerEnterItemCallback;
            item.onPointerExit += onPointerExitItemCallback;
            item.onBeginDrag += onBeginDragItemCallback;
            item.onDrag += onDragItemCallback;
            item.onEndDrag += onEndDragItemCallback;
        }

        private void onDestroyItem(RectTransform rect)
        {
            var item = rect.GetComponent<DeckCardListItem>();
            item.onClick -= onClickItemCallback;
            item.onPointerEnter -= onPointerEnterItemCallback;
            item.onPointerExit -= onPointerExitItemCallback;
            item.onBeginDrag -= onBeginDragItemCallback;
            item.onDrag -= onDragItemCallback;
            item.onEndDrag -= onEndDragItemCallback;
        }

        private int indexOf(CardViewDeckCardListItem item)
        {
            // IndexOf gives -1 for a row not in _itemList, and that -1 is passed to the listeners
            // unchanged.
            return _itemList.IndexOf(item.transform as RectTransform);
        }

        private void onClickItemCallback(CardViewDeckCardListItem item, PointerEventData data)
        {
            onDeckItemClicked?.Invoke(indexOf(item), data);
        }

        private void onPointerEnterItemCallback(CardViewDeckCardListItem item, PointerEventData data)
        {
            onDeckItemPointerEnter?.Invoke(indexOf(item), data);
        }

        private void onPointerExitItemCallback(CardViewDeckCardListItem item, PointerEventData data)
        {
            onDeckItemPointerExit?.Invoke(indexOf(item), data);
        }

        private void onBeginDragItemCallback(CardViewDeckCardListItem item, PointerEventData data)
        {
            onDeckItemBeginDrag?.Invoke(indexOf(item), data);
        }

        private void onDragItemCallback(CardViewDeckCardListItem item, PointerEventData data)
        {
            onDeckItemDrag?.Invoke(indexOf(item), data);
        }

        private void onEndDragItemCallback(CardViewDeckCardListItem item, PointerEventData data)
        {
            onDeckItemEndDrag?.Invoke(indexOf(item), data);
        }
    }
}
