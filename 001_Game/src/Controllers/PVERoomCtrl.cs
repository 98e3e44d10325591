/*
 * Runs the single-player run screen. On display it loads the starting characters; if a save exists
 * under the fixed data name, it loads that save and the generated card pool and rebuilds the
 * current stage, then shows either character selection or the in-run panel. Starting a run writes
 * a new save and a random card pool, and fighting builds a local room against an AI using the
 * stage's seed and pools. The end-of-game result is stored when the game finishes and acted on
 * when the player returns. _saveData and _stageData are shared by most in-run methods, and
 * _stageData must be regenerated whenever _saveData's stage changes.
 */
using TouhouCardEngine;
using System;
using System.Threading.Tasks;
using TouhouHeartstone;
using UnityEngine;
using TouhouCardEngine.Interfaces;
using System.Collections.Generic;
using Game;
using System.Linq;
using Controllers;
using MukioI18n;
using UI;
using TouhouCardEngine.Shared;
using Game.PVE;
using NitoriNetwork.Common;

namespace Controllers {
    class PVERoomCtrl : GameObjectCtrl<MainSceneCtrl> {
        /// <summary>
        /// Cleared and refilled on every display; its order matches the items built by
        /// updatePlayerList, so select-panel indexes map straight onto it.
        /// </summary>
        private List<PVECharacter> _characterList = new List<PVECharacter>();
        [SerializeField]
        private PVERoomPanel _ui = default;
        [SerializeField]
        private PVECardEditorCtrl _cardEditor = default;
        /// <summary>
        /// Set when a character item is clicked and read by the player-info deck hover;
        /// createSaveFile sets it back to null once it has used it.
        /// </summary>
        private PVECharacter _selectedCharacter;
        private SaveData _saveData; // 当前游戏存档，null 表示还未开始游戏
        private StageData _stageData; // 当前关卡信息，准备开始游戏前生成
        [TranslateMsg]
        private const string TUTORIAL_QUESTION = "您要进行闯关模式的新手引导吗？";
        [TranslateMsg("PVE教程-步骤")]
        private const string TUTORIAL_STEP_SELECT_CHARACTER = "点击以选择人物";
        [TranslateMsg("PVE教程-步骤")]
        private const string TUTORIAL_STEP_START_GAME = "点击开始一局PVE游戏";
        [TranslateMsg("PVE教程-步骤")]
        private const string TUTORIAL_STEP_START_FIGHT = "点击开始战斗！";
        [TranslateMsg("PVE模式-放弃一局游戏的提示")]
        private const string PVE_CONFIRM_GIVE_UP = "确认要放弃本局游戏？";

        /// <summary>
        /// The finish and quit events subscribed in Awake come from this manager, so both callbacks
        /// first check isPVE and ignore other games.
        /// </summary>
        private GameManager gameManager {
            get {
                return game.game;
            }
        }

        /// <summary>
        /// Order matters: the character list must load before the pre-run panel reads it, and stage
        /// data is built only from a non-null save because generateStageData reads _saveData's
        /// stage and seed.
        /// </summary>
        public async Task display() {
            await loadCharacterList();
            var dataName = getPVEDataName();
            if (game.pve.hasData(dataName)) {
                // 检测并读取存档
                _saveData = await game.pve.loadData(dataName);
                // 检测并读取随机生成的卡池
                await game.pve.loadGeneratedCardPool(dataName);
                // 生成当前关卡数据
                if (_saveData != null)
                    await generateStageData();
            }

            // A missing save or a load that returned null both lead to character selection.
            if (_saveData == null) {
                await displayPreRunPanel();
            }
            else {
                // 读档
                await displayInRunPanel();
            }

            _ui.gameObject.SetActive(true);
            // Called on every display, so a tutorial already in progress shows its current step
            // again when the screen reopens.
            updateTutorialStep();
        }

        public void openGamePage() {
            _ui.openInRunGamePage();
        }

        #region 游戏开始前

