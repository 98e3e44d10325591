/*
 * Collects a name and a value type for a new custom property and reports them as a
 * PropertyItemInfo through onConfirm. Validation is left to the listener, which answers through
 * showErrorTip. setTypes takes the value types and their display names as parallel arrays, and the
 * dropdown index picks from the types array. Cancel only hides the dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BJSYGameCore.UI;

namespace UI
{
    /// <summary>
    /// Dialog for a new custom property: its name and value type. Confirm reports the raw input;
    /// the listener checks it and answers through showErrorTip.
    /// </summary>
    public class CreatePropertyItemDialog : UIObject
    {
        [SerializeField] private InputField _nameInputField;
        [SerializeField] private Dropdown _typeDropdown;
        [SerializeField] private Text _errorTipText;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private Button _cancelButton;

        /// <summary>
        /// Starts empty so a confirm before setTypes maps to ActionNodeValueType.none rather than
        /// failing.
        /// </summary>
        private ActionNodeValueType[] _types = new ActionNodeValueType[0];

        public event Action<PropertyItemInfo> onConfirm;

        /// <summary>
        /// The value types to choose from, shown by the names of the same index.
        /// </summary>
        public void setTypes(ActionNodeValueType[] types, string[] names)
        {
            // types and names are not checked to be the same length; a dropdown index past the end
            // of types falls back to none on confirm.
            _types = types;
            _typeDropdown.ClearOptions();
            _typeDropdown.AddOptions(new List<string>(names));
        }

        public void showErrorTip(string message)
        {
            _errorTipText.text = message;
            _errorTipText.gameObject.SetActive(true);
        }

        protected override void Awake()
        {
            base.Awake();
            autoBind();
            _errorTipText.gameObject.SetActive(false);
            _confirmButton.onClick.AddListener(onConfirmButtonClickedCallback);
            _cancelButton.onClick.AddListener(() => hide());
        }

        public void autoBind()
        {
            _nameInputField = transform.Find("NameInputField").GetComponent<InputField>();
            _typeDropdown = transform.Find("TypeDropdown").GetComponent<Dropdown>();
            _errorTipText = transform.Find("ErrorTip").GetComponent<Text>();
            _confirmButton = transform.Find("ConfirmButton").GetComponent<Button>();
            _cancelButton = transform.Find("CancelButton").GetComponent<Button>();
        }

        private void onConfirmButtonClickedCallback()
        {
            int index = _typeDropdown.value;
            // Example: with two types and three names, choosing the third name (index 2) reports
            // ActionNodeValueType.none.
            var type = index >= 0 && index < _types.Length ? _types[index] : ActionNodeValueType.none;
            onConfirm?.Invoke(new PropertyItemInfo(_nameInputField.text, new NodeValueType(type)));
        }
    }
}
