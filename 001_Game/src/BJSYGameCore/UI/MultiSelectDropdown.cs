using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BJSYGameCore.UI
{
    /// <summary>
    /// A dropdown whose options are ticked on and off independently. Clicking it opens a copy of
    /// template with one copy of the template's first Toggle per option, labelled by the Toggle's
    /// Text; clicking it again closes the list. Each tick change raises onValueChanged with the
    /// state of every option.
    /// </summary>
    public class MultiSelectDropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<bool[]>
        {
        }

        [SerializeField]
        private RectTransform _template;
        [SerializeField]
        private float _alphaFadeSpeed = 0.15f;
        [SerializeField]
        private List<string> _options = new List<string>();
        [SerializeField]
        private List<bool> _values = new List<bool>();
        [SerializeField]
        private DropdownEvent _onValueChanged = new DropdownEvent();

        private GameObject _list;
        private readonly List<Toggle> _items = new List<Toggle>();

        public RectTransform template => _template;

        /// <summary>
        /// Seconds the list takes to fade in; stored only.
        /// </summary>
        public float alphaFadeSpeed
        {
            get { return _alphaFadeSpeed; }
            set { _alphaFadeSpeed = value; }
        }

        public DropdownEvent onValueChanged => _onValueChanged;

        public void ClearOptions()
        {
            _options.Clear();
            _values.Clear();
        }

        /// <summary>
        /// Adds options after the existing ones, unticked.
        /// </summary>
        public void AddOptions(List<string> options)
        {
            _options.AddRange(options);
            while (_values.Count < _options.Count)
                _values.Add(false);
        }

        /// <summary>
        /// Ticks option i when values[i] is true; options past the end of values are unticked.
        /// Raises no event.
        /// </summary>
        public void SetValueWithoutNotify(bool[] values)
        {
            for (int i = 0; i < _values.Count; i++)
            {
                _values[i] = i < values.Length && values[i];
                if (i < _items.Count && _items[i] != null)
                    _items[i].SetIsOnWithoutNotify(_values[i]);
            }
        }

        /// <summary>
        /// Opens the option list; an open list is built again only when rebuild is true.
        /// </summary>
        public void Show(bool rebuild)
        {
            if (!IsActive() || !IsInteractable() || _template == null)
                return;
            if (_list != null)
            {
                if (!rebuild)
                    return;
                closeList();
            }

            _list = Instantiate(_template.gameObject, _template.parent);
            _list.name = "Dropdown List";
            Toggle itemTemplate = _list.GetComponentInChildren<Toggle>(true);
            if (itemTemplate != null)
            {
                itemTemplate.gameObject.SetActive(false);
                for (int i = 0; i < _options.Count; i++)
                {
                    Toggle item = Instantiate(itemTemplate, itemTemplate.transform.parent);
                    item.name = "Item " + i + ": " + _options[i];
                    Text label = item.GetComponentInChildren<Text>(true);
                    if (label != null)
                        label.text = _options[i];
                    item.SetIsOnWithoutNotify(_values[i]);
                    int index = i;
                    item.onValueChanged.AddListener(isOn => onItemValueChanged(index, isOn));
                    item.gameObject.SetActive(true);
                    _items.Add(item);
                }
            }
            _list.SetActive(true);
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (_list != null)
                closeList();
            else
                Show(false);
        }

        private void onItemValueChanged(int index, bool isOn)
        {
            _values[index] = isOn;
            _onValueChanged.Invoke(_values.ToArray());
        }

        private void closeList()
        {
            _items.Clear();
            if (_list != null)
                Destroy(_list);
            _list = null;
        }
    }
}
