/*
 * A row that edits one trigger target check. It holds a dropdown of target types, edit and remove
 * buttons, a name label and an error tip field. The setters update the controls without raising
 * their change events, so filling the row from code does not echo back to listeners. Changes the
 * user makes are re-raised with this row as sender.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UI
{
    internal class ActionNodeItemTriggerTargetChecker : MonoBehaviour
    {
        public event Action<ActionNodeItemTriggerTargetChecker, int> onTargetDropdownValueChanged; 
        public event Action<ActionNodeItemTriggerTargetChecker> onClickEditButton; 
        public event Action<ActionNodeItemTriggerTargetChecker> onClickRemoveButton;
        public event Action<ActionNodeItemTriggerTargetChecker, string> onErrorTipInputFieldValueChanged; 

        [SerializeField] private Dropdown _targetDropdown;
        [SerializeField] private Button _editButton;
        [SerializeField] private Button _removeButton;
        [SerializeField] private Text _nameText;
        [SerializeField] private InputField _errorTipInputField;

        /// <summary>
        /// The index given to setTargetType, and the one raised by onTargetDropdownValueChanged, is
        /// a position in this array.
        /// </summary>
        public void setTargetTypes(string[] targetTypes)
        {
            _targetDropdown.ClearOptions();
            _targetDropdown.AddOptions(new List<string>(targetTypes));
        }

        public void setTargetType(int value)
        {
            _targetDropdown.SetValueWithoutNotify(value);
        }

        public void setName(string name)
        {
            _nameText.text = name;
        }

        public void setErrorTip(string text)
        {
            // Sets the text without notification; the error tip is reported only when the user
            // finishes editing (see Awake).
            _errorTipInputField.SetTextWithoutNotify(text);
        }

        /// <summary>
        /// Toggles all four controls at once, so a read-only row can neither change its target nor
        /// be edited or removed.
        /// </summary>
        public void setReadonly(bool isReadonly)
        {
            bool isInteractable = !isReadonly;
            _targetDropdown.interactable = isInteractable;
            _editButton.interactable = isInteractable;
            _removeButton.interactable = isInteractable;
            _errorTipInputField.interactable = isInteractable;
        }

        /// <summary>
        /// The error tip listens to onEndEdit rather than per-keystroke changes, so listeners get
        /// one event per edit.
        /// </summary>
        protected void Awake()
        {
            _targetDropdown.onValueChanged.AddListener(onTargetDropdownValueChangedCallback);
            _editButton.onClick.AddListener(onClickEditButtonCallback);
            _removeButton.onClick.AddListener(onClickRemoveButtonCallback);

            _errorTipInputField.onEndEdit.AddListener(onEndEditErrorTipInputField);
        }

        private void onTargetDropdownValueChangedCallback(int value)
        {
            onTargetDropdownValueChanged?.Invoke(this, value);
        }

        private void onClickEditButtonCallback()
        {
            onClickEditButton?.Invoke(this);
        }

        private void onClickRemoveButtonCallback()
        {
            onClickRemoveButton?.Invoke(this);
        }

        private void onEndEditErrorTipInputField(string text)
        {
            onErrorTipInputFieldValueChanged?.Invoke(this, text);
        }
    }
}