        /// <summary>
        /// Handlers are attached once here rather than in display, so repeated display calls add no
        /// duplicate subscriptions.
        /// </summary>
        protected void Awake() {
            _ui.onQuitButtonClicked += onClickQuitButtonCallback;
            _ui.onPlayerSelectItemClicked += onPlayerItemSelectedCallback;
            _ui.onCancelSelectPlayer += onCancelSelectPlayerCallback;
            _ui.onGameStartClicked += onGameStartClickedCallback;
            _ui.onFightClicked += onFightClickedCallback;
            _ui.onGiveUpClicked += onGiveUpClickedCallback;
            _ui.onInRunQuitButtonClicked += onInRunQuitClickedCallback;
            _ui.onInventoryButtonClicked += onInventoryClickedCallback;
            _ui.onSelectCardChoiceClicked += onSelectCardChoiceClickedCallback;
            _ui.onConfirmSelectCardClicked += onConfirmSelectCardClickedCallback;
            _ui.onSkipSelectCardClicked += onSkipSelectCardClickedCallback;
            _ui.onDeckItemPointerEnter += onDeckItemPointerEnterCallback;
            _ui.onDeckItemPointerExit += onDeckItemPointerExitCallback;
            gameManager.onGameFinished += onGameFinishedCallback;
            gameManager.onGameQuit += onGameQuitCallback;
        }

        private void onClickQuitButtonCallback() {
            quit();
        }

        /// <summary>
        /// The index comes from the select panel and indexes _characterList directly; the tutorial
        /// advances only if it is at the step this click is expected to complete.
        /// </summary>
        private async void onPlayerItemSelectedCallback(int index) {
            _selectedCharacter = _characterList[index];
            await displayPlayerInfoPanel(_selectedCharacter);
            nextTutorialStep(1);
        }

        private void onCancelSelectPlayerCallback() {
            _ui.setPlayerInfoPanelVisible(false);
        }

        /// <summary>
        /// createSaveFile must finish first because generateStageData reads the new _saveData, and
        /// displayInRunPanel then reads _stageData for the enemy.
        /// </summary>
        private async void onGameStartClickedCallback() {
            await createSaveFile();
            await generateStageData();
            await displayInRunPanel();
            nextTutorialStep(2);
        }

        private async void onFightClickedCallback() {
            // Finishing the tutorial hides the guide before the room UI is switched off for the
            // fight.
            finishTutorial(3);
            await startFight();
        }

        private void onGiveUpClickedCallback() {
            showGiveUpDialog();
        }

        #endregion

        #region 游戏中

        private void onInRunQuitClickedCallback() {
            quit();
        }

        private async void onInventoryClickedCallback() {
            await _cardEditor.display(getPVEDataName(), _saveData);
            _ui.openCardEditorPage();
        }

        /// <summary>
        /// The index points into the first reward set of the current stage. The card is added to
        /// the in-memory deck, and nextStage then saves it together with the advanced stage.
        /// </summary>
        private async void onSelectCardChoiceClickedCallback(int index) {
            var card = getNextSelectingCards()[index];
            _saveData.deck.addCard(card);
            await nextStage();
        }

        private void onConfirmSelectCardClickedCallback() {

        }

        /// <summary>
        /// Skipping advances the stage without adding any card to the deck.
        /// </summary>
        private async void onSkipSelectCardClickedCallback() {
            await nextStage();
        }

        /// <summary>
        /// The hovered list decides the source deck: the selected character, the current stage's
        /// boss, or the run's deck. The hovered index and the deck are handed to the shared UI
        /// helper along with the local card pools.
        /// </summary>
        private async void onDeckItemPointerEnterCallback(int index, PVERoomPanel.DeckList deckType) {
            Deck deck = null;
            switch (deckType) {
                case PVERoomPanel.DeckList.PlayerInfoPanel:
                    deck = _selectedCharacter.deck;
                    break;
                case PVERoomPanel.DeckList.EnemyInfoPanel:
                    deck = getNextEnemyCharacter().deck;
                    break;
                case PVERoomPanel.DeckList.YourDeck:
                    deck = _saveData.deck;
                    break;
            }
            var list = _ui.getDeckCardList(deckType);
            var localCardPools = game.card.getLocalCardPoolReferences();
            await game.ui.enterDeckListItem(list, deck, index, localCardPools);
        }

        private void onDeckItemPointerExitCallback(int index, PVERoomPanel.DeckList deck) {
            var list = _ui.getDeckCardList(deck);
            game.ui.exitDeckListItem(list);
        }

        #endregion

        #region 游戏结束后

