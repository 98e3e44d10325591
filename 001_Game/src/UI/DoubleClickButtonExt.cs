/*
 * Adds double-click detection to a Button: two clicks closer than _doubleClickThresold seconds of
 * unscaled time raise onDoubleClick.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Button))]
    public class DoubleClickButtonExt : MonoBehaviour
    {
        [SerializeField] private float _doubleClickThresold = 0.3f;

        public Button.ButtonClickedEvent onDoubleClick;
        Button _button;
        float _clickTime;
        private void Awake()
        {
            button.onClick.AddListener(onClickCallback);
        }

        private void onClickCallback()
        {
            var time = Time.unscaledTime;
            if (time - _clickTime < _doubleClickThresold)
            {
                onDoubleClick?.Invoke();
                // Resetting the time means a third quick click starts a new pair; e.g. clicks at
                // 5.0, 5.2 and 5.4 fire once, on the second click.
                _clickTime = 0;
            }
            else
            {
                _clickTime = time;
            }
        }

        public Button button
        {
            get
            {
                // Fetched lazily because _button isn't serialized; RequireComponent ensures a
                // Button exists.
                if (!_button)
                    _button = GetComponent<Button>();
                return _button;
            }
        }
    }
}
