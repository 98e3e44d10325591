/*
 * Acts as a passive view for a login screen. Outside code fills it through SetContent and
 * setCaptcha, shows or hides a hint, toggles the Steam button group and enables or disables every
 * control at once, then reads the entries back through getLoginInfo. Awake turns each button click
 * and the remember-account toggle into a C# event, raised only when subscribed, so all login logic
 * lives with the subscribers. Display hides any earlier hint before calling the base display.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace UI
{
    public class LoginPanel : BJSYGameCore.UI.UIObject
    {
        /// <summary>
        /// setSteamButtonsValid turns this object on or off as a whole; setInteractable does not
        /// touch its visibility.
        /// </summary>
        [SerializeField]
        private GameObject _steamButtonsObj;

        /// <summary>
        /// 游客登录按钮
        /// </summary>
        [SerializeField]
        private Button _guestLoginBtn;

        /// <summary>
        /// 关闭登录界面按钮
        /// </summary>
        [SerializeField]
        private Button _closeButton;

        /// <summary>
        /// 提示信息
        /// </summary>
        [SerializeField]
        private GameObject _hintObj;
        [SerializeField]
        private Text _hintText;

        /// <summary>
        /// 用户名输入框
        /// </summary>
        [SerializeField]
        private InputField _usernameInputField;

        /// <summary>
        /// 密码输入框
        /// </summary>
        [SerializeField]
        private InputField _passwordInputField;

        /// <summary>
        /// 验证码图片
        /// </summary>
        [SerializeField]
        private Image _captchaImage;

        /// <summary>
        /// 验证码输入框
        /// </summary>
        [SerializeField]
        private InputField _captchaInputField;

        /// <summary>
        /// 点击后刷新验证码
        /// </summary>
        [SerializeField]
        private Button _captchaButton;

        /// <summary>
        /// 记住账号的选框
        /// </summary>
        [SerializeField]
        private Toggle _rememberAccountToggle;


        /// <summary>
        /// 找回密码按钮
        /// </summary>
        [SerializeField]
        private Button _recoverButton;

        /// <summary>
        /// 注册界面按钮
        /// </summary>
        [SerializeField]
        private Button _registerButton;

        /// <summary>
        /// 登陆按钮
        /// </summary>
        [SerializeField]
        private Button _loginButton;

        /// <summary>
        /// steam登录按钮
        /// </summary>
        [SerializeField]
        private Button _steamLoginButton;

        #region UI事件
        public event Action<bool> onRememberAccountValueChanged;
        public event Action onRegisterClick;
        public event Action onGuestLoginClick;
        public event Action onCaptchaClick;
        public event Action onLoginClick;
        public event Action onRecoverClick;
        public event Action onCloseClick;
        public event Action onSteamLoginClick;
        #endregion

        #region api
        /// <summary>
        /// 显示登录界面
        /// </summary>
        public void Display()
        {
            // Clearing the hint first stops a message from an earlier visit from showing again
            // when the panel reopens.
            HideMessage();
            base.display();
        }

        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="captcha"></param>
        /// <param name="rememberUserName"></param>
        /// <param name="userName"></param>
        public void SetContent(bool rememberUserName, string userName, Sprite captcha = null)
        {
            // A null captcha keeps the current image, so callers can update only the remember flag
            // and the name.
            if (captcha != null)
                _captchaImage.sprite = captcha;
            // Setting isOn fires the toggle's onValueChanged when the value changes, which in turn
            // raises onRememberAccountValueChanged for subscribers.
            _rememberAccountToggle.isOn = rememberUserName;
            _usernameInputField.text = userName;
        }

        /// <summary>
        /// 设置steam按钮是否有效
        /// </summary>
        /// <param name="valid"></param>
        public void setSteamButtonsValid(bool valid)
        {
            _steamButtonsObj.SetActive(valid);
        }
        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="msg"></param>
        public void ShowMessage(string msg)
        {
            _hintText.text = msg;
            _hintObj.SetActive(true);
        }

        /// <summary>
        /// 隐藏消息
        /// </summary>
        public void HideMessage()
        {
            _hintObj.SetActive(false);
        }

        public void setCaptcha(Sprite sprite)
        {
            // Writes the captcha button's own Image, whereas SetContent writes _captchaImage.
            _captchaButton.image.sprite = sprite;
        }

        public LoginInfo getLoginInfo()
        {
            // All values are read at call time exactly as typed; none is checked here, and any of
            // them may be empty.
            return new LoginInfo
            {
                username = _usernameInputField.text,
                password = _passwordInputField.text,
                captcha = _captchaInputField.text,
                rememberUsername = _rememberAccountToggle.isOn
            };
        }

        //设置是否可以登录
        public void setInteractable(bool interactable)
        {
            // Applied to every input and button on the panel, so false locks the whole form,
            // including the close button.
            _usernameInputField.interactable = interactable;
            _passwordInputField.interactable = interactable;
            _captchaInputField.interactable = interactable;
            _captchaButton.interactable = interactable;

            _rememberAccountToggle.interactable = interactable;

            _loginButton.interactable = interactable;
            _guestLoginBtn.interactable = interactable;
            _registerButton.interactable = interactable;
            _recoverButton.interactable = interactable;
            _closeButton.interactable = interactable;

            _steamLoginButton.interactable = interactable;
        }
        #endregion

        protected override void Awake()
        {
            // Calls the base class's Awake first, because overriding it would otherwise skip it.
            base.Awake();

            // Each lambda reads its event at click time, so subscribers added after Awake are
            // still reached; with none, the click does nothing.
            _registerButton.onClick.AddListener(() => onRegisterClick?.Invoke());
            _guestLoginBtn.onClick.AddListener(() => onGuestLoginClick?.Invoke());
            _loginButton.onClick.AddListener(() => onLoginClick?.Invoke());
            _recoverButton.onClick.AddListener(() => onRecoverClick?.Invoke());
            _captchaButton.onClick.AddListener(() => onCaptchaClick?.Invoke());
            _closeButton.onClick.AddListener(() => onCloseClick?.Invoke());
            _steamLoginButton.onClick.AddListener(()=>onSteamLoginClick?.Invoke());
            // Forwards every change of the toggle, including changes made from code through
            // SetContent.
            _rememberAccountToggle.onValueChanged.AddListener((bool value) => onRememberAccountValueChanged?.Invoke(value));
        }
    }
}