        private PVEGameResult gameResult;
        /// <summary>
        /// The outcome is only recorded here and acted on in onGameQuitCallback. A win switches the
        /// save to card selection, converts the stage's plugin rewards into save plugins and saves,
        /// so the choice survives a reload. An empty winners array is a draw and leaves the save
        /// untouched. For example, winners = [AI player] is a defeat, which clears the save in
        /// memory and deletes it on disk.
        /// </summary>
        private async void onGameFinishedCallback(Player[] winners) {
            if (!gameManager.isPVE)
                return;
            var localPlayer = gameManager.localPlayer;
            var pve = game.pve;
            // 保存结果
            if (winners.Contains(localPlayer)) {
                // 胜利，由玩家选择胜利奖励，显示选卡页面
                gameResult = PVEGameResult.Win;
                _saveData.stageState = PVEStageState.SelectCard;
                _saveData.plugins.AddRange(
                    _stageData.pluginRewards
                    .Select(p => pve.createGemByDefineReference(_saveData, p))
                );
                var dataName = getPVEDataName();
                await pve.saveData(dataName, _saveData);
            }
            else if (winners.Length == 0) {
                // 平局
                gameResult = PVEGameResult.Draw;
            }
            else {
                // 败北，删除存档
                _saveData = null;
                var dataName = getPVEDataName();
                pve.deleteData(dataName);
                gameResult = PVEGameResult.Defeat;
            }
        }

        /// <summary>
        /// 从游戏界面退回此界面
        /// </summary>
        private async void onGameQuitCallback() {
            if (!gameManager.isPVE)
                return;
            // Win and draw reload the screen from the stored save, which shows card selection
            // after a win or the same stage after a draw; defeat only clears the in-memory state.
            // Any other value does nothing.
            switch (gameResult) {
                case PVEGameResult.Win:
                case PVEGameResult.Draw:
                    scene.menu.hide();
                    await display();
                    break;
                case PVEGameResult.Defeat:
                    reset();
                    break;
            }
            // Cleared so that a later quit is not handled with a stale result.
            gameResult = PVEGameResult.None;
        }
        #endregion

        #region 流程逻辑
        private async Task loadCharacterList() {
            // Clearing first keeps repeated displays from duplicating characters.
            _characterList.Clear();
            _characterList.AddRange(await game.pve.getStartingCharacterList());
        }

        /// <summary>
        /// The new save is written first, then a random card pool is generated and saved under the
        /// same name; display loads that pool again when resuming, and startFight reads it for each
        /// battle.
        /// </summary>
        private async Task createSaveFile() {
            _saveData = await game.pve.generateNewSaveData(_selectedCharacter);
            _selectedCharacter = null;
            var dataName = getPVEDataName();
            await game.pve.saveData(dataName, _saveData);
            game.pve.createGeneratedCardPool(dataName, out CardPoolInfo info, out CardPool cardPool); // 生成当前随机卡池
            await game.pve.saveGeneratedCardPool(dataName, info, cardPool);
        }

        private void showGiveUpDialog() {
            string title = game.lang._("提示");
            string content = game.lang._(PVE_CONFIRM_GIVE_UP);
            // Confirming calls giveUp, which deletes the save and leaves the screen.
            game.ui.dialog.ShowQuestion(title, content,
                () => {
                    giveUp();
                }, null);
        }

        /// <summary>
        /// Builds a local room with the local player plus one AI and caps it at two players. The
        /// local player gets the run's deck and every other player gets the current boss's deck.
        /// The battle uses three card pools: two local pools looked up by fixed ids and the run's
        /// generated pool, in that order. The random seed comes from the stage data, and the player
        /// order follows the room's player list.
        /// </summary>
        private async Task startFight() {
            // 创建本地房间
            var localPlayerName = game.lang._("本地玩家");
            await scene.game.network.logic.CreateLocalRoom(localPlayerName);
            await scene.game.network.logic.AddAIPlayer();
            var roomData = scene.game.network.logic.CurrentRoom;
            roomData.maxPlayerCount = 2;
            // 设置选手卡组
            var localPlayer = scene.game.network.logic.localPlayer;
            foreach (var player in roomData.playerDataList) {
                Deck deck;
                if (player == localPlayer)
                    deck = _saveData.deck;
                else
                    deck = getNextEnemyCharacter().deck;
                player.setDeck(deck);
            }
            // 获取此次战斗的卡池
            var dataName = getPVEDataName();
            var standardPoolInfo = game.card.getLocalCardPoolInfo(1);
            var pvePoolInfo = game.card.getLocalCardPoolInfo(2);
            var tempPool = await game.pve.getGeneratedCardPool(dataName);
            var cardPoolInfoPacks = new[] { standardPoolInfo.ToCardPoolInfoPack(), pvePoolInfo.ToCardPoolInfoPack(), tempPool.Item1.ToCardPoolInfoPack() };
            // 设置战斗配置
            var seed = _stageData.fightSeed;
            var option = new HearthstoneOption() { randomSeed = seed };
            option.sortedPlayers = roomData.playerDataList.Select(p => p.id).ToArray();
            option.cardPools = cardPoolInfoPacks;
            RoomDataPropName.setOption(roomData, option);
            // 开始游戏
            _ui.gameObject.SetActive(false);

            await gameManager.startPVEGame(roomData);
        }

