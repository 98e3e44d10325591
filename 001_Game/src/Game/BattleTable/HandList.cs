using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
    /// <summary>
    /// A player's hand. Relays the pointer and drag events of its cards with the list, and a click on
    /// its blocker (shown while the hand is zoomed in).
    /// </summary>
    public class HandList : MonoBehaviour
    {
        private List<HandItem> _items = new List<HandItem>();

        public int count => _items.Count;

        public bool isZoomIn { get; private set; }

        public event Action<HandList> onBlockerClick;

        public event Action<HandItem, HandList, PointerEventData> onHandItemClick;

        public event Action<HandItem, HandList, PointerEventData> onHandItemPointerEnter;

        public event Action<HandItem, HandList, PointerEventData> onHandItemPointerExit;

        public event Action<HandItem, HandList, PointerEventData> onHandItemBeginDrag;

        public event Action<HandItem, HandList, PointerEventData> onHandItemDrag;

        public event Action<HandItem, HandList, PointerEventData> onHandItemEndDrag;

        public HandItem addHand()
        {
            throw new NotImplementedException();
        }

        public HandItem insertHand(int position)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns false when the item is not in this hand.
        /// </summary>
        public bool removeHand(HandItem item, bool immediate)
        {
            throw new NotImplementedException();
        }

        public void clear()
        {
            throw new NotImplementedException();
        }

        public void zoomIn()
        {
            throw new NotImplementedException();
        }

        public void zoomOut()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// True when localPosition, in this list's local space, lies over the hand.
        /// </summary>
        public bool containsPosition(Vector3 localPosition)
        {
            throw new NotImplementedException();
        }
    }
}
