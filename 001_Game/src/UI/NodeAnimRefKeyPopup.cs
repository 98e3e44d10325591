/*
 * Puts a key string into a serialized input field on request, and listens for that field's
 * end-edit event from Awake onward.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class NodeAnimRefKeyPopup : MonoBehaviour
    {
        [SerializeField] private InputField _inputField;

        [SerializeField] private ActionNodeItem _node;

        public void setKey(string key)
        {
            _inputField.text = key;
        }

        private void Awake()
        {
            _inputField.onEndEdit.AddListener(onEndEditCallback);
        }

        private void onEndEditCallback(string text)
        {
        }
    }
}
