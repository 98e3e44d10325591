/*
 * Adds _extraHeight to this object's RectTransform height once at Start; the object must carry a
 * RectTransform, since otherwise the cast yields null.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace UI
{
    public class InputDropdownSizeFixer : MonoBehaviour
    {
        [SerializeField]
        private float _extraHeight;

        void Start () {
            var trans = transform as RectTransform;
            var size = trans.sizeDelta;
            size.y += _extraHeight;

            trans.sizeDelta = size;
        }
    }
}
