using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace BelvoTro.Utilities
{
    /// <summary>
    /// A label that leads to the debug page: shown while enabled, and clicking it raises onEnter.
    /// </summary>
    public class DebugLabelEntrance : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private UnityEvent onEnter = new UnityEvent();

        /// <summary>
        /// Shows or hides the label.
        /// </summary>
        public void setEnabled(bool value)
        {
            gameObject.SetActive(value);
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            onEnter.Invoke();
        }
    }
}
