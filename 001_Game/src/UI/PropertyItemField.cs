/*
 * One editable property row: it shows a label and wraps a ValueInputField and a delete button. It
 * re-raises their events tagged with the property name set by the last updateItem call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PropertyItemField : MonoBehaviour
    {
        private string _name;
        [SerializeField] private Text _nameText;
        [SerializeField] private ValueInputField _valueInputField;
        [SerializeField] private Button _deleteButton;

        public event Action<string> onClickDelete;
        public event Action<string, object> onValueChanged;
        public event Action<string, int[], ValueInputFieldButton> onClickButton;

        public string propertyName => _name;
        public ValueInputField valueInputField => _valueInputField;

        private void Awake()
        {
            // The lambdas read _name when they fire, so events carry the current name; before the
            // first updateItem, that name is null.
            _valueInputField.onValueChanged += (item, value) => { onValueChanged?.Invoke(_name, value); };
            _valueInputField.onClickButton += (item, itemIndexes, type) => { onClickButton?.Invoke(_name, itemIndexes, type); };
            _deleteButton.onClick.AddListener(() => { onClickDelete?.Invoke(_name); });
        }

        public void updateItem(PropertyItemInfo info)
        {
            _name = info.propertyName;
            _nameText.text = info.getDisplayName();
            var type = info.type;
            var value = info.value;
            // The value is rebuilt as a nameless ActionNodeValueInfo from the row's type and
            // value.
            var valueInfo = new ActionNodeValueInfo(string.Empty, type, value);
            _valueInputField.setValueInfo(string.Empty, valueInfo, false);
        }

        public void initInputFieldProperties(ValueInputFieldProperties props)
        {
            _valueInputField.initProperties(props);
        }
    }
}
