using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// A list of card items. Raises the click and pointer enter and exit of its items with the
    /// item's index. New items are copies of its inactive child "Template", made beside it.
    /// </summary>
    public class CardUIList<T> : MonoBehaviour where T : CardUIItem
    {
        protected List<T> _items = new List<T>();

        public event Action<int> onItemClicked;

        public event Action<int> onItemPointerEnter;

        public event Action<int> onItemPointerExit;

        public T add()
        {
            Transform template = transform.Find("Template");
            T item = Instantiate(template.GetComponent<T>(), template.parent);
            item.gameObject.SetActive(true);
            item.onClick += (i, e) => onItemClicked?.Invoke(_items.IndexOf(item));
            item.onPointerEnter += (i, e) => onItemPointerEnter?.Invoke(_items.IndexOf(item));
            item.onPointerExit += (i, e) => onItemPointerExit?.Invoke(_items.IndexOf(item));
            _items.Add(item);
            onItemAdded(item);
            return item;
        }

        public void clear()
        {
            foreach (T item in _items)
                item.destroy();
            _items.Clear();
        }

        public T getItem(int index)
        {
            return _items[index];
        }

        public int indexOf(T item)
        {
            return _items.IndexOf(item);
        }

        /// <summary>
        /// Lets a list relay more events of a new item.
        /// </summary>
        protected virtual void onItemAdded(T item)
        {
        }
    }
}
