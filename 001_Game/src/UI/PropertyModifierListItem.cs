/*
 * One row of a property-modifier list: a property-type dropdown, an optional custom-name field, a
 * modify-type dropdown, a value field and a remove button. Each control's change is re-raised with
 * the row itself as sender, so one owner can subscribe to many rows and tell them apart. Data
 * comes in through updateSelectableValues and updateValues, which set the dropdowns and text field
 * without notification, so refreshing a row from the model does not fire their change events back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PropertyModifierListItem : MonoBehaviour
    {
        [SerializeField] private Dropdown _propertyTypeDropdown;
        [SerializeField] private InputField _customPropertyField;
        [SerializeField] private Dropdown _modifyTypeDropdown;
        [SerializeField] private ValueInputField _valueField;
        [SerializeField] private Button _removeButton;

        public event Action<PropertyModifierListItem, int> onPropertyDropdownValueChanged;
        public event Action<PropertyModifierListItem, string> onCustomPropFieldValueChanged;
        public event Action<PropertyModifierListItem, int> onModifyDropdownValueChanged;
        public event Action<PropertyModifierListItem, object> onValueFieldValueChanged;
        public event Action<PropertyModifierListItem> onClickRemoveButton;

        /// <summary>
        /// Rebuilds the property-type options; call it before updateValues so that
        /// propertyTypeIndex refers to this list.
        /// </summary>
        public void updateSelectableValues(string[] propertyTypes)
        {
            _propertyTypeDropdown.ClearOptions();
            _propertyTypeDropdown.AddOptions(new List<string>(propertyTypes));
        }

        public void updateValues(int propertyTypeIndex, string customPropName, string[] modifyTypes, int modifyTypeIndex, ActionNodeValueInfo valueInfo)
        {
            _propertyTypeDropdown.SetValueWithoutNotify(propertyTypeIndex);
            _customPropertyField.SetTextWithoutNotify(customPropName);
            // Options are replaced before the index is set, because Unity clamps a dropdown value
            // into its current option range; setting the index first could land on the wrong
            // entry.
            _modifyTypeDropdown.ClearOptions();
            _modifyTypeDropdown.AddOptions(new List<string>(modifyTypes));
            _modifyTypeDropdown.SetValueWithoutNotify(modifyTypeIndex);
            _valueField.setValueInfo(valueInfo);
        }

        public void initInputFieldProperties(ValueInputFieldProperties props)
        {
            _valueField.initProperties(props);
        }

        public void setCustomPropertyFieldVisible(bool visible)
        {
            // Hides the field's whole GameObject; its text and listener stay as they were.
            _customPropertyField.gameObject.SetActive(visible);
        }

        protected void Awake()
        {
            _propertyTypeDropdown.onValueChanged.AddListener(onPropertyDropdownValueChangedCallback);
            // onValueChanged fires on every keystroke, so the custom-name event does too, not only
            // when editing ends.
            _customPropertyField.onValueChanged.AddListener(onCustomPropFieldValueChangedCallback);
            _modifyTypeDropdown.onValueChanged.AddListener(onModifyDropdownValueChangedCallback);
            _valueField.onValueChanged += onValueFieldValueChangedCallback;
            _removeButton.onClick.AddListener(onClickRemoveButtonCallback);
        }

        private void onPropertyDropdownValueChangedCallback(int index)
        {
            onPropertyDropdownValueChanged?.Invoke(this, index);
        }

        private void onCustomPropFieldValueChangedCallback(string value)
        {
            onCustomPropFieldValueChanged?.Invoke(this, value);
        }

        private void onModifyDropdownValueChangedCallback(int index)
        {
            onModifyDropdownValueChanged?.Invoke(this, index);
        }

        private void onValueFieldValueChangedCallback(ValueInputField item, object value)
        {
            onValueFieldValueChanged?.Invoke(this, value);
        }

        private void onClickRemoveButtonCallback()
        {
            onClickRemoveButton?.Invoke(this);
        }
    }
}
