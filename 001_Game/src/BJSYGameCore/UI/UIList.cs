using System.Collections.Generic;
using UnityEngine;

namespace BJSYGameCore.UI
{
    /// <summary>
    /// A list whose items are copies of a template item, made beside it.
    /// </summary>
    public abstract class UIList<T> : UIObject where T : Component
    {
        [SerializeField]
        private T _defaultItem;
        [SerializeField]
        private List<T> _items = new List<T>();

        /// <summary>
        /// The template item; getDefaultItem gives it when none is set.
        /// </summary>
        public T defaultItem
        {
            get
            {
                if (_defaultItem == null)
                    _defaultItem = getDefaultItem();
                return _defaultItem;
            }
            protected set { _defaultItem = value; }
        }

        protected abstract T getDefaultItem();

        /// <summary>
        /// A new active copy of the template, after the items already added.
        /// </summary>
        public T addItem()
        {
            T template = defaultItem;
            T item = Instantiate(template, template.transform.parent);
            item.gameObject.SetActive(true);
            _items.Add(item);
            return item;
        }

        /// <summary>
        /// Destroys every added item; the template stays.
        /// </summary>
        public void clearItems()
        {
            foreach (T item in _items)
            {
                if (item != null)
                    Destroy(item.gameObject);
            }
            _items.Clear();
        }
    }
}
