/*
 * Thin facade over a virtual list layout group for showing cards: callers set the item count, map
 * an item's RectTransform back to its index, and subscribe to the enable, disable and update item
 * events, which are forwarded straight to the layout group.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class CardListPanel : MonoBehaviour
    {
        [SerializeField] private GameObject _cardList;
        [SerializeField] private ScrollRect _cardListScrollRect;
        [SerializeField] private BJSYGameCore.UI.VirtualListLayoutGroup _cardListLayoutGroup;

        public void setCardListActive(bool value)
        {
            _cardList.SetActive(value);
        }
        public void updateCardListCount(int count)
        {
            _cardListLayoutGroup.setCount(count);
        }
        public int getCardItemIndex(RectTransform rect) {
            return _cardListLayoutGroup.getItemIndex(rect);
        }

        //Native methods
        protected void Awake()
        {
            // hide prefab
            if (_cardListLayoutGroup.cellPrefab.transform.parent == _cardListLayoutGroup.transform)
            {
                // Only a template sitting directly under the layout group is deactivated, so it
                // isn't shown as a list entry; a template kept elsewhere is left as it is.
                _cardListLayoutGroup.cellPrefab.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Handlers are added to and removed from the layout group's own event, so the panel stores
        /// no delegates of its own.
        /// </summary>
        public event Action<int, RectTransform> onEnableCardListItem
        {
            add => _cardListLayoutGroup.onEnableItem += value;
            remove => _cardListLayoutGroup.onEnableItem -= value;
        }
        public event Action<int, RectTransform> onDisableCardListItem
        {
            add => _cardListLayoutGroup.onDisableItem += value;
            remove => _cardListLayoutGroup.onDisableItem -= value;
        }
        public event Action<int, RectTransform> onUpdateCardListItem
        {
            add => _cardListLayoutGroup.onUpdateItem += value;
            remove => _cardListLayoutGroup.onUpdateItem-= value;
        }
        public ScrollRect cardListScrollRect => _cardListScrollRect;

    }

}
