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
            // what the scene holds that the code doesn't tell: item views of lists, items of
            // arrays, components sharing an object, the one node graph of each editor
            scene.item<UI.CardListPanel>("_cardListLayoutGroup", typeof(UI.EditorCardListItem));
            scene.item<UI.CardEditorPanel>("_sounds", typeof(UI.LabeledSoundItem));
            scene.item<UI.MultiInputDropdown>("_dropdown", typeof(UI.MultiDropdownList));
            scene.item<UI.PVECardEditor>("_gemInventoryElementList", typeof(UI.CardGem));
            // the create-room menu's rules: standard and homebrew
            scene.items<UI.LANPanel>("_createRoomDropdownListItems", 2, "_createRoomDropdownListObj");
            scene.items<UI.WorkshopPanel>("_hotWorkshopCardPoolItems", 6, "_hotCardPoolsPage");
            scene.place<EditorCtrl>("_ui", ".");
            scene.place<UI.ChatRoom>("_chatInputFieldSubmit", "_chatInputField");
            // the PVE room's panels are the objects it shows and hides
            scene.place<UI.PVERoomPanel>("_playerInfoPanel", "_playerInfoPanelObj");
            scene.place<UI.PVERoomPanel>("_enemyInfoPanel", "_enemyInfoPanelObj");
            scene.place<UI.PVERoomPanel>("_cardSelectPanel", "_selectCardPanelObj");
            scene.oneUnder<ActionNodeGraphCtrl, UI.CardPoolEditor>();
            var main = scene.root<MainManager>();
            foreach (var type in managers)
                scene.root(type);
            var ui = scene.root<Game.UIManager>();
            var pages = scene.child<UI.Main>(ui, "Main");
            scene.shareFields(pages);
            // views their controllers show and hide by themselves: in the UI, hidden until shown
            var pveRoom = scene.child<UI.PVERoomPanel>(pages);
            pveRoom.gameObject.SetActive(false);
            scene.child<UI.ReplaySelectPanel>(pages).gameObject.SetActive(false);
            scene.child<UI.UIDialog>(ui, "UIDialog");
            var sceneCtrl = scene.root<MainSceneCtrl>("MainScene");
            scene.shareFields(sceneCtrl);
            // the PVE card editor, shown by the PVE room over its own hidden page
            scene.child<PVECardEditorCtrl>(sceneCtrl, "pveCardEditor").gameObject.SetActive(false);
            // the battle table, shown while a game runs
            var table = TableScene.build(new GameObject("BattleTable"));
            table.gameObject.SetActive(false);
            scene.share(table);
            scene.fill();
            // the PVE room's pages: the enemy and card choice panels in the game page, it and the
            // card editor page in the in-run panel
            foreach (var (page, under) in new[] { ("_enemyInfoPanelObj", "_gamePageObj"), ("_selectCardPanelObj", "_gamePageObj"), ("_gamePageObj", "_inRunPanelObj"), ("_cardEditorPageObj", "_inRunPanelObj") })
                SceneBuilder.get<GameObject>(pveRoom, page).transform.SetParent(SceneBuilder.get<GameObject>(pveRoom, under).transform, false);
            // the mixer asset the scene refers to (a blank one)
            SceneBuilder.set(main.config, "mixer", new AudioMixer());
            // the main menu's debug label shows the debug page
            var debugLabel = SceneBuilder.get<BelvoTro.Utilities.DebugLabelEntrance>(SceneBuilder.get<MainMenuCtrl>(sceneCtrl, "_menu"), "debugEntrance");
            SceneBuilder.get<UnityEngine.Events.UnityEvent>(debugLabel, "onEnter").AddListener(() => pages.display(pages.DebugPage));
            // the main menu's EULA panel, shown when asked for
            SceneBuilder.get<UI.EULAPanel>(pages.MainMenu, "_eulaPanel").gameObject.SetActive(false);
            if (serverBaseUri != null)
                SceneBuilder.set(main.network, "_accountServerBaseUri", serverBaseUri);
            scene.activate();
            return main;
        }
    }
}
