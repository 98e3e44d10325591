using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// The workshop's comment dialog: a text and a positive or negative rating. Submit reports
    /// both; close only reports that it was closed.
    /// </summary>
    public class CommentDialog : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField _commentInputField;
        [SerializeField]
        private Toggle _positiveToggle;
        [SerializeField]
        private Toggle _negativeToggle;
        [SerializeField]
        private Button _submitButton;
        [SerializeField]
        private Button _closeButton;

        public event Action onClose;
        /// <summary>
        /// The comment and whether the rating is positive.
        /// </summary>
        public event Action<string, bool> onSubmit;

        /// <summary>
        /// Clears the text and sets the rating back to positive.
        /// </summary>
        public void reset()
        {
            _commentInputField.text = string.Empty;
            _positiveToggle.isOn = true;
            _negativeToggle.isOn = false;
        }

        private void Awake()
        {
            autoBind();
            _submitButton.onClick.AddListener(() => onSubmit?.Invoke(_commentInputField.text, _positiveToggle.isOn));
            _closeButton.onClick.AddListener(() => onClose?.Invoke());
        }

        public void autoBind()
        {
            _commentInputField = transform.Find("CommentInputField").GetComponent<TMP_InputField>();
            _positiveToggle = transform.Find("Rating/PositiveToggle").GetComponent<Toggle>();
            _negativeToggle = transform.Find("Rating/NegativeToggle").GetComponent<Toggle>();
            _submitButton = transform.Find("SubmitButton").GetComponent<Button>();
            _closeButton = transform.Find("CloseButton").GetComponent<Button>();
        }
    }
}
