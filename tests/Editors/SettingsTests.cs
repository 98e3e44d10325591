using System.Globalization;
using Game;
using UI;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Tests.Editors
{
    /// <summary>
    /// The settings page: a volume and the language changed on the page, saved by its back button,
    /// and read back by the config of a new start.
    /// </summary>
    public class SettingsTests
    {
        readonly Xunit.Abstractions.ITestOutputHelper _out;
        public SettingsTests(Xunit.Abstractions.ITestOutputHelper output)
        {
            _out = output;
        }

        static ConfigManager startConfig(EditorScene s)
        {
            var config = s.root.GetComponent<ConfigManager>();
            Views.set(config, "mixer", new AudioMixer());
            config.loadConfig();
            return config;
        }

        [Fact]
        public void SettingChangedOnThePageIsReadBackAfterReload()
        {
            PlayerPrefs.DeleteAll();
            try
            {
                changeAndReload();
            }
            finally
            {
                // the prefs are the process's own, as Unity's are the machine's
                PlayerPrefs.DeleteAll();
            }
        }

        void changeAndReload()
        {
            string other;
            using (var s = new EditorScene(_out))
            {
                s.activate();
                var config = startConfig(s);
                // the language the page switches to: the one of the two that is not on now
                other = s.main.lang.getLanguage() == "en-US" ? "zh-Hans" : "en-US";
                var page = s.mainUI.SettingPage;
                s.mainUI.display(page);
                Views.get<GameOptionItemSlider>(page, "_BGMGameOptionItemSlider").Slider.value = 0.25f;
                Views.get<GameOptionItemDropdown>(page, "_LanguageGameOptionItemDropdown").DropdownLight.asDropdown.value = other == "en-US" ? 1 : 0;
                // the language applies at once
                Assert.Equal(other, s.main.lang.getLanguage());
                Views.get<ButtonBlack>(page, "_BackButtonBlack").asButton.onClick.Invoke();
                Assert.True(s.mainUI.MainMenu.isDisplaying);
                Assert.False(page.isDisplaying);
            }
            using (var s = new EditorScene(_out))
            {
                s.activate();
                var config = startConfig(s);
                Assert.Equal(0.25f, config.Config.BGM);
                Assert.Equal(other, config.Config.Language);
                Assert.Equal(new CultureInfo(other), s.main.lang.CurrentCulture);
            }
        }
    }
}
