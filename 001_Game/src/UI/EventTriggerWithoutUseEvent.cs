/*
 * Forwards pointer down and pointer up from the EventSystem as C# events. Each event carries the
 * sender and the PointerEventData. This class itself never calls Use on the event data.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class EventTriggerWithoutUseEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public event Action<EventTriggerWithoutUseEvent, PointerEventData> onPointerDown;
        public event Action<EventTriggerWithoutUseEvent, PointerEventData> onPointerUp;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            onPointerDown?.Invoke(this, eventData);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            onPointerUp?.Invoke(this, eventData);
        }
    }
}
