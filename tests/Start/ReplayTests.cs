/*
 * Writes two plain-text files into the replay folder and opens the replay list from the main menu.
 * One is checked as listed by file name, described with the corrupted-replay text and refused by a
 * dialog when played. Both are then deleted through their rows' delete buttons and a yes answer,
 * and the test ends back at the menu with no error logged.
 */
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
            string other = Path.Combine(ReplayManager.getReplayFolder(), "damaged2.ddrep");
            // WriteAllText does not make missing folders, so the replay folder is made first; an
            // existing one is left as it is.
            Directory.CreateDirectory(ReplayManager.getReplayFolder());
            File.WriteAllText(file, "not a replay");
            File.WriteAllText(other, "not a replay");
            StartScene.click(s.ui.MainMenu, "_replayButton");
            var panel = Object.FindObjectOfType<ReplaySelectPanel>(true);
            StartScene.waitUntil(() => panel.isActiveAndEnabled);

            // listed by its file name, described as damaged
            var items = StartScene.get<List<RectTransform>>(panel, "_replayList");
            // Finds the one shown row with that name; hidden rows are skipped, and Single fails
            // when none or two match.
            ReplayItem row(string name) => items.Where(i => i.gameObject.activeSelf).Select(i => i.GetComponent<ReplayItem>()).Single(i => StartScene.get<TextMeshProUGUI>(i, "_nameText").text == name);
            var item = row("damaged.ddrep");
            StartScene.click(item, "_itemButton");
            StartScene.waitUntil(() => StartScene.get<TextMeshProUGUI>(panel, "_descText").text == s.main.lang._(ReplaySelectPanelCtrl.REPLAY_DESC_REPLAY_CORRUPTED));

            // refused when played
            StartScene.click(panel, "_playButton");
            // answer waits for the dialog, returns its text and clicks confirm; the panel must
            // stay open afterwards.
            Assert.Equal(s.main.lang._(ReplaySelectPanelCtrl.REPLAY_CANNOT_PLAY_REPLAY_CORRUPTED), s.answer("_confirmButton"));
            Assert.True(panel.isActiveAndEnabled);

            // deleted; a row selected below a deleted one stays selected
            var names = items.Where(i => i.gameObject.activeSelf).Select(i => StartScene.get<TextMeshProUGUI>(i.GetComponent<ReplayItem>(), "_nameText").text).ToList();
            // The list's order is read, not assumed, so that the selected file is always the one
            // after the deleted one.
            var (above, below) = names.IndexOf("damaged.ddrep") < names.IndexOf("damaged2.ddrep") ? (file, other) : (other, file);
            StartScene.click(row(Path.GetFileName(below)), "_itemButton");
            StartScene.click(row(Path.GetFileName(above)), "_deleteButton");
            s.answer("_yesButton");
            // The file's disappearance marks the deletion as done before the selection frame is
            // checked.
            StartScene.waitUntil(() => !File.Exists(above));
            Assert.True(StartScene.get<GameObject>(row(Path.GetFileName(below)), "_selectedFrameObj").activeSelf);
            StartScene.click(row(Path.GetFileName(below)), "_deleteButton");
            s.answer("_yesButton");
            StartScene.waitUntil(() => !File.Exists(below));
            Assert.DoesNotContain(items, i => i.gameObject.activeSelf && StartScene.get<TextMeshProUGUI>(i.GetComponent<ReplayItem>(), "_nameText").text == "damaged.ddrep");
            StartScene.click(panel, "_backButton");
            Assert.True(s.ui.MainMenu.isDisplaying);
            s.noErrors();
        }
    }
}
