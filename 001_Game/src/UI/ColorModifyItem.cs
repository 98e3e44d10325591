/*
 * Colour swatch: update tints the image from view data, and a click raises onClick passing this
 * item, so one shared handler can tell swatches apart.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ColorModifyItem : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private Image _image;

        public event System.Action<ColorModifyItem> onClick;

        public void update(ColorModifyViewData viewData)
        {
            _image.color = viewData.color;
        }
        private void Awake()
        {
            _button.onClick.AddListener(() =>
            {
                onClick?.Invoke(this);
            });
        }
    }
}
