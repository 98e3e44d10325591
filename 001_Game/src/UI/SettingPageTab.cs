/*
 * A single settings tab that shows a name, switches between its normal and selected sprites, and
 * reports its own clicks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SettingPageTab : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private Text _text;
        [SerializeField] private Image _image;
        [SerializeField] private Sprite _normalSprite;
        [SerializeField] private Sprite _selectedSprite;
        public event Action<SettingPageTab> onClick;
        public void setName(string name)
        {
            _text.text = name;
        }

        public void setSelected(bool selected)
        {
            _image.sprite = selected ? _selectedSprite : _normalSprite;
        }
        /// <summary>
        /// Forwards the button click with this tab as the argument, so one handler can tell which
        /// tab was pressed. Nothing happens if no one is subscribed.
        /// </summary>
        private void Awake()
        {
            _button.onClick.AddListener(() =>
            {
                onClick?.Invoke(this);
            });
        }
    }
}
