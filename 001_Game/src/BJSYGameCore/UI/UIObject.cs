using UnityEngine;

namespace BJSYGameCore.UI
{
    /// <summary>
    /// A piece of UI that is shown by activating its GameObject and hidden by deactivating it.
    /// </summary>
    public class UIObject : MonoBehaviour
    {
        private RectTransform _rectTransform;
        private Animator _animator;

        public RectTransform rectTransform
        {
            get
            {
                if (_rectTransform == null)
                    _rectTransform = GetComponent<RectTransform>();
                return _rectTransform;
            }
        }

        public Animator animator
        {
            get
            {
                if (_animator == null)
                    _animator = GetComponent<Animator>();
                return _animator;
            }
        }

        public bool isDisplaying => gameObject.activeSelf;

        protected virtual void Awake()
        {
        }

        /// <summary>
        /// Activates the object, then calls onDisplay.
        /// </summary>
        public virtual void display()
        {
            gameObject.SetActive(true);
            onDisplay();
        }

        /// <summary>
        /// Deactivates the object, then calls onHide.
        /// </summary>
        public virtual void hide()
        {
            gameObject.SetActive(false);
            onHide();
        }

        protected virtual void onDisplay()
        {
        }

        protected virtual void onHide()
        {
        }
    }
}
