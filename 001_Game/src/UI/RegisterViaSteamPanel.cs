/*
 * A shorter registration form that collects only a nickname and an email into a
 * RegisterViaSteamInfo, with the same hint message handling as the full form. Register and EULA
 * clicks are passed on as events set up in Awake, while the close button hides the panel without
 * notifying anyone.
 */
using BJSYGameCore.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class RegisterViaSteamPanel : UIObject
    {
        [SerializeField]
        private InputField _nickNameInputField;

        [SerializeField]
        private InputField _emailInputField;

        [SerializeField]
        private Text _hintText;

        [SerializeField]
        private Image _hintImage;

        [SerializeField]
        private Button _registerButton;

        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private Button _eulaButton;

        public event System.Action onRegisterClick;

        public event System.Action onShowEULAClick;

        /// <summary>
        /// Hides a stale hint before showing the panel, so a message from a previous attempt does
        /// not reappear.
        /// </summary>
        public void Display()
        {
            HideMessage();
            display();
        }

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
        /// Toggles both input fields and all three buttons together; the hint is left as it is.
        /// </summary>
        public void setInteractable(bool interactable)
        {
            _nickNameInputField.interactable = interactable;
            _emailInputField.interactable = interactable;
            _registerButton.interactable = interactable;
            _closeButton.interactable = interactable;
            _eulaButton.interactable = interactable;
        }

        /// <summary>
        /// Returns the raw text of both fields without any validation.
        /// </summary>
        public RegisterViaSteamInfo getRegisterInfo()
        {
            return new RegisterViaSteamInfo()
            {
                nickName = _nickNameInputField.text,
                email = _emailInputField.text
            };
        }

        protected override void Awake()
        {
            base.Awake();

            _registerButton.onClick.AddListener(onRegisterClickedCallback);
            _closeButton.onClick.AddListener(onCloseClickedCallback);
            _eulaButton.onClick.AddListener(onShowEULAClickCallback);
        }

        private void onRegisterClickedCallback()
        {
            // The event carries no data, so a subscriber reads the form through getRegisterInfo.
            onRegisterClick?.Invoke();
        }

        private void onCloseClickedCallback()
        {
            hide();
        }

        private void onShowEULAClickCallback()
        {
            onShowEULAClick?.Invoke();
        }
    }
}
