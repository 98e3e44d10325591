/*
 * One row in an effect list. It shows a name, a selected or normal background, and edit and remove
 * buttons. It can swap its name text for an input field to rename the effect. Button clicks and
 * the end of editing are raised with this row as sender, so a parent list can map the row to an
 * index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class EffectListItem : MonoBehaviour
    {
        [SerializeField]
        private Button _editButton;
        [SerializeField]
        private Button _removeButton;
        [SerializeField]
        private Text _nameText;
        [SerializeField]
        private GameObject _nameInputFieldObj;
        [SerializeField]
        private InputField _nameInputField;

        [Header("激活")]
        [SerializeField]
        private Image _itemImage;
        [SerializeField]
        private Sprite _selectedSprite;
        [SerializeField]
        private Sprite _normalSprite;

        public event Action<EffectListItem> onEditButtonClick;
        public event Action<EffectListItem> onRemoveButtonClick;
        public event Action<EffectListItem, string> onInputFieldEndEdit;

        public void update(string name)
        {
            _nameText.text = name;
        }

        /// <summary>
        /// Swaps the background sprite. Without _itemImage the call does nothing.
        /// </summary>
        public void setActive(bool active)
        {
            if(_itemImage)
            {
                _itemImage.sprite = active ? _selectedSprite : _normalSprite;
            }
        }

        public void showInputField(string value)
        {
            // The text is set before ActivateInputField, so the focused field opens holding the
            // given value. The name text is then hidden, so only one of the two shows.
            _nameInputFieldObj.SetActive(true);
            _nameInputField.text = value;
            _nameInputField.ActivateInputField();
            _nameText.gameObject.SetActive(false);
        }

        public void hideInputField()
        {
            // Only restores visibility. The name text keeps whatever update last set.
            _nameInputFieldObj.SetActive(false);
            _nameText.gameObject.SetActive(true);
        }

        protected void Awake()
        {
            _editButton.onClick.AddListener(onEditButtonClickCallback);
            _removeButton.onClick.AddListener(onRemoveButtonClickCallback);
            _nameInputField?.onEndEdit?.AddListener(onInputFieldEndEditCallback);
        }

        //Unity Events
        void onEditButtonClickCallback()
        {
            onEditButtonClick?.Invoke(this);
        }

        void onRemoveButtonClickCallback()
        {
            onRemoveButtonClick?.Invoke(this);
        }

        void onInputFieldEndEditCallback(string value)
        {
            // Listeners run while the field is still showing, and the field is hidden afterwards.
            // value is not written to the name text here, so a listener must call update for the
            // new name to appear.
            onInputFieldEndEdit?.Invoke(this, value);
            hideInputField();
        }
    }
}
