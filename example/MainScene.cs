using System;
using BJSYGameCore;
using Controllers;
using Game;
using Game.PVE;
using UnityEngine;
using UnityEngine.Audio;

namespace Example
{
    /// <summary>
    /// The main scene as Unity loads it: an object per manager MainManager reads, the UI (UIManager
    /// with UI.Main and its pages, UI.UIDialog), the main scene controller with its controllers,
    /// each with the children its Awake, Start and autoBind find, and the battle table.
    /// </summary>
    public static class MainScene
    {
        static readonly Type[] managers =
        {
            typeof(NetworkingManager), typeof(GameManager), typeof(EventManager), typeof(SEManager),
            typeof(ConfigManager), typeof(ReplayManager), typeof(TutorialManager), typeof(SteamManager), typeof(LangManager),
            typeof(CardManager), typeof(DatabaseManager), typeof(DeckManager), typeof(BGMManager), typeof(CacheManager),
            typeof(AnimationManager), typeof(PVEManager), typeof(EditorManager), typeof(THHResourceManager)
        };

        /// <summary>
        /// Builds the scene and activates it (Awake runs; Start in the next frame). serverBaseUri,
        /// when given, is the account server address the scene's NetworkingManager holds.
        /// </summary>
        public static MainManager build(string serverBaseUri = null)
        {
            var scene = new SceneBuilder();
            var main = scene.root<MainManager>();
            foreach (var type in managers)
                scene.root(type);
            var ui = scene.root<Game.UIManager>();
            var pages = scene.child<UI.Main>(ui, "Main");
            scene.shareFields(pages);
            // views their controllers show and hide by themselves: in the UI, hidden until shown
            scene.child<UI.PVERoomPanel>(pages).gameObject.SetActive(false);
            scene.child<UI.ReplaySelectPanel>(pages).gameObject.SetActive(false);
            scene.child<UI.UIDialog>(ui, "UIDialog");
            scene.shareFields(scene.root<MainSceneCtrl>("MainScene"));
            // the battle table, shown while a game runs
            var table = TableScene.build(new GameObject("BattleTable"));
            table.gameObject.SetActive(false);
            scene.share(table);
            scene.fill();
            // the mixer asset the scene refers to (a blank one)
            SceneBuilder.set(main.config, "mixer", new AudioMixer());
            if (serverBaseUri != null)
                SceneBuilder.set(main.network, "_accountServerBaseUri", serverBaseUri);
            scene.activate();
            return main;
        }
    }
}
