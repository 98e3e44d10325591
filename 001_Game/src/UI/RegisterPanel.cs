/*
 * Holds the account registration form. It reads the typed fields into a RegisterInfo on request,
 * shows or hides a hint message, swaps in a captcha sprite and enables or disables the whole form.
 * Button clicks are wired once in Awake and passed on as plain events, so the owner decides what
 * registering, logging in, opening the EULA or refreshing the captcha does. Only the close button
 * acts locally, by hiding the panel.
 */
using BJSYGameCore.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class RegisterPanel : UIObject
    {
        [SerializeField]
        private InputField _usernameInputField;

        [SerializeField]
        private InputField _passwordInputField;

        [SerializeField]
        private InputField _repeatPasswordInputField;

        [SerializeField]
        private InputField _emailInputField;

        [SerializeField]
        private InputField _nickNameInputField;

        [SerializeField]
        private InputField _inviteInputField;

        [SerializeField]
        private InputField _captchaInputField;

        [SerializeField]
        private Text _hintText;

        [SerializeField]
        private Image _hintImage;

        [SerializeField]
        private Button _registerButton;

        [SerializeField]
        private Button _loginButton;

        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private Button _eulaButton;

        [SerializeField]
        private Image _captchaImage;

        [SerializeField]
        private Button _captchaButton;

        public event System.Action onRegisterClick;

        public event System.Action onShowEULAClick;

        public event System.Action onCaptchaClick;

        public event System.Action onLoginClick;

        /// <summary>
        /// Clears any hint left from an earlier showing before the panel is shown through the
        /// inherited display().
        /// </summary>
        public void Display()
        {
            HideMessage();
            display();
        }

        /// <summary>
        /// Sets the text, then activates the hint image object. HideMessage only deactivates that
        /// object, so the text keeps its last value until the next call.
        /// </summary>
        public void ShowMessage(string msg)
        {
            _hintText.text = msg;
            _hintImage.gameObject.SetActive(true);
        }

        public void HideMessage()
        {
            _hintImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Replaces only the captcha picture; the typed captcha text is left as it is.
        /// </summary>
        public void setCaptcha(Sprite sprite)
        {
            this._captchaImage.sprite = sprite;
        }

        /// <summary>
        /// Applies one flag to all seven input fields and all five buttons. The hint image and
        /// captcha image are not touched.
        /// </summary>
        public void setInteractable(bool interactable)
        {
            _usernameInputField.interactable = interactable;
            _passwordInputField.interactable = interactable;
            _repeatPasswordInputField.interactable = interactable;
            _emailInputField.interactable = interactable;
            _nickNameInputField.interactable = interactable;
            _inviteInputField.interactable = interactable;
            _captchaInputField.interactable = interactable;
            _registerButton.interactable = interactable;
            _loginButton.interactable = interactable;
            _closeButton.interactable = interactable;
            _eulaButton.interactable = interactable;
            _captchaButton.interactable = interactable;
        }

        /// <summary>
        /// Copies each field's text as typed, with no trimming or checks, so comparing password
        /// with repeatPassword is left to the caller.
        /// </summary>
        public RegisterInfo getRegisterInfo()
        {
            return new RegisterInfo()
            {
                username = _usernameInputField.text,
                password = _passwordInputField.text,
                repeatPassword = _repeatPasswordInputField.text,
                email = _emailInputField.text,
                nickName = _nickNameInputField.text,
                invite = _inviteInputField.text,
                captcha = _captchaInputField.text
            };
        }

        protected override void Awake()
        {
            base.Awake();

            // Listeners are added here once per component lifetime. Each callback only raises its
            // event, and because of the ?. invoke a click with no subscriber does nothing.
            _registerButton.onClick.AddListener(onRegisterClickedCallback);
            _closeButton.onClick.AddListener(onCloseClickedCallback);
            _loginButton.onClick.AddListener(onLoginClickedCallback);
            _eulaButton.onClick.AddListener(onShowEULAClickCallback);
            _captchaButton.onClick.AddListener(onCaptchaClickCallback);
        }

        private void onRegisterClickedCallback()
        {
            onRegisterClick?.Invoke();
        }

        /// <summary>
        /// Closing is handled inside the panel and raises no event, so owners are not told when the
        /// form is closed this way.
        /// </summary>
        private void onCloseClickedCallback()
        {
            hide();
        }

        private void onLoginClickedCallback()
        {
            onLoginClick?.Invoke();
        }

        private void onShowEULAClickCallback()
        {
            onShowEULAClick?.Invoke();
        }

        private void onCaptchaClickCallback()
        {
            onCaptchaClick?.Invoke();
        }
    }
}
