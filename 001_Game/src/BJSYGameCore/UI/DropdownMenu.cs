/*
 * A click on the control flips between openList and closeList, and the non-null _list is what
 * marks the menu as open. Each open builds a fresh copy of the template from the current _options,
 * and each close destroys that copy. Changes made through ClearOptions and AddOptions therefore
 * show only at the next open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BJSYGameCore.UI
{
    /// <summary>
    /// A button that opens a list of options; clicking an option closes the list and raises
    /// onClickItem with its index. The list is a copy of template with one copy of the
    /// template's first Button per option, labelled by the Button's Text.
    /// </summary>
    public class DropdownMenu : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class DropdownMenuEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private RectTransform _template;
        [SerializeField]
        private List<string> _options = new List<string>();
        [SerializeField]
        private DropdownMenuEvent _onClickItem = new DropdownMenuEvent();

        /// <summary>
        /// The live copy of the template while the list is open, else null.
        /// </summary>
        private GameObject _list;

        public DropdownMenuEvent onClickItem => _onClickItem;

        public void ClearOptions()
        {
            _options.Clear();
        }

        public void AddOptions(List<string> options)
        {
            _options.AddRange(options);
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (_list != null)
                closeList();
            else
                openList();
        }

        private void openList()
        {
            // When nothing opens here, _list stays null, so the next click tries to open again.
            if (!IsActive() || !IsInteractable() || _template == null)
                return;
            _list = Instantiate(_template.gameObject, _template.parent);
            _list.name = "Dropdown Menu List";
            Button itemTemplate = _list.GetComponentInChildren<Button>(true);
            if (itemTemplate != null)
            {
                // The template Button inside the copy is hidden, so only the per-option copies
                // made beside it under the same parent are seen.
                itemTemplate.gameObject.SetActive(false);
                for (int i = 0; i < _options.Count; i++)
                {
                    Button item = Instantiate(itemTemplate, itemTemplate.transform.parent);
                    item.name = "Item " + i + ": " + _options[i];
                    Text label = item.GetComponentInChildren<Text>(true);
                    if (label != null)
                        label.text = _options[i];
                    // A for loop shares one i across all iterations, so capturing i would give
                    // every listener _options.Count. The local index gives each item its own row
                    // number.
                    int index = i;
                    item.onClick.AddListener(() => onItemClicked(index));
                    item.gameObject.SetActive(true);
                }
            }
            _list.SetActive(true);
        }

        private void onItemClicked(int index)
        {
            // The list is closed before the listeners run, so they see the menu already shut.
            closeList();
            _onClickItem.Invoke(index);
        }

        private void closeList()
        {
            // Destroy only takes effect at the end of the frame, so _list is cleared at once so
            // the next click opens a new copy.
            if (_list != null)
                Destroy(_list);
            _list = null;
        }
    }
}
