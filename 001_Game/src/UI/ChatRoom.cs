/*
 * Chat panel: the send button and the submit component both raise onSendButtonClicked with the
 * message text, and callers set the shown log, clear the input and scroll down through the public
 * methods.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

namespace UI
{
    public class ChatRoom : MonoBehaviour
    {
        public event Action<string> onSendButtonClicked;


        [SerializeField] private InputFieldSubmit _chatInputFieldSubmit;
        [SerializeField] private InputField _chatInputField;
        [SerializeField] private Text _displayText;
        [SerializeField] private Button _sendButton;
        [SerializeField] private ScrollRect _scrollRect;

        protected void Awake()
        {
            _sendButton.onClick.AddListener(onClickSendButton);
            _chatInputFieldSubmit.onSubmit.AddListener(onSubmit);
        }
        private void onClickSendButton()
        {
            // The button reads the input field's current text, whereas onSubmit uses the text
            // passed in by InputFieldSubmit.
            var text = _chatInputField.text;
            onSendButtonClicked?.Invoke(text);
        }
        
        private void onSubmit(string text)
        {
            onSendButtonClicked?.Invoke(text);
        }

        private IEnumerator scrollToEnd()
        {
            // Waiting one frame lets the layout take in newly set text before jumping; 0 is the
            // bottom of the scroll range.
            yield return null;
            _scrollRect.verticalNormalizedPosition = 0;
        }
        
        public void SetContent(string content)
        {
            _displayText.text = content;
        }
        public void ScrollToEnd()
        {
            StartCoroutine(scrollToEnd());
        }
        public void EmptyInputField()
        {
            _chatInputField.SetTextWithoutNotify(string.Empty);
        }

    }
}
