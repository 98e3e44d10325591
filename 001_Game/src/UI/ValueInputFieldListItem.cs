/*
 * List row that wraps one ValueInputField with a remove button and re-raises the field's value and
 * button events with the row itself as sender, so the owner can tell which row acted. Awake does
 * this wiring, so the field's events are forwarded only after the row has woken.
 */
using System;
using BJSYGameCore.UI;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using HSVPicker;
using UI;

namespace UI
{
    public class ValueInputFieldListItem : MonoBehaviour
    {
        public event Action<ValueInputFieldListItem, object> onValueChanged;
        public event Action<ValueInputFieldListItem, int[], ValueInputFieldButton> onClickButton;
        public event Action<ValueInputFieldListItem> onClickRemoveButton;

        [SerializeField]
        ValueInputField _valueField;
        public ValueInputField valueField => _valueField;

        [SerializeField]
        UnityEngine.UI.Button _removeButton;

        private void Awake()
        {
            _removeButton.onClick.AddListener(delegate
            {
                onClickRemoveButton?.Invoke(this);
            });
            _valueField.onValueChanged += delegate (ValueInputField item, object value)
            {
                onValueChanged?.Invoke(this, value);
            };
            _valueField.onClickButton += delegate (ValueInputField item, int[] itemIndexes, ValueInputFieldButton button)
            {
                onClickButton?.Invoke(this, itemIndexes, button);
            };
        }

        /// <summary>
        /// Read-only disables the remove button and passes the flag on to the wrapped field.
        /// </summary>
        public void setReadonly(bool isReadonly)
        {
            var interactable = !isReadonly;
            _removeButton.interactable = interactable;
            _valueField.setReadonly(isReadonly);
        }
    }
}
