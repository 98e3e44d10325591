using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
    /// <summary>
    /// A player's hand. Relays the pointer and drag events of its cards with the list, and a click on
    /// its blocker (shown while the hand is zoomed in). New cards are copies of its inactive child
    /// "Template"; the cards lie in a row along x, spaced wider while zoomed in, unless one ignores
    /// the alignment.
    /// </summary>
    public class HandList : MonoBehaviour
    {
        [SerializeField]
        private HandItem _template;

        [SerializeField]
        private MeshButton _blocker;

        [SerializeField]
        private float _spacing = 1.5f;

        [SerializeField]
        private float _zoomInSpacing = 2.5f;

        /// <summary>
        /// Size of the hand's area on x and z, around the list's origin.
        /// </summary>
        [SerializeField]
        private Vector2 _areaSize = new Vector2(12, 3);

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

        private void Awake()
        {
            _template = transform.Find("Template").GetComponent<HandItem>();
            _blocker = transform.Find("Blocker").GetComponent<MeshButton>();
            _blocker.onClick += () => onBlockerClick?.Invoke(this);
            _blocker.gameObject.SetActive(false);
        }

        public HandItem addHand()
        {
            return insertHand(_items.Count);
        }

        public HandItem insertHand(int position)
        {
            HandItem item = Instantiate(_template, transform);
            item.gameObject.SetActive(true);
            TableCard card = item.card;
            card.onClick += (c, e) => onHandItemClick?.Invoke(item, this, e);
            card.onPointerEnter += (c, e) => onHandItemPointerEnter?.Invoke(item, this, e);
            card.onPointerExit += (c, e) => onHandItemPointerExit?.Invoke(item, this, e);
            card.onBeginDrag += (c, e) => onHandItemBeginDrag?.Invoke(item, this, e);
            card.onDrag += (c, e) => onHandItemDrag?.Invoke(item, this, e);
            card.onEndDrag += (c, e) => onHandItemEndDrag?.Invoke(item, this, e);
            _items.Insert(Mathf.Clamp(position, 0, _items.Count), item);
            return item;
        }

        /// <summary>
        /// Returns false when the item is not in this hand. The item is destroyed; immediate takes it
        /// off the table at once, not at the end of the frame.
        /// </summary>
        public bool removeHand(HandItem item, bool immediate)
        {
            if (!_items.Remove(item))
                return false;
            if (immediate)
                item.gameObject.SetActive(false);
            item.destroy();
            return true;
        }

        public void clear()
        {
            foreach (HandItem item in _items)
                item.destroy();
            _items.Clear();
        }

        public void zoomIn()
        {
            isZoomIn = true;
            _blocker.gameObject.SetActive(true);
        }

        public void zoomOut()
        {
            isZoomIn = false;
            _blocker.gameObject.SetActive(false);
        }

        /// <summary>
        /// True when localPosition, in this list's local space, lies over the hand.
        /// </summary>
        public bool containsPosition(Vector3 localPosition)
        {
            return Mathf.Abs(localPosition.x) <= _areaSize.x / 2 && Mathf.Abs(localPosition.z) <= _areaSize.y / 2;
        }

        /// <summary>
        /// Puts each card that keeps to the alignment at its place in the row.
        /// </summary>
        internal void align()
        {
            float spacing = isZoomIn ? _zoomInSpacing : _spacing;
            for (int i = 0; i < _items.Count; i++)
            {
                if (!_items[i].ignoreAlign)
                    _items[i].transform.localPosition = new Vector3((i - (_items.Count - 1) / 2f) * spacing, 0, 0);
            }
        }
    }
}
