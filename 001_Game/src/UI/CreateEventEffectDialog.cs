/*
 * Lets the user pick one event from a list of names and reports the chosen index through
 * onConfirm. setTypes fills the dropdown and setEventValue preselects an entry; cancel only hides
 * the dialog and reports nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BJSYGameCore.UI;

namespace UI
{
    /// <summary>
    /// Dialog choosing the event of a new event effect or event rule. Confirm reports the index of
    /// the chosen event.
    /// </summary>
    public class CreateEventEffectDialog : UIObject
    {
        [SerializeField] private Dropdown _eventDropdown;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private Button _cancelButton;

        public event Action<int> onConfirm;

        public void setTypes(string[] names)
        {
            // Clearing first keeps options from an earlier call out, so the reported index matches
            // the names array.
            _eventDropdown.ClearOptions();
            _eventDropdown.AddOptions(new List<string>(names));
        }

        public void setEventValue(int index)
        {
            // Changes the selection without firing the dropdown's onValueChanged.
            _eventDropdown.SetValueWithoutNotify(index);
        }

        protected override void Awake()
        {
            base.Awake();
            autoBind();
            _confirmButton.onClick.AddListener(() => onConfirm?.Invoke(_eventDropdown.value));
            _cancelButton.onClick.AddListener(() => hide());
        }

        public void autoBind()
        {
            _eventDropdown = transform.Find("EventDropdown").GetComponent<Dropdown>();
            _confirmButton = transform.Find("ConfirmButton").GetComponent<Button>();
            _cancelButton = transform.Find("CancelButton").GetComponent<Button>();
        }
    }
}
