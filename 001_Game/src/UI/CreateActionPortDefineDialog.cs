/*
 * Gathers a port's name, type, array flag and params flag and reports them to onConfirm as one
 * ActionPortDefineItem. setTypes should come before confirming, since the dropdown index is mapped
 * back onto that same array to pick the Type. Each display call resets the inputs, hides the error
 * tip and decides whether the params toggle shows, so a reused dialog keeps nothing from the last
 * port. Cancel only hides it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using BJSYGameCore.UI;

namespace UI
{
    /// <summary>
    /// Dialog for a new input or output port of an action define: name, type, array and params.
    /// The params toggle shows only where a params port is allowed.
    /// </summary>
    public class CreateActionPortDefineDialog : UIObject
    {
        [SerializeField] private Text _titleText;
        [SerializeField] private InputField _nameInputField;
        [SerializeField] private Dropdown _typeDropdown;
        [SerializeField] private Toggle _isArrayToggle;
        [SerializeField] private Toggle _isParamsToggle;
        [SerializeField] private Text _errorTipText;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private Button _cancelButton;

        /// <summary>
        /// Starts empty so a confirm before setTypes gives a null type instead of an index error.
        /// </summary>
        private (Type type, string tip)[] _types = new (Type type, string tip)[0];
        /// <summary>
        /// Set by display and copied into every item reported, so the item carries the kind of port
        /// the dialog was opened for.
        /// </summary>
        private ActionPortDefineType _portType;

        public event Action<ActionPortDefineItem> onConfirm;

        /// <summary>
        /// The types to choose from, each shown by its tip.
        /// </summary>
        public void setTypes((Type type, string tip)[] types)
        {
            _types = types;
            _typeDropdown.ClearOptions();
            // Dropdown option i is the tip of types[i]; onConfirmButtonClickedCallback relies on
            // this to turn the index back into a Type.
            _typeDropdown.AddOptions(types.Select(t => t.tip).ToList());
        }

        public void showErrorTip(string message)
        {
            _errorTipText.text = message;
            _errorTipText.gameObject.SetActive(true);
        }

        public void display(ActionPortDefineType portType, string title, bool canBeParams = false)
        {
            _portType = portType;
            _titleText.text = title;
            // The WithoutNotify setters reset the controls without firing their change listeners.
            _nameInputField.SetTextWithoutNotify(string.Empty);
            _isArrayToggle.SetIsOnWithoutNotify(false);
            _isParamsToggle.SetIsOnWithoutNotify(false);
            // Hiding the toggle also stops it from counting, since the reported isParams reads
            // whether the toggle is active.
            _isParamsToggle.gameObject.SetActive(canBeParams);
            _errorTipText.gameObject.SetActive(false);
            base.display();
        }

        protected override void Awake()
        {
            base.Awake();
            autoBind();
            _confirmButton.onClick.AddListener(onConfirmButtonClickedCallback);
            _cancelButton.onClick.AddListener(() => hide());
        }

        public void autoBind()
        {
            _titleText = transform.Find("Title").GetComponent<Text>();
            _nameInputField = transform.Find("NameInputField").GetComponent<InputField>();
            _typeDropdown = transform.Find("TypeDropdown").GetComponent<Dropdown>();
            _isArrayToggle = transform.Find("IsArrayToggle").GetComponent<Toggle>();
            _isParamsToggle = transform.Find("IsParamsToggle").GetComponent<Toggle>();
            _errorTipText = transform.Find("ErrorTip").GetComponent<Text>();
            _confirmButton = transform.Find("ConfirmButton").GetComponent<Button>();
            _cancelButton = transform.Find("CancelButton").GetComponent<Button>();
        }

        private void onConfirmButtonClickedCallback()
        {
            int index = _typeDropdown.value;
            // type is null when the index lies outside _types, as when no types were set. isParams
            // is true only while the toggle is both shown and on, so a value left on a hidden
            // toggle is ignored.
            onConfirm?.Invoke(new ActionPortDefineItem
            {
                portType = _portType,
                propertyName = _nameInputField.text,
                type = index >= 0 && index < _types.Length ? _types[index].type : null,
                isArray = _isArrayToggle.isOn,
                isParams = _isParamsToggle.gameObject.activeSelf && _isParamsToggle.isOn
            });
        }
    }
}
