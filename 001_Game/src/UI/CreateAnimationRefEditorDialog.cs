/*
 * Runs a small dialog for entering a name. setKey pre-fills the field and setErrorTip shows a
 * message. Confirm raises onConfirm with the current text, and cancel raises onCancel. The dialog
 * never validates or closes itself; both outcomes are left to the listener.
 */
using UnityEngine;

using System;
using BJSYGameCore;
using UnityEngine.UI;
using BJSYGameCore.UI;
using TouhouCardEngine.Shared;
using TouhouCardEngine;
using UI;

namespace UI
{
    public class CreateAnimationRefEditorDialog:MonoBehaviour{
        [SerializeField] InputField _nameInputField;
        [SerializeField] Text _errorTipText;
        [SerializeField] Button _confirmButton;
        [SerializeField] Button _cancelButton;
        public event Action<string> onConfirm;
        public event Action onCancel;
        /// <summary>
        /// SetTextWithoutNotify changes the text without firing the input field's own change event.
        /// </summary>
        public void setKey(string key){
            _nameInputField.SetTextWithoutNotify(key);
        }
        
        public void setErrorTip(string key){
            _errorTipText.text = key;
        }

        protected void Awake() {
            _confirmButton.onClick.AddListener(onConfirmButtonClickedCallback);
            _cancelButton.onClick.AddListener(onCancelButtonClickedCallback);
        }

        private void onConfirmButtonClickedCallback(){
            onConfirm?.Invoke(_nameInputField.text);
        }
        private void onCancelButtonClickedCallback(){
            onCancel?.Invoke();
        }
    }
}
