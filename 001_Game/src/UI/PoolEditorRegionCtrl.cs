/*
 * Opens or closes a panel through an animator bool that a close button toggles.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PoolEditorRegionCtrl : MonoBehaviour
    {
        /// <summary>
        /// Static: shared by all instances and kept while they are disabled.
        /// </summary>
        private static bool closed;

        [SerializeField] private Button _closeButton;
        [SerializeField] private Animator _animator;

        private void Awake()
        {
            _closeButton.onClick.AddListener(onCloseButtonClicked);
        }

        private void OnEnable()
        {
            _animator.SetBool("Closed", closed);
            if (closed)
            {
                // Jumping straight to the "Closed" state avoids replaying the close animation when
                // the panel is re-enabled.
                _animator.Play("Closed");
            }
        }

        public void onCloseButtonClicked()
        {
            closed = !closed;
            _animator.SetBool("Closed", closed);
        }
    }
}
