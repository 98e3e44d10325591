using System.Linq;
using Game;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The settings page, from the main menu's setting button: a volume and the language changed
    /// on the page, applied at once and saved by its back button.
    /// </summary>
    [Collection("Start")]
    public class SettingsTests
    {
        readonly StartScene s;

        public SettingsTests(StartScene scene)
        {
            s = scene;
            s.begin();
        }

        [Fact]
        public void VolumeAndLanguageChangedOnTheSettingPageApplyAtOnceAndAreSaved()
        {
            var page = s.ui.SettingPage;
            var bgm = StartScene.get<GameOptionItemSlider>(page, "_BGMGameOptionItemSlider");
            var language = StartScene.get<GameOptionItemDropdown>(page, "_LanguageGameOptionItemDropdown").DropdownLight.asDropdown;
            string[] tabs() => StartScene.get<ElementList>(page, "_pageTabs").getElements<SettingPageTab>().Select(t => StartScene.get<Text>(t, "_text").text).ToArray();
            var cultures = s.main.lang.Cultures.Select(c => c.Name).ToList();
            // the scene starts in English, the stand-in's system language
            Assert.Equal(LangManager.EN, s.main.lang.getLanguage());
            float volume = s.main.config.Config.BGM;
            // no one logged in, so that the login panel shows the menu's messages
            var info = StartScene.get<PlayerInfoPanel>(s.ui.MainMenu, "_playerInfoPanel");
            var login = StartScene.get<LoginPanel>(s.ui.MainMenu, "_loginPanel");
            s.logOut();

            // the page's tabs switch language at once, and so do the menu's messages
            StartScene.click(s.ui.MainMenu, "_settingButton");
            Assert.True(page.isDisplaying);
            Assert.Equal(new[] { "System", "Audio", "Editor" }, tabs());
            bgm.Slider.value = 0.25f;
            Assert.Equal("25%", bgm.DescText.text);
            language.value = cultures.IndexOf(LangManager.CN);
            Assert.Equal(new[] { "系统", "音频", "编辑器" }, tabs());
            StartScene.click(StartScene.get<ButtonBlack>(page, "_BackButtonBlack").asButton);
            Assert.True(s.ui.MainMenu.isDisplaying);
            Assert.False(page.isDisplaying);
            // saved: what the config reads back at the next start
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("BGM"));
            Assert.Equal(LangManager.CN, PlayerPrefs.GetString("Language"));
            StartScene.click(info.loginButton);
            StartScene.type(login, "_usernameInputField", "");
            StartScene.click(login, "_loginButton");
            Assert.Equal("用户名不能为空", StartScene.get<Text>(login, "_hintText").text);
            StartScene.click(login, "_closeButton");

            // put back as it was
            StartScene.click(s.ui.MainMenu, "_settingButton");
            bgm.Slider.value = volume;
            language.value = cultures.IndexOf(LangManager.EN);
            StartScene.click(StartScene.get<ButtonBlack>(page, "_BackButtonBlack").asButton);
            Assert.Equal(LangManager.EN, PlayerPrefs.GetString("Language"));
            s.noErrors();
        }
    }
}
