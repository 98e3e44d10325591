/*
 * Acts as the view of the main menu. It finds its child widgets by path, turns their clicks into
 * C# events for a controller to handle, and offers setters the controller calls to show panels,
 * messages, captchas and player data. Login, register, Steam register, player info and EULA are
 * separate panel components that it only delegates to. The recover-password and player-edit panels
 * are plain child objects that this class drives itself. The one piece of state it keeps is
 * whether Steam is linked: setPlayerEditPanelSteamState writes it and the bind button's listener
 * reads it. Awake wires every listener, so no event can fire before it has run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BJSYGameCore.UI;

namespace UI
{
    /// <summary>
    /// The main menu page: the entry buttons, the player info and the account panels (login,
    /// register, register via Steam, recover, player edit). It only shows and forwards; the
    /// account logic lives in MainMenuCtrl.
    /// </summary>
    public class MainMenu : UIObject
    {
        #region 组件
        /// <summary>
        /// autoBind overwrites all of these serialized references in Awake, so whatever the
        /// inspector holds is replaced by the objects found under fixed child paths.
        /// </summary>
        [SerializeField]
        private ButtonIconGlass _pveButton;
        [SerializeField]
        private Button _vsBotButton;
        [SerializeField]
        private ButtonIconGlass _buildButton;
        [SerializeField]
        private Button _editorButton;
        [SerializeField]
        private Button _replayButton;
        [SerializeField]
        private Button _lanButton;
        [SerializeField]
        private Button _serverButton;
        [SerializeField]
        private Button _workshopButton;
        [SerializeField]
        private Button _quitButton;
        [SerializeField]
        private Button _aboutButton;
        [SerializeField]
        private Button _settingButton;
        [SerializeField]
        private Button _newsButton;
        [SerializeField]
        private GameObject _newsObj;
        [SerializeField]
        private Button _newsCloseButton;

        /// <summary>
        /// Panel components with their own show, hide, message and captcha methods; the setters
        /// below forward to them unchanged.
        /// </summary>
        [SerializeField]
        private LoginPanel _loginPanel;
        [SerializeField]
        private RegisterPanel _registerPanel;
        [SerializeField]
        private RegisterViaSteamPanel _registerViaSteamPanel;
        [SerializeField]
        private PlayerInfoPanel _playerInfoPanel;
        [SerializeField]
        private EULAPanel _eulaPanel;

        /// <summary>
        /// Recover panel pieces under RecoverPanel. The captcha image and the captcha button are on
        /// the same object, so the sprite appears on the button whose click raises
        /// onRecoverCaptchaClick.
        /// </summary>
        [Header("找回密码")]
        [SerializeField]
        private GameObject _recoverPanelObj;
        [SerializeField]
        private GameObject _recoverFirstStageObj;
        [SerializeField]
        private GameObject _recoverSecondStageObj;
        [SerializeField]
        private InputField _recoverEmailInputField;
        [SerializeField]
        private Image _recoverCaptchaImage;
        [SerializeField]
        private Button _recoverCaptchaButton;
        [SerializeField]
        private GameObject _recoverHintObj;
        [SerializeField]
        private Text _recoverHintText;
        [SerializeField]
        private Button _recoverCommitButton;
        [SerializeField]
        private Button _recoverCloseButton;
        [SerializeField]
        private Button _recoverBackButton;

        /// <summary>
        /// Player edit pieces under PlayerEditPanel. The Steam part is one child object that
        /// setPlayerEditPanelSteamValid can hide as a whole.
        /// </summary>
        [Header("编辑玩家信息")]
        [SerializeField]
        private GameObject _playerEditPanelObj;
        [SerializeField]
        private InputField _playerEditNicknameInputField;
        [SerializeField]
        private Button _playerEditNicknameConfirmButton;
        [SerializeField]
        private InputField _playerEditPasswordInputField;
        [SerializeField]
        private InputField _playerEditRepeatPasswordInputField;
        [SerializeField]
        private Button _playerEditPasswordConfirmButton;
        [SerializeField]
        private GameObject _playerEditSteamObj;
        [SerializeField]
        private Text _playerEditSteamStateText;
        [SerializeField]
        private Button _playerEditSteamBindButton;
        [SerializeField]
        private GameObject _playerEditHintObj;
        [SerializeField]
        private Text _playerEditHintText;
        [SerializeField]
        private Button _playerEditCloseButton;
        #endregion

        /// <summary>
        /// Steam账号当前是否已经绑定，决定绑定按钮发出的是绑定还是解绑。
        /// </summary>
        private bool _steamLinked;

        #region 属性
        /// <summary>
        /// These two are ButtonIconGlass wrappers rather than plain Buttons; their clicks are
        /// reached through their button member, as in Awake.
        /// </summary>
        public ButtonIconGlass pveButton => _pveButton;
        public ButtonIconGlass buildButton => _buildButton;
        #endregion

        #region UI事件
        /// <summary>
        /// Each event is raised from a listener set up in Awake with ?.Invoke, so with no
        /// subscriber a click does nothing.
        /// </summary>
        public event Action onPVEButtonClick;
        public event Action onVsBotButtonClick;
        public event Action onBuildCardButtonClick;
        public event Action onEditorButtonClick;
        public event Action onReplayButtonClick;
        public event Action onLanButtonClick;
        public event Action onServerButtonClick;
        public event Action onWorkshopButtonClick;
        public event Action onQuitButtonClick;
        public event Action onAboutButtonClick;
        public event Action onSettingButtonClick;
        public event Action onNewsButtonClick;

        /// <summary>
        /// onRegisterEULAClick is raised by both the register panel and the Steam register panel.
        /// onRegisterBackClick comes from the register panel's login button.
        /// </summary>
        public event Action onRegisterCaptchaClick;
        public event Action<RegisterInfo> onRegisterConfirmClick;
        public event Action onRegisterEULAClick;
        public event Action onRegisterBackClick;
        public event Action<RegisterViaSteamInfo> onRegisterViaSteamConfirmClick;

        public event Action<bool> onLoginRememberAccountValueChanged;
        public event Action onLoginRegisterClick;
        public event Action onLoginCaptchaClick;
        /// <summary>
        /// Carries the LoginInfo read from the login panel at the moment of the click.
        /// </summary>
        public event Action<LoginInfo> onLoginClick;
        public event Action onLoginGuestLoginClick;
        public event Action onLoginRecoverClick;
        public event Action onLoginSteamLoginClick;

        /// <summary>
        /// PlayerInfoPanel's events pass an argument, which is dropped when forwarded.
        /// </summary>
        public event Action onPlayerInfoLoginClick;
        public event Action onPlayerInfoLogoutClick;
        public event Action onPlayerInfoEditClick;

        /// <summary>
        /// The commit event carries getRecoverInfo() built at click time. Recover close is
        /// forwarded to the controller, unlike the news, login and player edit close buttons, which
        /// are handled inside this class.
        /// </summary>
        public event Action<RecoverInfo> onRecoverCommitClick;
        public event Action onRecoverCloseClick;
        public event Action onRecoverBackClick;
        public event Action onRecoverCaptchaClick;

        /// <summary>
        /// The password event passes both fields' text exactly as typed; nothing here compares
        /// them.
        /// </summary>
        public event Action<string> onPlayerInfoEditNicknameConfirmClick;
        public event Action<string, string> onPlayerInfoEditPasswordConfirmClick;
        /// <summary>
        /// 参数为true表示解绑，false表示绑定。
        /// </summary>
        public event Action<bool> onPlayerInfoEditSteamBindClick;
        #endregion

        #region 主菜单
        public void setNewsVisible(bool visible)
        {
            _newsObj.SetActive(visible);
        }
        #endregion

        #region 登录
        /// <summary>
        /// Showing and hiding go through the panel's own Display/hide. The panel's close button
        /// also ends up here with false.
        /// </summary>
        public void setLoginPanelVisible(bool visible)
        {
            if (visible)
                _loginPanel.Display();
            else
                _loginPanel.hide();
        }

        public void setLoginSteamButtonsValid(bool valid)
        {
            _loginPanel.setSteamButtonsValid(valid);
        }

        public void setLoginContent(bool rememberUsername, string username)
        {
            _loginPanel.SetContent(rememberUsername, username);
        }

        public void setLoginCaptcha(Sprite sprite)
        {
            _loginPanel.setCaptcha(sprite);
        }

        public void showLoginMessage(string msg)
        {
            _loginPanel.ShowMessage(msg);
        }

        public void hideLoginMessage()
        {
            _loginPanel.HideMessage();
        }

        public void setLoginPanelInteractable(bool interactable)
        {
            _loginPanel.setInteractable(interactable);
        }
        #endregion

        #region 注册
        public void setRegisterPanelVisible(bool visible)
        {
            if (visible)
                _registerPanel.Display();
            else
                _registerPanel.hide();
        }

        public void setRegisterCaptcha(Sprite sprite)
        {
            _registerPanel.setCaptcha(sprite);
        }

        public void showRegisterMessage(string msg)
        {
            _registerPanel.ShowMessage(msg);
        }

        public void hideRegisterMessage()
        {
            _registerPanel.HideMessage();
        }

        public void setRegisterPanelInteractable(bool interactable)
        {
            _registerPanel.setInteractable(interactable);
        }

        /// <summary>
        /// Only shows the text; this class has no method to hide the EULA panel.
        /// </summary>
        public void showEULA(string eula)
        {
            _eulaPanel.Show(eula);
        }

        public void setRegisterViaSteamPanelVisible(bool visible)
        {
            if (visible)
                _registerViaSteamPanel.Display();
            else
                _registerViaSteamPanel.hide();
        }

        public void showRegisterViaSteamMessage(string msg)
        {
            _registerViaSteamPanel.ShowMessage(msg);
        }

        public void setRegisterViaSteamPanelInteractable(bool interactable)
        {
            _registerViaSteamPanel.setInteractable(interactable);
        }
        #endregion

        #region 玩家信息
        public void setPlayerInfo(NitoriNetwork.Common.PublicBasicUserInfo info)
        {
            _playerInfoPanel.SetPlayerInfo(info);
        }

        public void enterAutoLoginState()
        {
            _playerInfoPanel.EnterAutoLoginState();
        }

        public void setPlayerInfoInteractable(bool interactable)
        {
            _playerInfoPanel.setInteractable(interactable);
        }
        #endregion

        #region 找回密码
        public void setRecoverPanelVisible(bool visible)
        {
            // This panel is a plain GameObject, toggled directly instead of through a panel
            // component.
            _recoverPanelObj.SetActive(visible);
            // Showing clears any old hint and returns to the email stage, so reopening never shows
            // a previous message or the sent stage. Hiding leaves both as they are until the next
            // show.
            if (visible)
            {
                hideRecoverMessage();
                switchRecoverStage(false);
            }
        }

        /// <summary>
        /// false显示填写邮箱的阶段，true显示邮件已发送的阶段。
        /// </summary>
        public void switchRecoverStage(bool sent)
        {
            // Keeps the two stages exclusive: exactly one of them is active after each call.
            _recoverFirstStageObj.SetActive(!sent);
            _recoverSecondStageObj.SetActive(sent);
        }

        public void setRecoverCaptcha(Sprite sprite)
        {
            // Sets the Image on the CaptchaButton object, which is the same object as the captcha
            // button.
            _recoverCaptchaImage.sprite = sprite;
        }

        public void showRecoverMessage(string msg)
        {
            // The text is written before the hint is activated, so the hint never appears with
            // stale text.
            _recoverHintText.text = msg;
            _recoverHintObj.SetActive(true);
        }

        public void hideRecoverMessage()
        {
            _recoverHintObj.SetActive(false);
        }

        /// <summary>
        /// Only the inputs and buttons are switched; the hint and the stage objects keep their
        /// current state.
        /// </summary>
        public void setRecoverPanelInteractable(bool interactable)
        {
            _recoverEmailInputField.interactable = interactable;
            _recoverCaptchaButton.interactable = interactable;
            _recoverCommitButton.interactable = interactable;
            _recoverCloseButton.interactable = interactable;
            _recoverBackButton.interactable = interactable;
        }

        public RecoverInfo getRecoverInfo()
        {
            // Only the email field's current text is read into the result.
            return new RecoverInfo()
            {
                email = _recoverEmailInputField.text
            };
        }
        #endregion

        #region 编辑玩家信息
        public void setPlayerEditPanelVisible(bool visible)
        {
            _playerEditPanelObj.SetActive(visible);
            // Showing hides the hint but leaves the nickname and password fields holding whatever
            // they had.
            if (visible)
                hidePlayerEditMessage();
        }

        public void setPlayerEditPanelSteamValid(bool valid)
        {
            _playerEditSteamObj.SetActive(valid);
        }

        /// <summary>
        /// 设置Steam绑定状态的文本，linked决定绑定按钮是绑定还是解绑。
        /// </summary>
        public void setPlayerEditPanelSteamState(string state, bool linked = false, bool bindButtonInteractable = false)
        {
            _playerEditSteamStateText.text = state;
            // The bind button's listener reads this at click time, so the event argument follows
            // the last state set here. True means unbind, per the event's documentation.
            _steamLinked = linked;
            // setPlayerEditPanelInteractable also writes this button. A later call overrides the
            // value set here: for example, setting the state with false and then calling
            // setPlayerEditPanelInteractable(true) leaves the bind button clickable.
            _playerEditSteamBindButton.interactable = bindButtonInteractable;
        }

        public void showPlayerEditMessage(string msg)
        {
            _playerEditHintText.text = msg;
            _playerEditHintObj.SetActive(true);
        }

        public void hidePlayerEditMessage()
        {
            _playerEditHintObj.SetActive(false);
        }

        public void setPlayerEditPanelInteractable(bool interactable)
        {
            _playerEditNicknameInputField.interactable = interactable;
            _playerEditNicknameConfirmButton.interactable = interactable;
            _playerEditPasswordInputField.interactable = interactable;
            _playerEditRepeatPasswordInputField.interactable = interactable;
            _playerEditPasswordConfirmButton.interactable = interactable;
            // This includes the Steam bind button, whatever bindButtonInteractable the last
            // setPlayerEditPanelSteamState gave it.
            _playerEditSteamBindButton.interactable = interactable;
            _playerEditCloseButton.interactable = interactable;
        }
        #endregion

        protected override void Awake()
        {
            // autoBind runs before any listener is attached, because every listener below goes
            // onto the references it finds. If a child is missing at its path, transform.Find
            // returns null and the following call throws, so the wiring stops there.
            base.Awake();
            autoBind();

            // The PVE and build buttons are wrappers, so their listeners go on the inner button.
            _pveButton.button.onClick.AddListener(() => onPVEButtonClick?.Invoke());
            _vsBotButton.onClick.AddListener(() => onVsBotButtonClick?.Invoke());
            _buildButton.button.onClick.AddListener(() => onBuildCardButtonClick?.Invoke());
            _editorButton.onClick.AddListener(() => onEditorButtonClick?.Invoke());
            _replayButton.onClick.AddListener(() => onReplayButtonClick?.Invoke());
            _lanButton.onClick.AddListener(() => onLanButtonClick?.Invoke());
            _serverButton.onClick.AddListener(() => onServerButtonClick?.Invoke());
            _workshopButton.onClick.AddListener(() => onWorkshopButtonClick?.Invoke());
            _quitButton.onClick.AddListener(() => onQuitButtonClick?.Invoke());
            _aboutButton.onClick.AddListener(() => onAboutButtonClick?.Invoke());
            _settingButton.onClick.AddListener(() => onSettingButtonClick?.Invoke());
            _newsButton.onClick.AddListener(() => onNewsButtonClick?.Invoke());
            // News close is handled here without raising an event.
            _newsCloseButton.onClick.AddListener(() => setNewsVisible(false));

            _loginPanel.onRememberAccountValueChanged += value => onLoginRememberAccountValueChanged?.Invoke(value);
            _loginPanel.onRegisterClick += () => onLoginRegisterClick?.Invoke();
            _loginPanel.onCaptchaClick += () => onLoginCaptchaClick?.Invoke();
            // The login info is read when the click happens, not when the listener is attached.
            _loginPanel.onLoginClick += () => onLoginClick?.Invoke(_loginPanel.getLoginInfo());
            _loginPanel.onGuestLoginClick += () => onLoginGuestLoginClick?.Invoke();
            _loginPanel.onRecoverClick += () => onLoginRecoverClick?.Invoke();
            _loginPanel.onSteamLoginClick += () => onLoginSteamLoginClick?.Invoke();
            // Login close hides the panel locally; no event reaches the controller.
            _loginPanel.onCloseClick += () => setLoginPanelVisible(false);

            _registerPanel.onRegisterClick += () => onRegisterConfirmClick?.Invoke(_registerPanel.getRegisterInfo());
            _registerPanel.onShowEULAClick += () => onRegisterEULAClick?.Invoke();
            _registerPanel.onCaptchaClick += () => onRegisterCaptchaClick?.Invoke();
            // The register panel's login button is forwarded as the register back event.
            _registerPanel.onLoginClick += () => onRegisterBackClick?.Invoke();

            _registerViaSteamPanel.onRegisterClick += () => onRegisterViaSteamConfirmClick?.Invoke(_registerViaSteamPanel.getRegisterInfo());
            // Only confirm and EULA are forwarded from the Steam register panel.
            _registerViaSteamPanel.onShowEULAClick += () => onRegisterEULAClick?.Invoke();

            _playerInfoPanel.onLoginButtonClick += _ => onPlayerInfoLoginClick?.Invoke();
            _playerInfoPanel.onLogoutButtonClick += _ => onPlayerInfoLogoutClick?.Invoke();
            _playerInfoPanel.onEditBtnClick += _ => onPlayerInfoEditClick?.Invoke();

            // The recover info is built from the email field at the moment of the commit click.
            _recoverCommitButton.onClick.AddListener(() => onRecoverCommitClick?.Invoke(getRecoverInfo()));
            _recoverCloseButton.onClick.AddListener(() => onRecoverCloseClick?.Invoke());
            _recoverBackButton.onClick.AddListener(() => onRecoverBackClick?.Invoke());
            _recoverCaptchaButton.onClick.AddListener(() => onRecoverCaptchaClick?.Invoke());

            _playerEditNicknameConfirmButton.onClick.AddListener(() => onPlayerInfoEditNicknameConfirmClick?.Invoke(_playerEditNicknameInputField.text));
            // Both password fields are read at click time and passed in the order password,
            // repeat.
            _playerEditPasswordConfirmButton.onClick.AddListener(() => onPlayerInfoEditPasswordConfirmClick?.Invoke(_playerEditPasswordInputField.text, _playerEditRepeatPasswordInputField.text));
            // Passes the linked state as it stands at click time, so the controller learns whether
            // this click means bind or unbind.
            _playerEditSteamBindButton.onClick.AddListener(() => onPlayerInfoEditSteamBindClick?.Invoke(_steamLinked));
            // Player edit close hides the panel locally, unlike recover close, which goes to the
            // controller.
            _playerEditCloseButton.onClick.AddListener(() => setPlayerEditPanelVisible(false));
        }

        /// <summary>
        /// The paths are relative to this object's transform, and some are nested, such as
        /// News/CloseButton. Renaming or moving a child in the hierarchy breaks the lookup.
        /// </summary>
        public void autoBind()
        {
            _pveButton = transform.Find("PVEButton").GetComponent<ButtonIconGlass>();
            _vsBotButton = transform.Find("VsBotButton").GetComponent<Button>();
            _buildButton = transform.Find("BuildButton").GetComponent<ButtonIconGlass>();
            _editorButton = transform.Find("EditorButton").GetComponent<Button>();
            _replayButton = transform.Find("ReplayButton").GetComponent<Button>();
            _lanButton = transform.Find("LANButton").GetComponent<Button>();
            _serverButton = transform.Find("ServerButton").GetComponent<Button>();
            _workshopButton = transform.Find("WorkshopButton").GetComponent<Button>();
            _quitButton = transform.Find("QuitButton").GetComponent<Button>();
            _aboutButton = transform.Find("AboutButton").GetComponent<Button>();
            _settingButton = transform.Find("SettingButton").GetComponent<Button>();
            _newsButton = transform.Find("NewsButton").GetComponent<Button>();
            _newsObj = transform.Find("News").gameObject;
            _newsCloseButton = transform.Find("News/CloseButton").GetComponent<Button>();

            _loginPanel = transform.Find("LoginPanel").GetComponent<LoginPanel>();
            _registerPanel = transform.Find("RegisterPanel").GetComponent<RegisterPanel>();
            _registerViaSteamPanel = transform.Find("RegisterViaSteamPanel").GetComponent<RegisterViaSteamPanel>();
            _playerInfoPanel = transform.Find("PlayerInfoPanel").GetComponent<PlayerInfoPanel>();
            _eulaPanel = transform.Find("EULAPanel").GetComponent<EULAPanel>();

            _recoverPanelObj = transform.Find("RecoverPanel").gameObject;
            _recoverFirstStageObj = transform.Find("RecoverPanel/FirstStage").gameObject;
            _recoverSecondStageObj = transform.Find("RecoverPanel/SecondStage").gameObject;
            _recoverEmailInputField = transform.Find("RecoverPanel/FirstStage/EmailInputField").GetComponent<InputField>();
            // The same CaptchaButton path is looked up twice: once for its Image here and once for
            // its Button below.
            _recoverCaptchaImage = transform.Find("RecoverPanel/FirstStage/CaptchaButton").GetComponent<Image>();
            _recoverCaptchaButton = transform.Find("RecoverPanel/FirstStage/CaptchaButton").GetComponent<Button>();
            _recoverCommitButton = transform.Find("RecoverPanel/FirstStage/CommitButton").GetComponent<Button>();
            _recoverHintObj = transform.Find("RecoverPanel/Hint").gameObject;
            _recoverHintText = transform.Find("RecoverPanel/Hint/Text").GetComponent<Text>();
            _recoverCloseButton = transform.Find("RecoverPanel/CloseButton").GetComponent<Button>();
            _recoverBackButton = transform.Find("RecoverPanel/BackButton").GetComponent<Button>();

            _playerEditPanelObj = transform.Find("PlayerEditPanel").gameObject;
            _playerEditNicknameInputField = transform.Find("PlayerEditPanel/NicknameInputField").GetComponent<InputField>();
            _playerEditNicknameConfirmButton = transform.Find("PlayerEditPanel/NicknameConfirmButton").GetComponent<Button>();
            _playerEditPasswordInputField = transform.Find("PlayerEditPanel/PasswordInputField").GetComponent<InputField>();
            _playerEditRepeatPasswordInputField = transform.Find("PlayerEditPanel/RepeatPasswordInputField").GetComponent<InputField>();
            _playerEditPasswordConfirmButton = transform.Find("PlayerEditPanel/PasswordConfirmButton").GetComponent<Button>();
            _playerEditSteamObj = transform.Find("PlayerEditPanel/Steam").gameObject;
            _playerEditSteamStateText = transform.Find("PlayerEditPanel/Steam/StateText").GetComponent<Text>();
            _playerEditSteamBindButton = transform.Find("PlayerEditPanel/Steam/BindButton").GetComponent<Button>();
            _playerEditHintObj = transform.Find("PlayerEditPanel/Hint").gameObject;
            _playerEditHintText = transform.Find("PlayerEditPanel/Hint/Text").GetComponent<Text>();
            _playerEditCloseButton = transform.Find("PlayerEditPanel/CloseButton").GetComponent<Button>();
        }
    }
}
