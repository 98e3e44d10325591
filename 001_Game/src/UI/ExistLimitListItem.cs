/*
 * One editable row with a header, an event dropdown, a count field and a remove button. update
 * writes values without raising change events. User edits are raised as events carrying this row
 * and the new value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ExistLimitListItem : MonoBehaviour
    {
        [SerializeField]
        private Text _header;
        [SerializeField]
        private Dropdown _eventDropdown;
        [SerializeField]
        private InputField _countInputField;
        [SerializeField]
        private Button _removeButton;

        public event Action<ExistLimitListItem, int> onEventDropdownValueChanged;
        public event Action<ExistLimitListItem, int> onCountValueChanged;
        public event Action<ExistLimitListItem> onClickRemoveButton;

        public void update(string header, int eventIndex, int count)
        {
            _header.text = header;
            // The WithoutNotify setters keep update from firing onEventDropdownValueChanged or
            // onCountValueChanged back at the caller.
            _eventDropdown.SetValueWithoutNotify(eventIndex);
            _countInputField.SetTextWithoutNotify(count.ToString());
        }

        /// <summary>
        /// Replaces all options. update's eventIndex refers to a position in this array.
        /// </summary>
        public void initEvents(string[] eventNames)
        {
            _eventDropdown.ClearOptions();
            _eventDropdown.AddOptions(new System.Collections.Generic.List<string>(eventNames));
        }

        protected void Awake()
        {
            _eventDropdown.onValueChanged.AddListener(onEventDropdownValueChangedCallback);
            _countInputField.onValueChanged.AddListener(onCountValueChangedCallback);
            _removeButton.onClick.AddListener(onClickRemoveButtonCallback);
        }

        void onEventDropdownValueChangedCallback(int index)
        {
            onEventDropdownValueChanged?.Invoke(this, index);
        }

        void onCountValueChangedCallback(string value)
        {
            // Text that does not parse as an int becomes 0. For example, "12" gives 12, "-3" gives
            // -3, and "" or "abc" gives 0. A value too large for int also fails to parse and gives
            // 0.
            if (!int.TryParse(value, out int count))
            {
                count = 0;
            }
            onCountValueChanged?.Invoke(this, count);
        }

        void onClickRemoveButtonCallback()
        {
            onClickRemoveButton?.Invoke(this);
        }
    }
}