        /// <summary>
        /// The save is deleted on disk first; quit then clears the in-memory save and the result.
        /// </summary>
        private void giveUp() {
            var dataName = getPVEDataName();
            game.pve.deleteData(dataName);
            quit();
        }

        /// <summary>
        /// The stage is advanced and set back to Main, then saved before new stage data is
        /// generated, so a reload resumes at the new stage.
        /// </summary>
        private async Task nextStage() {
            _saveData.advanceStage();
            _saveData.stageState = PVEStageState.Main;
            var dataName = getPVEDataName();
            await game.pve.saveData(dataName, _saveData);
            await generateStageData();
            await displayInRunPanel();
        }

        /// <summary>
        /// Reads the boss from the current stage data, so _stageData must already be generated.
        /// </summary>
        private PVECharacter getNextEnemyCharacter() {
            return _stageData.boss;
        }

        /// <summary>
        /// Only the first reward set of the stage is offered.
        /// </summary>
        private DefineReference[] getNextSelectingCards() {
            return _stageData.cardRewards[0];
        }

        /// <summary>
        /// Derived only from the save's current stage and stage seed. It is called after loading a
        /// save, after creating one and after each advance.
        /// </summary>
        private async Task generateStageData() {
            _stageData = await game.pve.generateStageData(_saveData.currentStage, _saveData.stageSeed);
        }

        #endregion

        /// <summary>
        /// Clears the save reference and the result only; the save file is left untouched.
        /// </summary>
        private void reset() {
            _saveData = null;
            gameResult = PVEGameResult.None;
        }

        /// <summary>
        /// Every save, load, delete and card-pool call in this class uses this one name.
        /// </summary>
        private string getPVEDataName() {
            // 目前只有一个默认存档
            return "default";
        }

        #region 显式

        private async Task displayPreRunPanel() {
            _ui.setPreStartPanelVisible(true);
            _ui.setInRunPanelVisible(false);
            _ui.setPlayerInfoPanelVisible(false);
            await updatePlayerList();
            // The question is asked only when the PVE tutorial is neither closed nor running. Yes
            // starts it at step 0, and No skips it.
            if (!game.tutorial.isTutorialClosed(TutorialID.PVE)
            && !game.tutorial.isTutorialRunning(TutorialID.PVE)) {
                // 询问是否进行新手引导
                var title = game.lang._("提示");
                var content = game.lang._(TUTORIAL_QUESTION);
                game.ui.dialog.ShowQuestion(title, content, () => { nextTutorialStep(0); }, () => { game.tutorial.skipTutorial(TutorialID.PVE); });
            }
        }

        /// <summary>
        /// The name and image come from the character's master card, and the description is passed
        /// through translation.
        /// </summary>
        private async Task displayPlayerInfoPanel(PVECharacter character) {
            var (name, image) = await getCharacterViewData(character);
            var desc = game.lang._(character.description);
            var deckViewData = await getCharacterDeckCardViewData(character);
            _ui.updatePlayerInfoPanel(name, image, desc);
            _ui.updatePlayerInfoPanelDeck(deckViewData);
            _ui.setPlayerInfoPanelVisible(true);
        }

        /// <summary>
        /// The run's deck is always refreshed. In the SelectCard state the reward references are
        /// resolved to local card defines for the choice panel; otherwise the next boss is shown.
        /// </summary>
        private async Task displayInRunPanel() {
            _ui.setPreStartPanelVisible(false);
            _ui.setInRunPanelVisible(true);
            _ui.openInRunGamePage();
            // 更新玩家卡组视图
            var playerDeckViewData = await DeckCardViewData.fromDeck(_saveData.deck, game);
            _ui.updateYourDeck(playerDeckViewData);
            if (_saveData.stageState == PVEStageState.SelectCard) {
                // 读取下一关卡可选卡
                var refs = getNextSelectingCards();
                var cardManager = game.card;
                var defines = refs.Select(d => cardManager.getLocalCardDefine(d)).ToArray();

                _ui.updateSelectCardPanel(defines, cardManager);
                _ui.switchToSelectCardPanel();
            }
            else {
                // 下一关卡敌人信息
                var character = getNextEnemyCharacter();
                var (name, image) = await getCharacterViewData(character);
                var desc = game.lang._(character.description);
                var deckViewData = await getCharacterDeckCardViewData(character);
                _ui.updateEnemyInfoPanel(name, image, desc);
                _ui.updateEnemyInfoPanelDeck(deckViewData);
                _ui.switchToEnemyInfoPanel();
            }
        }

