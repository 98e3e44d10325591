using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controllers;
using Game;
using TMPro;
using UI;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The replay list from the main menu's Replay button when a file of the replay folder is no replay.
    /// </summary>
    [Collection("Start")]
    public class ReplayTests
    {
        readonly StartScene s;

        public ReplayTests(StartScene scene)
        {
            s = scene;
            s.begin();
        }

        [Fact]
        public void DamagedReplayIsListedRefusedWhenPlayedAndDeleted()
        {
            string file = Path.Combine(ReplayManager.getReplayFolder(), "damaged.ddrep");
            Directory.CreateDirectory(ReplayManager.getReplayFolder());
            File.WriteAllText(file, "not a replay");
            StartScene.click(s.ui.MainMenu, "_replayButton");
            var panel = Object.FindObjectOfType<ReplaySelectPanel>(true);
            StartScene.waitUntil(() => panel.isActiveAndEnabled);

            // listed by its file name, described as damaged
            var items = StartScene.get<List<RectTransform>>(panel, "_replayList");
            var item = items.Select(i => i.GetComponent<ReplayItem>()).Single(i => StartScene.get<TextMeshProUGUI>(i, "_nameText").text == "damaged.ddrep");
            StartScene.click(item, "_itemButton");
            StartScene.waitUntil(() => StartScene.get<TextMeshProUGUI>(panel, "_descText").text == s.main.lang._(ReplaySelectPanelCtrl.REPLAY_DESC_REPLAY_CORRUPTED));

            // refused when played
            StartScene.click(panel, "_playButton");
            Assert.Equal(s.main.lang._(ReplaySelectPanelCtrl.REPLAY_CANNOT_PLAY_REPLAY_CORRUPTED), s.answer("_confirmButton"));
            Assert.True(panel.isActiveAndEnabled);

            // deleted
            StartScene.click(item, "_deleteButton");
            s.answer("_yesButton");
            StartScene.waitUntil(() => !File.Exists(file));
            Assert.DoesNotContain(items, i => i.gameObject.activeSelf && StartScene.get<TextMeshProUGUI>(i.GetComponent<ReplayItem>(), "_nameText").text == "damaged.ddrep");
            StartScene.click(panel, "_backButton");
            Assert.True(s.ui.MainMenu.isDisplaying);
            s.noErrors();
        }
    }
}
