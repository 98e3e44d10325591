/*
 * Turns Enter in a UI InputField into a submit. The field is forced into multi-line mode so that
 * Enter inserts a newline. The value-change handler then compares the text with last frame's
 * snapshot to tell a lone Enter from pasted lines: it submits on a lone Enter and flattens pasted
 * lines into spaces.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(InputField))]
    public class InputFieldSubmit : MonoBehaviour
    {
        public InputField.SubmitEvent onSubmit;

        private InputField _inputField;
        /// <summary>
        /// Text as of the last Update, taken before any change arriving in the next frame.
        /// </summary>
        private string _lastText;

        [SerializeField] private bool _keepTouchScreenKeyboard;

        private void Awake()
        {
            _inputField = GetComponent<InputField>();
        }

        private void OnEnable()
        {
            _inputField.onValueChanged.AddListener(onValueChanged);
            _inputField.lineType = InputField.LineType.MultiLineNewline;
        }

        private void OnDisable()
        {
            _inputField.onValueChanged.RemoveListener(onValueChanged);
        }

        private void Update()
        {
            _lastText = _inputField.text;
        }

        private void onValueChanged(string text)
        {
            text = text.Replace("\r", "")
                .Replace("\t", "");

            var endEditText = text.Replace("\n", "");
            var last = endEditText;
            // Example: last frame holds "abc" and Enter gives "abc\n"; stripped, that is "abc",
            // which equals the snapshot, so "abc" is submitted. Pasting "a\nb" into empty text
            // becomes "a b" instead.
            if (text.Contains("\n") && last == _lastText)
            {
                _inputField.SetTextWithoutNotify(endEditText);
                SendSubmit(endEditText);
            }
            else
            {
                _inputField.SetTextWithoutNotify(text.Replace("\n", " "));
            }
        }

        private void SendSubmit(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            onSubmit.Invoke(text);

            if (_inputField.touchScreenKeyboard != null && !_keepTouchScreenKeyboard)
                _inputField.touchScreenKeyboard.active = false;
        }
    }
}
