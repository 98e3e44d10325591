/*
 * Collects a name, a category and a define-type choice for a new action define and hands them raw
 * to onConfirm listeners. Checking the input is left to the listener, which can answer through
 * showErrorTip. The dropdown's options come from setDefineTypeOptions, so the reported index
 * refers to that array. Cancel only hides the dialog and reports nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BJSYGameCore.UI;

namespace UI
{
    /// <summary>
    /// Dialog for a new action define: its name, category and define type. Confirm reports the
    /// raw input; the listener checks it and answers through showErrorTip.
    /// </summary>
    public class CreateActionDefineDialog : UIObject
    {
        [SerializeField] private InputField _nameInputField;
        [SerializeField] private InputField _categoryInputField;
        [SerializeField] private Dropdown _defineTypeDropdown;
        [SerializeField] private Text _errorTipText;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private Button _cancelButton;

        /// <summary>
        /// Name, category and the index of the define type option.
        /// </summary>
        public event Action<string, string, int> onConfirm;

        public void setDefineTypeOptions(string[] options)
        {
            // Clearing first keeps options from an earlier call out, so dropdown index i matches
            // options[i].
            _defineTypeDropdown.ClearOptions();
            _defineTypeDropdown.AddOptions(new List<string>(options));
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
            // The error tip starts hidden and only showErrorTip turns it on; nothing in this class
            // hides it again once it is shown.
            _errorTipText.gameObject.SetActive(false);
            // The dropdown index is sent without a range check; the listener must map it back onto
            // the options it set.
            _confirmButton.onClick.AddListener(() => onConfirm?.Invoke(_nameInputField.text, _categoryInputField.text, _defineTypeDropdown.value));
            _cancelButton.onClick.AddListener(() => hide());
        }

        public void autoBind()
        {
            _nameInputField = transform.Find("NameInputField").GetComponent<InputField>();
            _categoryInputField = transform.Find("CategoryInputField").GetComponent<InputField>();
            _defineTypeDropdown = transform.Find("DefineTypeDropdown").GetComponent<Dropdown>();
            _errorTipText = transform.Find("ErrorTip").GetComponent<Text>();
            _confirmButton = transform.Find("ConfirmButton").GetComponent<Button>();
            _cancelButton = transform.Find("CancelButton").GetComponent<Button>();
        }
    }
}
