/*
 * Wraps a button and a "new" marker object: callers toggle the marker with setNewMarkVisible and
 * attach click handlers through button.
 */
using UnityEngine;
using UnityEngine.UI;
using BJSYGameCore.UI;
using BJSYGameCore;

namespace UI
{
    public class ButtonIconGlass : UIObject
    {
        [SerializeField] private Button _button;
        [SerializeField] private Image _image;
        [SerializeField] private GameObject _newMark;

        public void setNewMarkVisible(bool visible) {
            _newMark.SetActive(visible);
        }
  
        public Button button => _button;
    }
}
