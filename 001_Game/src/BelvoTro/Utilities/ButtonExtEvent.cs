/*
 * Raises inspector-set events when the pointer is pressed or released on this object, but only
 * while its Button is active, enabled and interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace BelvoTro.Utilities
{
    [RequireComponent(typeof(Button))]
    public class ButtonExtEvent:MonoBehaviour,IPointerDownHandler,IPointerUpHandler
    {
        [SerializeField]
        UnityEvent onPointerDown;
        [SerializeField]
        UnityEvent onPointerUp;


        Button btn => GetComponent<Button>();
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (btn.isActiveAndEnabled && btn.interactable)
                onPointerDown?.Invoke();
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (btn.isActiveAndEnabled && btn.interactable)
                onPointerUp?.Invoke();
        }
    }
}
