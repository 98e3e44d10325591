/*
 * Controls a collapsible log window. autoInit finds the toggle button and the log scroll view by
 * child name and hooks the button to onToggleBtnButtonClick, and autoClear unhooks it again. The
 * properties look the same children up lazily while their fields are still null. Clicking the
 * button only raises the event with this panel; the window changes size only when outside code
 * calls expandOrShrink, expand or shrink. Both directions play the single clip LogON, forward to
 * expand and in reverse to shrink, and _isExpanded records the direction chosen last.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace UI
{
    public class LogPanel : MonoBehaviour
    {
        /// <summary>
        /// 展开或者缩小按钮
        /// </summary>
        public Button _toggleBtnButton;
        public const string PATH_TOGGLEBTNBUTTON = "ToggleBtn";

        /// <summary>
        /// 日志滚轮
        /// </summary>
        public ScrollRect _logScrollViewScrollRect;
        /// <summary>
        /// Names the same child as PATH_LOGSCROLLVIEW; autoInit fetches both the ScrollRect and the
        /// LogScrollView from that one child.
        /// </summary>
        public const string PATH_LOGSCROLLVIEWSCROLLRECT = "LogScrollView";

        /// <summary>
        /// 日志滚轮
        /// </summary>
        public LogScrollView _logScrollView;
        public const string PATH_LOGSCROLLVIEW = "LogScrollView";

        [SerializeField]
        private Vector2 _minSize;

        //窗口最大化动和最小化动画
        public Animation SEAnimation;
        //窗口是否最大化
        [SerializeField]
        private bool _isExpanded;

        /// <summary>
        /// 初始化需要的datamodle
        /// </summary>
        public void autoInit()
        {
            // transform.Find returns null when no child has this name, and GetComponent on it
            // would then throw, so the child names must match the constants.
            _toggleBtnButton = transform.Find(PATH_TOGGLEBTNBUTTON).GetComponent<Button>();
            // Calling autoInit twice registers the listener twice, so one click raises the event
            // twice; each autoClear removes one registration.
            _toggleBtnButton.onClick.AddListener(ToggleBtnButtonClickCallback);
            _logScrollViewScrollRect = transform.Find(PATH_LOGSCROLLVIEW).GetComponent<ScrollRect>();
            _logScrollView= transform.Find(PATH_LOGSCROLLVIEW).GetComponent<LogScrollView>();
        }
            //断开连接
        public void autoClear()
        {
            // Expects _toggleBtnButton to be set already, normally by autoInit.
            _toggleBtnButton.onClick.RemoveListener(ToggleBtnButtonClickCallback);
        }

        #region 按钮属性
        public Button toggleBtnButton
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed Button as null, so a stale
                // reference gets looked up again.
                if (_toggleBtnButton == null)
                {
                    _toggleBtnButton = transform.Find(PATH_TOGGLEBTNBUTTON).GetComponent<Button>();
                }
                return _toggleBtnButton;
            }
        }
        #endregion

        #region 按钮点击事件
        public event Action<LogPanel> onToggleBtnButtonClick;

        private void ToggleBtnButtonClickCallback()
        {
            // With no subscriber, a click does nothing.
            if (onToggleBtnButtonClick != null)
                onToggleBtnButtonClick(this);
        }
        #endregion

        #region scrollRect的属性
        public ScrollRect logScrollViewScrollRect
        {
            get
            {
                if (_logScrollViewScrollRect == null)
                {
                    _logScrollViewScrollRect = transform.Find(PATH_LOGSCROLLVIEW).GetComponent<ScrollRect>();
                }
                return _logScrollViewScrollRect;
            }
        }
        #endregion

        #region logScrollView的属性
        public LogScrollView logScrollView
        {
            get
            {
                if (_logScrollView == null)
                {
                    _logScrollView = transform.Find(PATH_LOGSCROLLVIEW).GetComponent<LogScrollView>();
                }
                return _logScrollView;
            }
        }

        #endregion

        /// <summary>
        /// 展开或者缩小窗口动画
        /// </summary>
        public void expandOrShrink()
        {
            // The choice follows the stored _isExpanded flag, not the animation's state, so the
            // flag's serialized value decides the first direction.
            if (_isExpanded)
            {
                shrink();
            }
            else
            {
                expand();
            }
        }

        /// <summary>
        /// 最小化窗口
        /// </summary>
        public void shrink()
        {
            _isExpanded = false;
            // When the clip is idle, time is moved to its end so the reverse run starts from the
            // last frame. During playback the current time is kept, so the window shrinks from
            // wherever it is.
            if (!(SEAnimation.isPlaying))
            { 
                SEAnimation["LogON"].time = SEAnimation["LogON"].length;
            }
            // A negative speed plays LogON backwards: a 0.5 s clip placed at time 0.5 runs back
            // toward 0.
            SEAnimation["LogON"].speed = -1;
            SEAnimation.Play("LogON");
        }

        /// <summary>
        /// 扩大窗口
        /// </summary>
        public void expand()
        {
            _isExpanded = true;
            // Unlike shrink, expand does not set the clip time before playing forward.
            SEAnimation["LogON"].speed = 1;
            SEAnimation.Play("LogON");

       }
    }
}
