using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// The secrets shown above a master. Relays the pointer enter and exit of its secrets. New
    /// secrets are copies of its inactive child "Template"; they stand in a row along x.
    /// </summary>
    public class HeadSlots : MonoBehaviour
    {
        [SerializeField]
        private Secret _template;

        [SerializeField]
        private float _spacing = 1;

        private List<Secret> _items = new List<Secret>();

        public event Action<Secret, HeadSlots> onItemPointerEnter;

        public event Action<Secret, HeadSlots> onItemPointerExit;

        private void Awake()
        {
            _template = transform.Find("Template").GetComponent<Secret>();
        }

        /// <summary>
        /// Makes a new secret view for these slots; addItem puts it in place.
        /// </summary>
        public Secret createItem()
        {
            Secret item = Instantiate(_template, transform);
            item.gameObject.SetActive(true);
            item.card.onPointerEnter += (c, e) => onItemPointerEnter?.Invoke(item, this);
            item.card.onPointerExit += (c, e) => onItemPointerExit?.Invoke(item, this);
            return item;
        }

        public void addItem(Secret item)
        {
            _items.Add(item);
        }

        /// <summary>
        /// Returns false when the secret is not in these slots.
        /// </summary>
        public bool removeItem(Secret item)
        {
            return _items.Remove(item);
        }

        /// <summary>
        /// Removes and destroys every secret.
        /// </summary>
        internal void clear()
        {
            foreach (Secret item in _items)
                item.destroy();
            _items.Clear();
        }

        /// <summary>
        /// Puts each secret at its place in the row.
        /// </summary>
        internal void align()
        {
            for (int i = 0; i < _items.Count; i++)
                _items[i].transform.localPosition = new Vector3((i - (_items.Count - 1) / 2f) * _spacing, 0, 0);
        }
    }
}
