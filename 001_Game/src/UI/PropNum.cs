/*
 * Holds a rect, an icon image and a text found under this object by relative path, and exposes
 * them read-only. init fills the three fields; the getters only return what init or serialization
 * stored and never look anything up themselves.
 */
using TouhouCardEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BJSYGameCore;
using BJSYGameCore.UI;
using BJSYGameCore.AutoCompo;
using UnityUIExtensions;
using DG.Tweening;

namespace UI
{
    [AutoCompo(74336)]
    public class PropNum : UIObject
    {
        [SerializeField, AutoCompo(74338, "./")]
        RectTransform _asRect;
        [SerializeField, AutoCompo(74346, "./Icon")]
        Image _icon;
        [SerializeField, AutoCompo(74354, "./Text")]
        Text _text;

        /// <summary>
        /// Must run before the getters are read whenever the fields were not serialized, or the
        /// getters return null.
        /// </summary>
        public void init()
        {
            _asRect = TransformHelper.findByPath(transform, "./").GetComponent<RectTransform>();
            _icon = TransformHelper.findByPath(transform, "./Icon").GetComponent<Image>();
            _text = TransformHelper.findByPath(transform, "./Text").GetComponent<Text>();
        }

        public RectTransform asRect { get => _asRect; }
        public Image icon { get => _icon; }
        public Text text { get => _text; }
    }
}