        /// <summary>
        /// Characters are resolved one after another, and each result is written into the array
        /// slot at its list index.
        /// </summary>
        private async Task updatePlayerList() {
            var viewData = new CharacterViewData[_characterList.Count];
            for (int i = 0; i < viewData.Length; i++) {
                var character = _characterList[i];
                var (name, image) = await getCharacterViewData(character);
                viewData[i].name = name;
                viewData[i].image = image;
            }
            _ui.updatePlayerSelectPanel(viewData);
        }

        private Task<DeckCardViewData[]> getCharacterDeckCardViewData(PVECharacter character) {
            // A null character gives a null deck, which is passed on as it is.
            var deck = character?.deck;
            return getDeckCardViewData(deck);
        }

        private Task<DeckCardViewData[]> getDeckCardViewData(Deck deck) {
            return DeckCardViewData.fromDeck(deck, game);
        }

        /// <summary>
        /// Looks up the pool named by the master card's reference and makes sure it is loaded
        /// before reading the card's name and image. Without a master card it returns an empty name
        /// and a null image.
        /// </summary>
        private async Task<(string name, Sprite image)> getCharacterViewData(PVECharacter character) {
            var charRef = character.getCharacter();
            if (charRef != null) {
                var poolRef = game.card.getLocalCardPoolReference(charRef.cardPoolId);
                await game.card.getOrLoadCardPool(poolRef);
                var name = game.card.getCardName(poolRef, charRef.defineId);
                var image = await game.card.loadCardImage(poolRef, charRef.defineId);
                return (name, image);
            }
            else {
                return (string.Empty, null);
            }
        }

        #endregion

        #region 退出
        /// <summary>
        /// Hides this screen, shows the menu and clears the in-memory run state.
        /// </summary>
        private void quit() {
            _ui.gameObject.SetActive(false);
            scene.menu.display();
            reset();
        }
        #endregion

        #region 引导
        void nextTutorialStep(int expectedStep) {
            // The guide is refreshed only when the tutorial call reports success for the expected
            // step.
            if (game.tutorial.nextTutorialStep(TutorialID.PVE, expectedStep))
                updateTutorialStep();
        }
        void finishTutorial(int expectedStep) {
            if (game.tutorial.finishTutorial(TutorialID.PVE, expectedStep))
                scene.guide.hide();
        }
        /// <summary>
        /// Builds a guide tip parented to this object for steps 1 to 3: the first character item,
        /// the player-info confirm button and the enemy-info confirm button. For any other step the
        /// tip is shown with only its parent set.
        /// </summary>
        void updateTutorialStep() {
            if (!game.tutorial.isTutorialActive(TutorialID.PVE))
                return;
            var step = game.tutorial.getTutorialStep(TutorialID.PVE);
            var data = new GuideTipViewData { parent = transform };
            switch (step) {
                case 1:
                    //"点击以选择人物"
                    data.targetTransform = _ui.playerSelectPanel.getCharacterItem(0).getButtonTransform();
                    data.text = game.lang._(TUTORIAL_STEP_SELECT_CHARACTER);
                    break;
                case 2:
                    //"点击开始一局PVE游戏"
                    data.targetTransform = _ui.playerInfoPanel.confirmButton.transform as RectTransform;
                    data.text = game.lang._(TUTORIAL_STEP_START_GAME);
                    break;
                case 3:
                    //"点击开始战斗！"
                    data.targetTransform = _ui.enemyInfoPanel.confirmButton.transform as RectTransform;
                    data.text = game.lang._(TUTORIAL_STEP_START_FIGHT);
                    break;
            }
            scene.guide.show(data);
        }
        #endregion
    }

    /// <summary>
    /// Pairs a deck with a description that is passed through translation. getCharacter reads the
    /// deck's master card reference, so deck must not be null.
    /// </summary>
    public class PVECharacter {
        public Deck deck;
        public string description;

        public DefineReference getCharacter() {
            return deck.masterCardRef;
        }
    }
}
