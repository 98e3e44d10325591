/*
 * Thin wrapper around an optional create-event-effect dialog. Each method checks the dialog with
 * Unity's object truth test and does nothing when the dialog is missing. Awake relays the dialog's
 * confirm index as onConfirmCreateEventEffect.
 */
using System;
using UnityEngine;

namespace UI
{
    public class EffectEditorPanel : MonoBehaviour
    {
        [Header("Event Effects")]
        [SerializeField]
        private CreateEventEffectDialog _createEventEffectDialog;

        public event Action<int> onConfirmCreateEventEffect;

        public void setEventTypeNames(string[] names)
        {
            if(_createEventEffectDialog)
            {
                _createEventEffectDialog.setTypes(names);
            }
        }

        public void setEventTypeValue(int index)
        {
            if (_createEventEffectDialog)
            {
                _createEventEffectDialog.setEventValue(index);
            }
        }

        public void displayEventEffectDialog(bool display)
        {
            if(!_createEventEffectDialog)
            {
                return;
            }

            if(display)
            {
                _createEventEffectDialog.display();
            }
            else
            {
                _createEventEffectDialog.hide();
            }
        }

        /// <summary>
        /// The relay is subscribed only once, here. A dialog assigned after Awake is never hooked
        /// up.
        /// </summary>
        protected void Awake()
        {
            if(_createEventEffectDialog)
            {
                _createEventEffectDialog.onConfirm += (index) => onConfirmCreateEventEffect?.Invoke(index);
            }
        }
    }
}
