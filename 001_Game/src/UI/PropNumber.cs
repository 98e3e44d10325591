/*
 * Binds an animator, an icon and a text under this object and switches the number's colour by
 * playing a named animator state. Awake runs init so the fields are filled on load, and each
 * getter looks its component up again whenever its field is null. setTextColor picks one of three
 * SimpleAnim entries and runs its before hook, the state change and its after hook in that order.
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
using Game.BattleTable;

namespace UI
{
    [AutoCompo(29854)]
    public class PropNumber : UIObject
    {
        #region 组件

        [SerializeField, AutoCompo(24818, "./")]
        Animator _asAnimator;
        [SerializeField, AutoCompo(84456, "./Icon")]
        Image _icon;
        [SerializeField, AutoCompo(84460, "./Text")]
        Text _text;

        public void init()
        {
            _asAnimator = TransformHelper.findByPath(transform, "./").GetComponent<Animator>();
            _icon = TransformHelper.findByPath(transform, "./Icon").GetComponent<Image>();
            _text = TransformHelper.findByPath(transform, "./Text").GetComponent<Text>();
        }

        public Animator asAnimator
        {
            get
            {
                // Unity reports a destroyed component as null, so this check also rebinds after
                // the component has been removed and another added in its place.
                if (_asAnimator == null)
                {
                    _asAnimator = TransformHelper.findByPath(transform, "./").GetComponent<Animator>();
                }
                return _asAnimator;
            }
        }
        public Image icon
        {
            get
            {
                if (_icon == null)
                {
                    _icon = TransformHelper.findByPath(transform, "./Icon").GetComponent<Image>();
                }
                return _icon;
            }
        }
        public Text text
        {
            get
            {
                if (_text == null)
                {
                    _text = TransformHelper.findByPath(transform, "./Text").GetComponent<Text>();
                }
                return _text;
            }
        }
        #endregion

        protected override void Awake()
        {
            base.Awake();
            init();
        }

        public SimpleAnim RedText;
        public SimpleAnim WhiteText;
        public SimpleAnim GreenText;
        /// <summary>
        /// A value that matches none of these three cases changes nothing and runs no hooks.
        /// </summary>
        public void setTextColor(PropertyNumberColor color)
        {
            switch (color)
            {
                case PropertyNumberColor.White:
                    WhiteText.invokeBeforeAnim();
                    // Play only starts the state change, so invokeAfterAnim runs right away in the
                    // same call, not when the animation ends; the same holds in the other two
                    // cases.
                    animator.Play(WhiteText.animName);
                    WhiteText.invokeAfterAnim();
                    break;
                case PropertyNumberColor.Red:
                    RedText.invokeBeforeAnim();
                    animator.Play(RedText.animName);
                    RedText.invokeAfterAnim();
                    break;
                case PropertyNumberColor.Green:
                    GreenText.invokeBeforeAnim();
                    animator.Play(GreenText.animName);
                    GreenText.invokeAfterAnim();
                    break;
            }
        }

    }
}
