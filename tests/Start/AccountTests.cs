/*
 * Drives the start scene's account UI through the shared StartScene fixture, clicking buttons and
 * typing into fields found by their private field names. After each server round trip the tests
 * wait on a visible change. The first test takes one freshly generated email through registration,
 * login, nickname and password edits, a login with the new password, the recover request and a
 * guest login. The second test checks a refused login. Both tests end by asserting that the scene
 * logged no errors.
 */
using System;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The account, from the main menu's player info and login panels: a new account registered
    /// (captcha, EULA), logged in, its nickname and password edited, logged out and in again with
    /// the new password; the recover panel; a guest login.
    /// </summary>
    [Collection("Start")]
    public class AccountTests
    {
        readonly StartScene s;

        public AccountTests(StartScene scene)
        {
            // Every test in the Start collection shares one scene, and begin returns it to the
            // menu before each test runs.
            s = scene;
            s.begin();
        }

        [Fact]
        public void AccountRegisteredLoggedInEditedAndLoggedOutFromTheMenu()
        {
            var menu = s.ui.MainMenu;
            var info = StartScene.get<PlayerInfoPanel>(menu, "_playerInfoPanel");
            var login = StartScene.get<LoginPanel>(menu, "_loginPanel");
            var register = StartScene.get<RegisterPanel>(menu, "_registerPanel");
            // A new GUID makes the email unique on each run, so registration does not collide with
            // an earlier account.
            string email = "account-" + Guid.NewGuid().ToString("N") + "@example.com";
            // Starts logged out, whatever state the previous test left behind.
            s.logOut();

            // the login panel opens with its captcha; its register button opens the register
            // panel with its own, and the EULA from the server
            var captchas = new[] { StartScene.get<Button>(login, "_captchaButton").image, StartScene.get<Image>(register, "_captchaImage"), StartScene.get<Image>(menu, "_recoverCaptchaImage") };
            // Snapshots the current sprites so that a newly loaded captcha can be detected as a
            // sprite change, without knowing the image itself.
            var shown = Array.ConvertAll(captchas, c => c.sprite);
            StartScene.click(info.loginButton);
            StartScene.waitUntil(() => captchas[0].sprite != shown[0]);
            StartScene.click(login, "_registerButton");
            StartScene.waitUntil(() => captchas[1].sprite != shown[1]);
            // The register panel replaces the login panel instead of opening over it.
            Assert.False(login.gameObject.activeSelf);
            StartScene.click(register, "_eulaButton");
            var eula = StartScene.get<EULAPanel>(menu, "_eulaPanel");
            StartScene.waitUntil(() => eula.gameObject.activeSelf);
            // Matches a substring across every TMP text under the panel, so the text component
            // holding it does not matter.
            Assert.Contains(eula.GetComponentsInChildren<TextMeshProUGUI>(), t => t.text.Contains("licence agreement"));
            StartScene.click(eula, "_closeButton");

            // registered: back at the login panel, which logs in with the new account
            StartScene.type(register, "_emailInputField", email);
            StartScene.type(register, "_nickNameInputField", "Alice");
            StartScene.type(register, "_passwordInputField", "password1");
            StartScene.type(register, "_repeatPasswordInputField", "password1");
            StartScene.click(register, "_registerButton");
            // A successful registration returns to the login panel without logging in, so the test
            // logs in explicitly below.
            StartScene.waitUntil(() => login.gameObject.activeSelf && !register.gameObject.activeSelf);
            StartScene.type(login, "_usernameInputField", email);
            StartScene.type(login, "_passwordInputField", "password1");
            StartScene.click(login, "_loginButton");
            // The nickname text becomes active only once a login has succeeded.
            StartScene.waitUntil(() => info.nickNameText.isActiveAndEnabled);
            Assert.Equal("Alice", info.nickNameText.text);
            Assert.False(login.gameObject.activeSelf);

            // the profile: a new nickname and a new password
            StartScene.click(info, "_editBtn");
            var edit = StartScene.get<GameObject>(menu, "_playerEditPanelObj");
            Assert.True(edit.activeSelf);
            var hint = StartScene.get<Text>(menu, "_playerEditHintText");
            StartScene.type(menu, "_playerEditNicknameInputField", "Bob");
            StartScene.click(menu, "_playerEditNicknameConfirmButton");
            StartScene.waitUntil(() => info.nickNameText.text == "Bob");
            // Compares against the translated string, so the check holds in any UI language.
            Assert.Equal(s.main.lang._("修改昵称成功。"), hint.text);
            StartScene.type(menu, "_playerEditPasswordInputField", "password2");
            StartScene.type(menu, "_playerEditRepeatPasswordInputField", "password2");
            StartScene.click(menu, "_playerEditPasswordConfirmButton");
            // A password change shows nothing else, so the hint text is the only sign the server
            // accepted it.
            StartScene.waitUntil(() => hint.text == s.main.lang._("修改密码成功。"));
            StartScene.click(menu, "_playerEditCloseButton");
            Assert.False(edit.activeSelf);

            // logged out, then in again with the new password
            StartScene.click(info.logoutButton);
            StartScene.waitUntil(() => info.loginButton.gameObject.activeSelf);
            StartScene.click(info.loginButton);
            StartScene.type(login, "_usernameInputField", email);
            // Logging in with password2 shows that the password change was stored.
            StartScene.type(login, "_passwordInputField", "password2");
            StartScene.click(login, "_loginButton");
            StartScene.waitUntil(() => info.nickNameText.isActiveAndEnabled);
            Assert.Equal("Bob", info.nickNameText.text);
            StartScene.click(info.logoutButton);
            StartScene.waitUntil(() => info.loginButton.gameObject.activeSelf);

            // the recover panel sends its request and shows the mail sent
            StartScene.click(info.loginButton);
            StartScene.click(login, "_recoverButton");
            // The recover panel loads its own captcha, the third entry in captchas.
            StartScene.waitUntil(() => captchas[2].sprite != shown[2]);
            StartScene.type(menu, "_recoverEmailInputField", email);
            StartScene.click(menu, "_recoverCommitButton");
            // The second stage appears only after the server has answered the recover request.
            StartScene.waitUntil(() => StartScene.get<GameObject>(menu, "_recoverSecondStageObj").activeSelf);
            StartScene.click(menu, "_recoverBackButton");
            Assert.True(login.gameObject.activeSelf);

            // a guest: its name, no edit button
            StartScene.click(login, "_guestLoginBtn");
            StartScene.waitUntil(() => info.nickNameText.isActiveAndEnabled);
            Assert.StartsWith("Guest", info.nickNameText.text);
            // A guest account gets a name starting with Guest and has its edit button hidden.
            Assert.False(StartScene.get<Button>(info, "_editBtn").gameObject.activeSelf);
            StartScene.click(info.logoutButton);
            StartScene.waitUntil(() => info.loginButton.gameObject.activeSelf);
            s.noErrors();
        }

        [Fact]
        public void LoginRefusedShowsWhyAndANewCaptcha()
        {
            var menu = s.ui.MainMenu;
            var info = StartScene.get<PlayerInfoPanel>(menu, "_playerInfoPanel");
            var login = StartScene.get<LoginPanel>(menu, "_loginPanel");
            s.logOut();
            var captcha = StartScene.get<Button>(login, "_captchaButton").image;
            var shown = captcha.sprite;
            StartScene.click(info.loginButton);
            StartScene.waitUntil(() => captcha.sprite != shown);
            // Re-reads the sprite after the panel's first captcha has loaded, so that only the
            // refresh following the refusal ends the next wait.
            shown = captcha.sprite;
            StartScene.type(login, "_usernameInputField", "nobody@example.com");
            StartScene.type(login, "_passwordInputField", "password1");
            StartScene.click(login, "_loginButton");
            // A refused login loads a new captcha, which is the sign that the reply has been
            // handled.
            StartScene.waitUntil(() => captcha.sprite != shown);
            Assert.True(StartScene.get<GameObject>(login, "_hintObj").activeSelf);
            Assert.Equal(s.main.lang._("邮箱或密码错误"), StartScene.get<Text>(login, "_hintText").text);
            Assert.True(info.loginButton.gameObject.activeSelf);
            StartScene.click(login, "_closeButton");
            Assert.False(login.gameObject.activeSelf);
            // the game logs the refused login as an error (showErrorMessage's logError); the
            // menu's start clears it
            s.begin();
            s.noErrors();
        }
    }
}
