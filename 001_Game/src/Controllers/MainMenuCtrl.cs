/*
 * Runs the main menu: it shows the menu, routes the menu buttons to the other scene controllers,
 * and drives the account panels (login, register, Steam register, recovery and profile edit)
 * against the network layer. Awake wires each UI event and network event to a handler once.
 * Account handlers check input locally, then call startWaiting, await the network call, and call
 * stopWaiting in a finally block. On success they refresh the player info strip through
 * updatePlayerInfo and close the panels; on failure they show a translated error on the panel that
 * made the request. Server replies that mean the login has expired clear the stored user info and
 * hide the profile edit panel.
 */
using System;
using System.Threading.Tasks;
using TouhouHeartstone;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Controllers
{
    internal class MainMenuCtrl : GameObjectCtrl<MainSceneCtrl>
    {
        /// <summary>
        /// Messages marked with this attribute are passed through lang._ when shown, so each
        /// constant is a lookup key for the current language as well as the fallback text.
        /// </summary>
        [MukioI18n.TranslateMsg]
        private const string GUEST_LOGIN_FAILED = "游客登录失败，服务器压力过大";
        [MukioI18n.TranslateMsg]
        private const string NETMANAGER_EMAIL_NULL = "邮箱不能为空";
        [MukioI18n.TranslateMsg]
        private const string NETMANAGER_NICKNAME_NULL = "昵称不能为空";
        [MukioI18n.TranslateMsg]
        private const string NETMANAGER_PASSWORD_ERROR = "两次输入的密码不匹配";
        [MukioI18n.TranslateMsg]
        private const string NETMANAGER_RECOVER_CODE_NULL = "密码找回代码不能为空";
        [MukioI18n.TranslateMsg]
        private const string NETMANAGER_USERNAME_NULL = "用户名不能为空";
        [MukioI18n.TranslateMsg]
        private const string NETMANAGER_EDIT_NICKNAME_SUCCESSFULLY = "修改昵称成功。";
        [MukioI18n.TranslateMsg]
        private const string NETMANAGER_EDIT_PASSWORD_SUCCESSFULLY = "修改密码成功。";

        /// <summary>
        /// Shown once after a failed auto login when Steam is available; see
        /// onAutoLoginFinishedCallback.
        /// </summary>
        [MukioI18n.TranslateMsg]
        private const string STEAMBINDING_DESC = "当前Steam账号并未与BelvoTro帐号绑定，使用Steam账号信息注册一个帐号吗？（您也可以在登录BelvoTro账号后在帐号编辑页面中绑定Steam帐号。）";
        [MukioI18n.TranslateMsg]
        private const string STEAMBINDING_CREATE_ACCOUNT = "创建账号";

        /// <summary>
        /// Used when a Steam login fails because the Steam id has no linked account, just before
        /// the Steam register panel is offered.
        /// </summary>
        [MukioI18n.TranslateMsg]
        private const string STEAMBINDING_NOT_REGISTERED = "当前Steam账号并未注册BelvoTro帐号，使用Steam账号信息注册一个帐号吗？\n";

        [MukioI18n.TranslateMsg]
        private const string STEAMBINDING_BOND = "已绑定";
        [MukioI18n.TranslateMsg]
        private const string STEAMBINDING_UNBOND = "未绑定";
        [MukioI18n.TranslateMsg]
        private const string STEAMBINDING_BOND_SUCCESSFULLY = "成功绑定Steam帐号。";
        [MukioI18n.TranslateMsg]
        private const string STEAMBINDING_UNBOND_SUCCESSFULLY = "成功解绑Steam帐号。";
        [MukioI18n.TranslateMsg]
        private const string STEAMBINDING_GETTING_STATE = "获取中...";

        [MukioI18n.TranslateMsg]
        private const string LOGIN_STATE_INVALID_TITLE = "登录状态失效";
        [MukioI18n.TranslateMsg]
        private const string LOGIN_STATE_INVALID_DESC = "登录状态失效，请重新进行登录";

        /// <summary>
        /// PlayerPrefs key that is set to 1 once the Steam registration prompt has been shown, so
        /// the prompt does not come back on later launches.
        /// </summary>
        private const string KEY_STEAM_ACCOUNT_NOTED = "SteamAccountNoted";

        /// <summary>
        /// Optional; OnEnable and OnDisable use null-conditional calls, so the menu works without
        /// it assigned.
        /// </summary>
        [SerializeField]
        private BelvoTro.Utilities.DebugLabelEntrance debugEntrance;

        /// <summary>
        /// View that raises every button event handled here and shows the panels, captchas and
        /// messages set from here.
        /// </summary>
        [SerializeField]
        private UI.MainMenu _ui;

        /// <summary>
        /// Refreshes the view each time the menu opens. New-marks appear on PVE and Build until
        /// their tutorials are closed, Steam buttons are enabled only when the Steam manager is
        /// valid, and the remembered-account flag and username are loaded back into the login
        /// panel.
        /// </summary>
        public void display()
        {
            gameObject.SetActive(true);
            _ui.pveButton.setNewMarkVisible(!game.tutorial.isTutorialClosed(Game.TutorialID.PVE));
            _ui.buildButton.setNewMarkVisible(!game.tutorial.isTutorialClosed(Game.TutorialID.Build));
            _ui.setLoginSteamButtonsValid(Game.SteamManager.isValid);
            _ui.setPlayerEditPanelSteamValid(Game.SteamManager.isValid);
            game.network.loadRememberAccount(out var remember, out var username);
            _ui.setLoginContent(remember, username);
        }

        public void hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Clears the network layer's user info first, so the refresh below shows the logged-out
        /// state.
        /// </summary>
        public void clearUserInfo()
        {
            game.network.clearUserInfo();
            updatePlayerInfo();
        }

        public void showUnauthorizedDialog()
        {
            string title = lang._(LOGIN_STATE_INVALID_TITLE);
            string desc = lang._(LOGIN_STATE_INVALID_DESC);
            game.ui.dialog.ShowConfirm(title, desc);
        }

        /// <summary>
        /// Runs once. It starts with every account panel hidden and an empty info strip, then
        /// subscribes each handler.
        /// </summary>
        protected void Awake()
        {
            hideAccountPanels();
            _ui.setPlayerInfo(null);
            _ui.onPVEButtonClick += onEntryPVEMode;
            _ui.onVsBotButtonClick += onClickVsBotButton;
            _ui.onBuildCardButtonClick += onBuildButtonClick;
            _ui.onEditorButtonClick += onEditorButtonClick;
            _ui.onReplayButtonClick += onReplayButtonClickedCallback;
            _ui.onLanButtonClick += onLanButtonClickedCallback;
            _ui.onServerButtonClick += onServerButtonClickedCallback;
            _ui.onWorkshopButtonClick += onWorkshopButtonClick;
            _ui.onQuitButtonClick += onQuitButtonClickedCallback;
            _ui.onAboutButtonClick += onAboutButtonClickedCallback;
            _ui.onSettingButtonClick += onSettingButtonClickedCallback;
            _ui.onNewsButtonClick += onNewsButtonClickedCallback;
            _ui.onRegisterCaptchaClick += onRegisterPanelCaptchaClickedCallback;
            _ui.onRegisterConfirmClick += onRegisterPanelConfirmClickedCallback;
            _ui.onRegisterEULAClick += onRegisterPanelEULAClickedCallback;
            _ui.onRegisterBackClick += onRegisterPanelBackClickedCallback;
            _ui.onRegisterViaSteamConfirmClick += onRegisterViaSteamPanelConfirmClickedCallback;
            _ui.onLoginRememberAccountValueChanged += onLoginPanelRememberAccountValueChangedCallback;
            _ui.onLoginRegisterClick += onLoginPanelRegisterClickedCallback;
            _ui.onLoginCaptchaClick += onLoginPanelCaptchaClickedCallback;
            _ui.onLoginClick += onLoginPanelLoginClickedCallback;
            _ui.onLoginGuestLoginClick += onLoginPanelGuestLoginClickedCallback;
            _ui.onLoginRecoverClick += onLoginPanelRecoverClickedCallback;
            _ui.onLoginSteamLoginClick += onLoginPanelSteamLoginClickedCallback;
            _ui.onPlayerInfoLoginClick += onPlayerInfoLoginClickedCallback;
            _ui.onPlayerInfoLogoutClick += onPlayerInfoLogoutClickedCallback;
            _ui.onPlayerInfoEditClick += onPlayerInfoEditClickedCallback;
            _ui.onRecoverCommitClick += onRecoverPanelCommitClickedCallback;
            _ui.onRecoverCloseClick += onRecoverPanelCloseClickedCallback;
            _ui.onRecoverBackClick += onRecoverPanelBackClickedCallback;
            _ui.onRecoverCaptchaClick += onRecoverPanelCaptchaClickedCallback;
            _ui.onPlayerInfoEditNicknameConfirmClick += onPlayerInfoEditNicknameConfirmClickedCallback;
            _ui.onPlayerInfoEditPasswordConfirmClick += onPlayerInfoEditPasswordConfirmClickedCallback;
            _ui.onPlayerInfoEditSteamBindClick += onPlayerInfoEditSteamBindClickedCallback;
            game.network.onAutoLogin += onAutoLoginCallback;
            game.network.onAutoLoginFinished += onAutoLoginFinishedCallback;
            // The handler is an async lambda with its own try/catch, because an exception escaping
            // it could not be caught by the code that raises the event. It sends the new language
            // to the server, reloads the user info and redraws the strip; any failure is only
            // logged as a warning.
            game.lang.OnLanguageChange += async () =>
            {
                try
                {
                    game.network.setLanguage(game.lang.getLanguage());
                    await game.network.updateUserInfo();
                    updatePlayerInfo();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogWarning($"切换服务器语言时出现错误：{e}");
                }
            };
        }

        private void OnEnable()
        {
            debugEntrance?.setEnabled(true);
        }

        private void OnDisable()
        {
            debugEntrance?.setEnabled(false);
        }

        /// <summary>
        /// Starts a local game against a bot. It creates a local room named with the translated
        /// local-player label, caps it at 2 players and attaches a default option object. Only
        /// after that does it hide the menu, open the room in Local mode and hide the chat.
        /// </summary>
        private async void onClickVsBotButton()
        {
            string roomName = game.lang._("本地玩家");
            await scene.game.network.createLocalRoom(roomName);
            TouhouCardEngine.RoomData room = scene.game.network.logic.CurrentRoom;
            room.maxPlayerCount = 2;
            HearthstoneOption option = new HearthstoneOption();
            Game.RoomDataPropName.setOption(room, option);
            hide();
            await scene.room.display(room, string.Empty, RoomMode.Local);
            await scene.chatCtrl.hide();
        }

        private void onBuildButtonClick()
        {
            hide();
            scene.build.display();
        }

        private async void onReplayButtonClickedCallback()
        {
            hide();
            await scene.replay.display();
        }

        /// <summary>
        /// The lan controller is opened with false here and with true from the server button; that
        /// flag is the only difference between the two entries.
        /// </summary>
        private void onLanButtonClickedCallback()
        {
            main.display(main.NetworkingPage);
            scene.lan.display(false);
        }

        /// <summary>
        /// The workshop needs a logged-in account; otherwise the login panel opens and the menu
        /// stays visible.
        /// </summary>
        private async void onWorkshopButtonClick()
        {
            if (game.network.logic.Logined)
            {
                hide();
                await scene.workshop.display();
            }
            else
            {
                await showAccountPanel(AccountPanel.Login);
            }
        }

        /// <summary>
        /// Same login gate as the workshop, but the networking page opens over the menu instead of
        /// hiding it.
        /// </summary>
        private async void onServerButtonClickedCallback()
        {
            if (game.network.logic.Logined)
            {
                main.display(main.NetworkingPage);
                scene.lan.display(true);
            }
            else
            {
                await showAccountPanel(AccountPanel.Login);
            }
        }

        private void onQuitButtonClickedCallback()
        {
            Application.Quit();
        }

        private void onAboutButtonClickedCallback()
        {
            main.display(main.AboutPage);
        }

        private void onSettingButtonClickedCallback()
        {
            main.display(main.SettingPage);
        }

        private void onNewsButtonClickedCallback()
        {
            _ui.setNewsVisible(true);
        }

        /// <summary>
        /// Unlike the other entries, the menu is hidden only after the PVE room has finished
        /// displaying.
        /// </summary>
        private async void onEntryPVEMode()
        {
            await scene.pveRoom.display();
            hide();
        }

        private void onEditorButtonClick()
        {
            hide();
            scene.editor.display(true);
        }

        /// <summary>
        /// Checks fields in order (email, nickname, password, repeat) and stops at the first
        /// problem. For example, an empty email with mismatched passwords reports only the email. A
        /// successful register switches to the login panel, which fetches a new login captcha, and
        /// does not log the user in.
        /// </summary>
        private async void onRegisterPanelConfirmClickedCallback(RegisterInfo info)
        {
            _ui.hideRegisterMessage();
            string password = info.password;
            string email = info.email;
            string repeatPassword = info.repeatPassword;
            string nickName = info.nickName;
            if (string.IsNullOrEmpty(email))
            {
                _ui.showRegisterMessage(lang._(NETMANAGER_EMAIL_NULL));
                return;
            }
            if (string.IsNullOrEmpty(nickName))
            {
                _ui.showRegisterMessage(lang._(NETMANAGER_NICKNAME_NULL));
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                _ui.showRegisterMessage(lang._("密码不能为空"));
                return;
            }
            if (password != repeatPassword)
            {
                _ui.showRegisterMessage(lang._(NETMANAGER_PASSWORD_ERROR));
                return;
            }
            // panel names the view that both the waiting state and any error message apply to.
            var panel = AccountPanel.Register;
            try
            {
                startWaiting(panel);
                Game.AccountInfo userInfo = new Game.AccountInfo(password, email, nickName, game.lang.getLanguage());
                await game.network.register(userInfo);
                await showAccountPanel(AccountPanel.Login);
            }
            catch (NitoriNetwork.Common.NetClientException e)
            {
                showErrorMessage(panel, e);
                _ui.setRegisterCaptcha(await game.network.getCaptchaImage());
            }
            finally
            {
                stopWaiting(panel);
            }
        }

        /// <summary>
        /// Nickname is checked before email here, the reverse of the plain register form. After a
        /// Steam auth ticket is fetched for the web API, the account is created and then a Steam
        /// login is tried. The panels close only if that login returns true.
        /// </summary>
        private async void onRegisterViaSteamPanelConfirmClickedCallback(RegisterViaSteamInfo info)
        {
            _ui.hideRegisterMessage();
            string nickName = info.nickName;
            string email = info.email;
            if (string.IsNullOrEmpty(nickName))
            {
                _ui.showRegisterViaSteamMessage(lang._(NETMANAGER_NICKNAME_NULL));
                return;
            }
            if (string.IsNullOrEmpty(email))
            {
                _ui.showRegisterViaSteamMessage(lang._(NETMANAGER_EMAIL_NULL));
                return;
            }
            var panel = AccountPanel.RegisterViaSteam;
            try
            {
                startWaiting(panel);
                await Game.SteamManager.getAuthTicketForWebApi();
                await game.network.steamRegister(email, nickName, game.lang.getLanguage());
                if (await game.network.steamLogin())
                {
                    updatePlayerInfo();
                    hideAccountPanels();
                }
            }
            catch (Exception e)
            {
                showErrorMessage(panel, e);
            }
            finally
            {
                stopWaiting(panel);
            }
        }

        private async void onRegisterPanelBackClickedCallback()
        {
            await showAccountPanel(AccountPanel.Login);
        }

        /// <summary>
        /// Loads the EULA and privacy text from the server on each click and shows it.
        /// </summary>
        private async void onRegisterPanelEULAClickedCallback()
        {
            string eula = await game.network.logic.GetEULAAndPrivacyPolicy();
            _ui.showEULA(eula);
        }

        private async void onRegisterPanelCaptchaClickedCallback()
        {
            _ui.setRegisterCaptcha(await game.network.getCaptchaImage());
        }

        /// <summary>
        /// Saves only the remember flag; the username is saved after a successful login.
        /// </summary>
        private void onLoginPanelRememberAccountValueChangedCallback(bool value)
        {
            game.network.saveRememberAccount(value);
        }

        private async void onLoginPanelRegisterClickedCallback()
        {
            await showAccountPanel(AccountPanel.Register);
        }

        private async void onLoginPanelCaptchaClickedCallback()
        {
            _ui.setLoginCaptcha(await game.network.getCaptchaImage());
        }

        /// <summary>
        /// A false result from login, with no exception, is treated as wrong credentials. Both that
        /// case and a network error show a message and fetch a new login captcha. On success the
        /// username is saved only when remember was checked; otherwise null is saved.
        /// </summary>
        private async void onLoginPanelLoginClickedCallback(LoginInfo info)
        {
            _ui.hideLoginMessage();
            string username = info.username;
            string password = info.password;
            bool rememberUsername = info.rememberUsername;
            if (string.IsNullOrEmpty(username))
            {
                _ui.showLoginMessage(lang._(NETMANAGER_USERNAME_NULL));
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                _ui.showLoginMessage(lang._("密码不能为空"));
                return;
            }
            var panel = AccountPanel.Login;
            try
            {
                startWaiting(panel);
                // The remembered account is written only after the server accepts the login, so a
                // failed attempt leaves the earlier remembered name unchanged.
                if (await game.network.login(username, password))
                {
                    game.network.saveRememberedAccount(rememberUsername ? username : null);
                    updatePlayerInfo();
                    hideAccountPanels();
                }
                else
                {
                    _ui.showLoginMessage(lang._("邮箱或密码错误"));
                    _ui.setLoginCaptcha(await game.network.getCaptchaImage());
                }
            }
            catch (NitoriNetwork.Common.NetClientException e)
            {
                showErrorMessage(panel, e, logError: true);
                _ui.setLoginCaptcha(await game.network.getCaptchaImage());
            }
            finally
            {
                stopWaiting(panel);
            }
        }

        /// <summary>
        /// A false result means the server turned the guest down and shows GUEST_LOGIN_FAILED.
        /// Unlike the password login, no new captcha is fetched.
        /// </summary>
        private async void onLoginPanelGuestLoginClickedCallback()
        {
            _ui.hideLoginMessage();
            var panel = AccountPanel.Login;
            try
            {
                startWaiting(panel);
                if (await game.network.guestLogin())
                {
                    updatePlayerInfo();
                    hideAccountPanels();
                }
                else
                {
                    _ui.showLoginMessage(lang._(GUEST_LOGIN_FAILED));
                }
            }
            catch (NitoriNetwork.Common.NetClientException e)
            {
                showErrorMessage(panel, e, logError: true);
            }
            finally
            {
                stopWaiting(panel);
            }
        }

        private async void onLoginPanelRecoverClickedCallback()
        {
            await showAccountPanel(AccountPanel.Recover);
        }

        /// <summary>
        /// Clears no earlier message, and a false result from steamLogin shows nothing. One case is
        /// handled on its own: a network error whose message is exactly "steamid is not
        /// associated". In that case the user is asked whether to open the Steam register panel
        /// instead of seeing an error.
        /// </summary>
        private async void onLoginPanelSteamLoginClickedCallback()
        {
            var panel = AccountPanel.Login;
            try
            {
                startWaiting(panel);
                if (await game.network.steamLogin())
                {
                    updatePlayerInfo();
                    hideAccountPanels();
                }
            }
            catch (Exception e)
            {
                // This compares the exact message text, so any change to the server wording sends
                // the case to the generic error path.
                if (e is NitoriNetwork.Common.NetClientException ex && ex.Message == "steamid is not associated")
                {
                    string title = game.lang._("提示");
                    string desc = game.lang._(STEAMBINDING_NOT_REGISTERED);
                    game.ui.dialog.ShowQuestion(title, desc, async () =>
                    {
                        await showAccountPanel(AccountPanel.RegisterViaSteam);
                    });
                }
                else
                {
                    showErrorMessage(panel, e, logError: true);
                }
            }
            finally
            {
                stopWaiting(panel);
            }
        }

        private async void onPlayerInfoLoginClickedCallback()
        {
            await showAccountPanel(AccountPanel.Login);
        }

        /// <summary>
        /// Uses the PlayerInfo panel, so only the info strip is locked while waiting. Any failure
        /// is logged. If it was an unauthorized reply the local user info is still cleared and the
        /// edit panel hidden, but no dialog is shown.
        /// </summary>
        private async void onPlayerInfoLogoutClickedCallback()
        {
            var panel = AccountPanel.PlayerInfo;
            try
            {
                startWaiting(panel);
                await game.network.logout();
                updatePlayerInfo();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError($"登出失败：{e}");
                if (game.network.checkExceptionUnauthorized(e))
                {
                    clearUserInfo();
                    _ui.setPlayerEditPanelVisible(false);
                }
            }
            finally
            {
                stopWaiting(panel);
            }
        }

        private async void onPlayerInfoEditClickedCallback()
        {
            await showAccountPanel(AccountPanel.PlayerInfoEdit);
        }

        /// <summary>
        /// A true result moves the recover panel to its next stage. Whether or not that happens,
        /// and even after an error, a new recover captcha is fetched once waiting has stopped.
        /// </summary>
        private async void onRecoverPanelCommitClickedCallback(RecoverInfo info)
        {
            _ui.hideRecoverMessage();
            string email = info.email;
            if (string.IsNullOrEmpty(email))
            {
                _ui.showRecoverMessage(lang._(NETMANAGER_EMAIL_NULL));
                return;
            }
            var panel = AccountPanel.Recover;
            try
            {
                startWaiting(panel);
                if (await game.network.recoverRequest(email))
                {
                    _ui.switchRecoverStage(true);
                }
            }
            catch (NitoriNetwork.Common.NetClientException e)
            {
                showErrorMessage(panel, e);
            }
            finally
            {
                stopWaiting(panel);
            }
            _ui.setRecoverCaptcha(await game.network.getCaptchaImage());
        }

        private void onRecoverPanelCloseClickedCallback()
        {
            hideAccountPanels();
        }

        private async void onRecoverPanelBackClickedCallback()
        {
            await showAccountPanel(AccountPanel.Login);
        }

        private async void onRecoverPanelCaptchaClickedCallback()
        {
            _ui.setRecoverCaptcha(await game.network.getCaptchaImage());
        }

        /// <summary>
        /// Edits the nickname. On a network error the translated message is shown first. If the
        /// error is unauthorized, the session is then also cleared, the expired-login dialog opens
        /// and the edit panel closes.
        /// </summary>
        private async void onPlayerInfoEditNicknameConfirmClickedCallback(string nickname)
        {
            _ui.hidePlayerEditMessage();
            if (string.IsNullOrEmpty(nickname))
            {
                _ui.showPlayerEditMessage(lang._(NETMANAGER_NICKNAME_NULL));
                return;
            }
            var panel = AccountPanel.PlayerInfoEdit;
            try
            {
                startWaiting(panel);
                await game.network.changeUserNickname(nickname);
                string msg = game.lang._(NETMANAGER_EDIT_NICKNAME_SUCCESSFULLY);
                _ui.showPlayerEditMessage(msg);
                updatePlayerInfo();
            }
            catch (NitoriNetwork.Common.NetClientException e)
            {
                showErrorMessage(panel, e);
                if (game.network.checkExceptionUnauthorized(e))
                {
                    clearUserInfo();
                    showUnauthorizedDialog();
                    _ui.setPlayerEditPanelVisible(false);
                }
            }
            finally
            {
                stopWaiting(panel);
            }
        }

        /// <summary>
        /// Edits the password. Unlike the nickname edit, an unauthorized error shows only the
        /// dialog and no panel message, while other errors show the panel message. The password is
        /// checked only locally for being non-empty and matching the repeat.
        /// </summary>
        private async void onPlayerInfoEditPasswordConfirmClickedCallback(string newPassword, string repeatPassword)
        {
            _ui.hidePlayerEditMessage();
            if (string.IsNullOrEmpty(newPassword))
            {
                _ui.showPlayerEditMessage(lang._("密码不能为空"));
                return;
            }

            if (newPassword != repeatPassword)
            {
                _ui.showPlayerEditMessage(lang._(NETMANAGER_PASSWORD_ERROR));
                return;
            }
            var panel = AccountPanel.PlayerInfoEdit;
            try
            {
                startWaiting(panel);
                await game.network.changeUserPassword(newPassword);
                string msg = game.lang._(NETMANAGER_EDIT_PASSWORD_SUCCESSFULLY);
                _ui.showPlayerEditMessage(msg);
                updatePlayerInfo();
            }
            catch (NitoriNetwork.Common.NetClientException e)
            {
                if (game.network.checkExceptionUnauthorized(e))
                {
                    clearUserInfo();
                    showUnauthorizedDialog();
                    _ui.setPlayerEditPanelVisible(false);
                }
                else
                {
                    showErrorMessage(panel, e);
                }
            }
            finally
            {
                stopWaiting(panel);
            }
        }

        /// <summary>
        /// unbind true removes the Steam link; false adds it, which first needs a fresh Steam auth
        /// ticket for the web API. A false result shows no message. Any exception, including Steam
        /// errors, goes through the unauthorized check before the generic message.
        /// </summary>
        private async void onPlayerInfoEditSteamBindClickedCallback(bool unbind)
        {
            var panel = AccountPanel.PlayerInfoEdit;
            try
            {
                startWaiting(panel);
                bool success;
                if (unbind)
                {
                    success = await game.network.unlinkSteam();
                }
                else
                {
                    await Game.SteamManager.getAuthTicketForWebApi();
                    success = await game.network.linkSteam();
                }
                if (success)
                {
                    string msg = game.lang._(unbind ? STEAMBINDING_UNBOND_SUCCESSFULLY : STEAMBINDING_BOND_SUCCESSFULLY);
                    _ui.showPlayerEditMessage(msg);
                    updatePlayerInfo();
                }
            }
            catch (Exception e)
            {
                if (game.network.checkExceptionUnauthorized(e))
                {
                    clearUserInfo();
                    showUnauthorizedDialog();
                    _ui.setPlayerEditPanelVisible(false);
                }
                else
                {
                    showErrorMessage(panel, e);
                }
            }
            finally
            {
                stopWaiting(panel);
            }
        }

        /// <summary>
        /// Raised by the network layer when it starts a stored-session login, so the view can show
        /// that state until the finished event arrives.
        /// </summary>
        private void onAutoLoginCallback()
        {
            _ui.enterAutoLoginState();
        }

        /// <summary>
        /// The info strip is refreshed whatever the outcome. After a failed auto login with Steam
        /// available, the Steam registration offer is shown at most once per stored preferences.
        /// </summary>
        private void onAutoLoginFinishedCallback(bool success)
        {
            updatePlayerInfo();
            if (!success)
            {
                if (Game.SteamManager.isValid && PlayerPrefs.GetInt(KEY_STEAM_ACCOUNT_NOTED, 0) <= 0)
                {
                    // The flag is written before the dialog opens, so closing the game without
                    // answering still counts as noted.
                    PlayerPrefs.SetInt(KEY_STEAM_ACCOUNT_NOTED, 1);
                    string title = game.lang._("提示");
                    string desc = game.lang._(STEAMBINDING_DESC);
                    string[] options = 
                    {
                        game.lang._(STEAMBINDING_CREATE_ACCOUNT),
                        game.lang._("稍后再说"),
                    };
                    game.ui.dialog.ShowOptions(title, desc, options, async index =>
                    {
                        // Index 0 is the create-account option in the options array above; any
                        // other choice just closes the dialog.
                        if (index == 0)
                        {
                            await showAccountPanel(AccountPanel.RegisterViaSteam);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Hides the five account panels but not the player info strip, which has no visibility
        /// setter here.
        /// </summary>
        private void hideAccountPanels()
        {
            _ui.setRegisterPanelVisible(false);
            _ui.setLoginPanelVisible(false);
            _ui.setRecoverPanelVisible(false);
            _ui.setRegisterViaSteamPanelVisible(false);
            _ui.setPlayerEditPanelVisible(false);
        }

        /// <summary>
        /// Shows the requested panel and hides the other four; PlayerInfo matches none of them, so
        /// passing it hides them all. Visibility is set before the captcha request, so the panel
        /// appears at once and its captcha fills in when the request completes. Only Login,
        /// Register and Recover fetch a captcha.
        /// </summary>
        private async Task showAccountPanel(AccountPanel panel)
        {
            _ui.setLoginPanelVisible(panel == AccountPanel.Login);
            _ui.setRegisterPanelVisible(panel == AccountPanel.Register);
            _ui.setRecoverPanelVisible(panel == AccountPanel.Recover);
            _ui.setPlayerEditPanelVisible(panel == AccountPanel.PlayerInfoEdit);
            _ui.setRegisterViaSteamPanelVisible(panel == AccountPanel.RegisterViaSteam);
            switch (panel)
            {
                case AccountPanel.Login:
                    _ui.setLoginCaptcha(await game.network.getCaptchaImage());
                    break;
                case AccountPanel.Register:
                    _ui.setRegisterCaptcha(await game.network.getCaptchaImage());
                    break;
                case AccountPanel.Recover:
                    _ui.setRecoverCaptcha(await game.network.getCaptchaImage());
                    break;
            }
        }

        /// <summary>
        /// Does nothing when logged out. Otherwise it shows a getting-state text, asks the server
        /// whether the account is linked to Steam, and then sets the bound or unbound text together
        /// with the linked flag.
        /// </summary>
        private async Task updatePlayerEditPanelSteamState()
        {
            if (!game.network.logic.Logined)
            {
                return;
            }
            string gettingState = game.lang._(STEAMBINDING_GETTING_STATE);
            _ui.setPlayerEditPanelSteamState(gettingState);

            bool linked = await game.network.isAccountSteamLinked();
            string desc = game.lang._(linked ? STEAMBINDING_BOND : STEAMBINDING_UNBOND);
            _ui.setPlayerEditPanelSteamState(desc, linked, true);
        }

        /// <summary>
        /// Pushes the current user info to the strip and starts the Steam link refresh without
        /// awaiting it, so this returns before the link state arrives. If reading the user info
        /// throws a network client error, the strip is shown empty.
        /// </summary>
        private void updatePlayerInfo()
        {
            try
            {
                _ui.setPlayerInfo(game.network.logic.UserInfo);
                updatePlayerEditPanelSteamState();
            }
            catch (NitoriNetwork.Common.NetClientException)
            {
                _ui.setPlayerInfo(null);
            }
        }

        /// <summary>
        /// Each call adds a UserAccount task to the waiting blocker and locks the panel. Handlers
        /// call it inside try and stopWaiting in finally, so the blocker task is removed and the
        /// panel unlocked even on failure.
        /// </summary>
        private void startWaiting(AccountPanel panel)
        {
            scene.waitingBlocker.addWaitingTask(WaitingTask.UserAccount);
            setPanelInteractable(panel, false);
        }

        private void stopWaiting(AccountPanel panel)
        {
            scene.waitingBlocker.removeWaitingTask(WaitingTask.UserAccount);
            setPanelInteractable(panel, true);
        }

        /// <summary>
        /// Maps each enum value to its view setter. Every member of AccountPanel has a case here.
        /// </summary>
        private void setPanelInteractable(AccountPanel panel, bool interactable)
        {
            switch (panel)
            {
                case AccountPanel.Login:
                    _ui.setLoginPanelInteractable(interactable);
                    break;
                case AccountPanel.Register:
                    _ui.setRegisterPanelInteractable(interactable);
                    break;
                case AccountPanel.Recover:
                    _ui.setRecoverPanelInteractable(interactable);
                    break;
                case AccountPanel.RegisterViaSteam:
                    _ui.setRegisterViaSteamPanelInteractable(interactable);
                    break;
                case AccountPanel.PlayerInfo:
                    _ui.setPlayerInfoInteractable(interactable);
                    break;
                case AccountPanel.PlayerInfoEdit:
                    _ui.setPlayerEditPanelInteractable(interactable);
                    break;
            }
        }

        /// <summary>
        /// logError picks between error-level and normal logging. The message comes from the
        /// network layer's translation of the exception. PlayerInfo has no message area, so for
        /// that panel the error is only logged.
        /// </summary>
        private void showErrorMessage(AccountPanel panel, Exception e, bool logError = false)
        {
            if (logError)
            {
                UnityEngine.Debug.LogError(e);
            }
            else
            {
                UnityEngine.Debug.Log(e);
            }
            string msg = game.network.translateNetErrorMessage(e);
            switch (panel)
            {
                case AccountPanel.Login:
                    _ui.showLoginMessage(msg);
                    break;
                case AccountPanel.Register:
                    _ui.showRegisterMessage(msg);
                    break;
                case AccountPanel.Recover:
                    _ui.showRecoverMessage(msg);
                    break;
                case AccountPanel.RegisterViaSteam:
                    _ui.showRegisterViaSteamMessage(msg);
                    break;
                case AccountPanel.PlayerInfoEdit:
                    _ui.showPlayerEditMessage(msg);
                    break;
            }
        }

        private Game.LangManager lang => game.lang;

        /// <summary>
        /// Looked up from the UI manager on every access, not cached.
        /// </summary>
        private UI.Main main => game.ui.getObject<UI.Main>();

        /// <summary>
        /// Names the view that a waiting state or error message belongs to. PlayerInfo is the
        /// logged-in info strip, not one of the panels that showAccountPanel switches between.
        /// </summary>
        private enum AccountPanel
        {
            Login,
            Register,
            Recover,
            PlayerInfo,
            PlayerInfoEdit,
            RegisterViaSteam,
        }
    }
}
