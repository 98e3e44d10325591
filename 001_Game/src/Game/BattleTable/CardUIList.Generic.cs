using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// A list of card items. Raises the click and pointer enter and exit of its items with the
    /// item's index.
    /// </summary>
    public class CardUIList<T> : MonoBehaviour where T : CardUIItem
    {
        protected List<T> _items = new List<T>();

        public event Action<int> onItemClicked;

        public event Action<int> onItemPointerEnter;

        public event Action<int> onItemPointerExit;

        public T add()
        {
            throw new NotImplementedException();
        }

        public void clear()
        {
            throw new NotImplementedException();
        }

        public T getItem(int index)
        {
            return _items[index];
        }

        public int indexOf(T item)
        {
            return _items.IndexOf(item);
        }
    }
}
