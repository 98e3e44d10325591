/*
 * List of deck entries built from a template under a root transform. update passes the item count
 * and per-item view data to UIHelper.updateList, with callbacks that subscribe to each added
 * DeckListItem's events and unsubscribe from destroyed ones. Clicks, delete clicks and toggle
 * changes are re-raised as panel events carrying the item's position in _deckItemList.
 */
using BJSYGameCore.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class DeckViewPanel : MonoBehaviour
    {
        public event System.Action<int> onClickItemButton;
        public event System.Action<int> onClickItemDeleteButton;
        public event System.Action<int, bool> onItemToggleValueChanged;

        [SerializeField] private RectTransform _deckListRoot;
        [SerializeField] private List<RectTransform> _deckItemList = new List<RectTransform>();
        [SerializeField] private RectTransform _deckListItemTemplate;

        public RectTransform deckListRoot => _deckListRoot;
        public List<RectTransform> DeckItemList => _deckItemList;


        public void update(DeckListItemViewData[] deckViewData)
        {
            BJSYGameCore.UI.UIHelper.updateList(_deckListRoot, _deckListItemTemplate, _deckItemList, deckViewData.Length, (i,item) =>
            {
                var deckItem = item.GetComponentInChildren<DeckListItem>();
                var viewData = deckViewData[i];
                deckItem.updateView(viewData);
            }, onAddDeckListItem, onDestroyDeckListItem);
        }
        private void Awake()
        {
            // hide prefab
            if (_deckListItemTemplate.transform.parent == _deckListRoot)
            {
                // Only a template placed under the list root is deactivated, so it isn't shown as
                // a deck entry.
                _deckListItemTemplate.gameObject.SetActive(false);
            }
        }

        private void onAddDeckListItem(RectTransform item)
        {

            var deckListItem = item.GetComponent<DeckListItem>();

            deckListItem.onClick += onClickDeckListItemCallback;

            deckListItem.onClickDeleteButton += onClickItemDeleteButtonCallback;

            deckListItem.onToggleValueChanged += onDeckListItemToggleValueChangedCallback;

        }
        /// <summary>
        /// Unhooks the same three handlers added in onAddDeckListItem, so a removed item no longer
        /// forwards events to this panel.
        /// </summary>
        private void onDestroyDeckListItem(RectTransform item)
        {
            var deckListItem = item.GetComponent<DeckListItem>();

            deckListItem.onClick -= onClickDeckListItemCallback;

            deckListItem.onClickDeleteButton -= onClickItemDeleteButtonCallback;

            deckListItem.onToggleValueChanged -= onDeckListItemToggleValueChangedCallback;
        }
        private void onClickDeckListItemCallback(DeckListItem item)
        {
            // The index is the item's position in _deckItemList; List.IndexOf gives -1 when its
            // transform isn't in that list.
            onClickItemButton?.Invoke(_deckItemList.IndexOf((item.transform) as RectTransform));
        }
        private void onClickItemDeleteButtonCallback(DeckListItem item)
        {
            onClickItemDeleteButton?.Invoke(_deckItemList.IndexOf((item.transform) as RectTransform));
        }
        private void onDeckListItemToggleValueChangedCallback(DeckListItem item, bool value)
        {
            onItemToggleValueChanged?.Invoke(_deckItemList.IndexOf((item.transform) as RectTransform), value);
        }
    }
}
