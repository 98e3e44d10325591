/*
 * Mirrors the dropdown's interactable state onto the input field once at Awake. After that, each
 * non-empty text the user finishes editing is written into the dropdown's value, and an empty edit
 * leaves the value unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace UI
{
    public class InputDropdownList : MonoBehaviour
    {
        [SerializeField]
        private InputField _inputField;

        [SerializeField]
        private InputDropdown _dropdown;

        void Awake () {
            _inputField.interactable = _dropdown.interactable;

            _inputField.onEndEdit.AddListener(onEndEditCallback);
        }

        void onEndEditCallback (string text) {
            if (!string.IsNullOrEmpty(text))
                _dropdown.value = text;
        }
    }
}
