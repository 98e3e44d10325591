using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The main menu's debug label leads to the debug page.
    /// </summary>
    [Collection("Start")]
    public class DebugPageTests
    {
        readonly StartScene s;

        public DebugPageTests(StartScene scene)
        {
            s = scene;
            s.begin();
        }

        [Fact]
        public void DebugLabelOfTheMenuShowsTheDebugPage()
        {
            var label = StartScene.get<BelvoTro.Utilities.DebugLabelEntrance>(UnityEngine.Object.FindObjectOfType<Controllers.MainSceneCtrl>().menu, "debugEntrance");
            StartScene.click(label);
            Assert.True(s.ui.DebugPage.isDisplaying);
            Assert.False(s.ui.MainMenu.isDisplaying);
            // the debug page has no way back: the next test's begin shows the menu again
            s.noErrors();
        }
    }
}
