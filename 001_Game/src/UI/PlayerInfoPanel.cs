/*
 * Shows the player's name and UID and switches the panel between three display states: not logged
 * in, auto-login in progress, and logged in. Awake looks up child components by their paths under
 * this transform and connects the logout, login and edit buttons to the three public events, each
 * of which passes this panel to its subscribers. Callers drive the display through
 * EnterAutoLoginState and SetPlayerInfo, which both go through toggleLoginStatus, and can enable
 * or disable the logout and edit buttons with setInteractable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PlayerInfoPanel : MonoBehaviour
    {
        public event Action<PlayerInfoPanel> onLogoutButtonClick;
        public event Action<PlayerInfoPanel> onLoginButtonClick;
        public event Action<PlayerInfoPanel> onEditBtnClick;

        #region fields

        public Image _InfoContainerImage; //auto generated code 
        /// <summary>
        /// Each PATH_ constant is a path relative to this panel's transform and is used by
        /// transform.Find in autoInit and in the matching getter, so renaming a child in the
        /// hierarchy without changing its constant makes Find return null.
        /// </summary>
        public const string PATH_INFOCONTAINERIMAGE = "InfoContainer";

        public Text _NickNameText; //auto generated code 
        public const string PATH_NICKNAMETEXT = "InfoContainer/NickName";

        public Text _EmailText; //auto generated code 
        public const string PATH_EMAILTEXT = "InfoContainer/Email";

        public Image _HeadImage; //auto generated code 
        public const string PATH_HEADIMAGE = "HeadImage";

        public Button _logoutButton; //auto generated code 
        public const string PATH_LOGOUTBUTTON = "InfoContainer/Logout";

        public Button _loginButton; //auto generated code 
        public const string PATH_LOGINBUTTON = "Login";

        /// <summary>
        /// _loadingImage and _editBtn have no path lookup and are set only through the inspector,
        /// yet toggleLoginStatus, setInteractable and Awake use them directly.
        /// </summary>
        [SerializeField]
        private GameObject _loadingImage;

        [SerializeField]
        private Button _editBtn;

        /// <summary>
        /// 登录按钮状态
        /// </summary>
        private enum LoginState
        {
            /// <summary>
            /// Each state selects a set of visible children in toggleLoginStatus; the numeric
            /// values are not read anywhere in this class.
            /// </summary>
            NotLogin = 0,
            AutoLogin = 1,
            Logined = 2
        }

        #endregion

        #region auto generated methods

        //auto generated code ----------------------------
        /// <summary>
        /// auto generated code, automatically initialize the field of the class
        /// </summary>
        public void autoInit()
        {
            // Assigns the fields directly rather than through the getters, so it replaces any
            // references already set in the inspector.
            _InfoContainerImage = transform.Find(PATH_INFOCONTAINERIMAGE).GetComponent<Image>();
            _NickNameText = transform.Find(PATH_NICKNAMETEXT).GetComponent<Text>();
            _EmailText = transform.Find(PATH_EMAILTEXT).GetComponent<Text>();
            _HeadImage = transform.Find(PATH_HEADIMAGE).GetComponent<Image>();

            // logout event
            _logoutButton = transform.Find(PATH_LOGOUTBUTTON).GetComponent<Button>();
            // autoClear removes these two listeners, which works because the same method groups
            // are passed to RemoveListener.
            _logoutButton.onClick.AddListener(LogoutButtonClickCallback);

            // login event
            _loginButton = transform.Find(PATH_LOGINBUTTON).GetComponent<Button>();
            _loginButton.onClick.AddListener(LoginButtonClickCallback);
        }

        public void autoClear()
        {
            _logoutButton.onClick.RemoveListener(LogoutButtonClickCallback);
            _loginButton.onClick.RemoveListener(LoginButtonClickCallback);
        }

        #endregion

        #region getters (auto generated methods)

        //auto generated methods ----------------------------

        public Image infoContainerImage
        {
            get
            {
                // Unity's overloaded == also treats a destroyed component as null, so the getter
                // looks the child up again in that case too.
                if (_InfoContainerImage == null)
                    _InfoContainerImage = transform.Find(PATH_INFOCONTAINERIMAGE).GetComponent<Image>();
                return _InfoContainerImage;
            }
        }

        public Text nickNameText
        {
            get
            {
                if (_NickNameText == null)
                    _NickNameText = transform.Find(PATH_NICKNAMETEXT).GetComponent<Text>();
                return _NickNameText;
            }
        }

        public Text emailText
        {
            get
            {
                if (_EmailText == null)
                    _EmailText = transform.Find(PATH_EMAILTEXT).GetComponent<Text>();
                return _EmailText;
            }
        }

        public Image headImage
        {
            get
            {
                if (_HeadImage == null)
                    _HeadImage = transform.Find(PATH_HEADIMAGE).GetComponent<Image>();
                return _HeadImage;
            }
        }

        public Button logoutButton
        {
            get
            {
                if (_logoutButton == null)
                    _logoutButton = transform.Find(PATH_LOGOUTBUTTON).GetComponent<Button>();
                return _logoutButton;
            }
        }

        private void LogoutButtonClickCallback()
        {
            // Invoking only when the event is non-null lets a click do nothing when no one has
            // subscribed.
            if (onLogoutButtonClick != null)
                onLogoutButtonClick(this);
        }

        public Button loginButton
        {
            get
            {
                if (_loginButton == null)
                    _loginButton = transform.Find(PATH_LOGINBUTTON).GetComponent<Button>();
                return _loginButton;
            }
        }

        private void LoginButtonClickCallback()
        {
            if (onLoginButtonClick != null)
                onLoginButtonClick(this);
        }

        #endregion

        #region API

        /// <summary>
        /// 设置为自动登录中的状态
        /// </summary>
        public void EnterAutoLoginState()
        {
            toggleLoginStatus(LoginState.AutoLogin);
        }

        /// <summary>
        /// 设置用户信息
        /// </summary>
        /// <param name="info"></param>
        public void SetPlayerInfo(NitoriNetwork.Common.PublicBasicUserInfo info)
        {
            // A null info shows the not-logged-in layout, where only the login button is visible.
            if (info == null)
            {
                toggleLoginStatus(LoginState.NotLogin);
                return;
            }

            // For example, UID 1000000000 gives isGuest true and hides the edit button, while UID
            // 999999999 does not.
            var isGuest = info.UID >= 1000000000;
            nickNameText.text = info.Name;
            // The email text field shows the UID, e.g. "UID: 42", not an email address.
            emailText.text = $"UID: {info.UID}";
            toggleLoginStatus(LoginState.Logined, isGuest);
        }

        /// <summary>
        /// 设置登录按钮的可用性
        /// </summary>
        /// <param name="interactable"></param>
        public void setInteractable(bool interactable)
        {
            // Only the logout and edit buttons change here; the login button's interactable state
            // is left untouched.
            logoutButton.interactable = interactable;
            _editBtn.interactable = interactable;
        }

        #endregion

        #region internal

        private void Awake()
        {
            this.autoInit();
            // The ?. operator makes an edit click do nothing when the event has no subscribers.
            _editBtn.onClick.AddListener(() => { onEditBtnClick?.Invoke(this); });
        }

        /// <summary>
        /// 设置登录按钮的状态并更改组件的显示
        /// </summary>
        /// <param name="state"></param>
        /// <param name="isGuest"></param>
        private void toggleLoginStatus(LoginState state, bool isGuest = false)
        {
            // NotLogin shows only the login button; AutoLogin shows the head image and the loading
            // image; Logined shows the head image, the info container and, for non-guests, the
            // edit button. isGuest has an effect only in the Logined state.
            loginButton.gameObject.SetActive(state == LoginState.NotLogin);
            headImage.gameObject.SetActive(state != LoginState.NotLogin);
            infoContainerImage.gameObject.SetActive(state == LoginState.Logined);
            _loadingImage.SetActive(state == LoginState.AutoLogin);
            _editBtn.gameObject.SetActive(state == LoginState.Logined && !isGuest);
        }

        #endregion
    }
}
