using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// A dropdown over a tree of options. Choosing an option with children opens its sub-list,
    /// headed by a back option; choosing a leaf sets the value, the path of indexes from the top
    /// level to the leaf.
    /// </summary>
    public class RecursiveDropdown : MonoBehaviour
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int[]> { }

        [SerializeField]
        private Dropdown _dropdown;

        private List<RecursiveOptionData> _options = new List<RecursiveOptionData>();
        /// <summary>
        /// The path of the sub-list being shown; empty at the top level.
        /// </summary>
        private List<int> _levelPath = new List<int>();
        private int[] _value = new int[0];

        public DropdownEvent onValueChanged { get; } = new DropdownEvent();

        /// <summary>
        /// The text of the back option heading a sub-list.
        /// </summary>
        public string backText { get; set; }

        public bool interactable
        {
            get { return _dropdown.interactable; }
            set { _dropdown.interactable = value; }
        }

        public void ClearOptions()
        {
            _options.Clear();
            _levelPath.Clear();
            refresh();
        }

        public void AddOptions(List<RecursiveOptionData> options)
        {
            _options.AddRange(options);
            refresh();
        }

        public void SetValueWithoutNotify(int[] indexes)
        {
            _value = indexes;
            _levelPath = indexes.Take(Math.Max(0, indexes.Length - 1)).ToList();
            refresh();
        }

        private List<RecursiveOptionData> getLevelOptions()
        {
            var options = _options;
            foreach (var index in _levelPath)
            {
                if (index < 0 || index >= options.Count || options[index].children == null)
                    return new List<RecursiveOptionData>();
                options = options[index].children;
            }
            return options;
        }

        /// <summary>
        /// Shows the options of the current level, the back option first below the top level, and
        /// selects the value's option when the value lies in this level.
        /// </summary>
        private void refresh()
        {
            var texts = getLevelOptions().Select(o => o.text).ToList();
            int offset = 0;
            if (_levelPath.Count > 0)
            {
                texts.Insert(0, backText);
                offset = 1;
            }
            _dropdown.ClearOptions();
            _dropdown.AddOptions(texts);
            bool valueInLevel = _value.Length == _levelPath.Count + 1 && _value.Take(_levelPath.Count).SequenceEqual(_levelPath);
            _dropdown.SetValueWithoutNotify(valueInLevel ? _value[_value.Length - 1] + offset : 0);
        }

        private void onDropdownValueChangedCallback(int index)
        {
            if (_levelPath.Count > 0)
            {
                if (index == 0)
                {
                    _levelPath.RemoveAt(_levelPath.Count - 1);
                    refresh();
                    return;
                }
                index--;
            }
            var options = getLevelOptions();
            if (index < 0 || index >= options.Count)
                return;
            if (options[index].children != null && options[index].children.Count > 0)
            {
                _levelPath.Add(index);
                refresh();
                return;
            }
            _value = _levelPath.Append(index).ToArray();
            onValueChanged.Invoke(_value);
        }

        private void Awake()
        {
            autoBind();
            _dropdown.onValueChanged.AddListener(onDropdownValueChangedCallback);
        }

        public void autoBind()
        {
            _dropdown = GetComponent<Dropdown>();
        }
    }
}
