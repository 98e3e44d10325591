/*
 * Runs the replay selection panel. It loads replay metadata from the replay manager into _metas
 * and turns each entry into list view data with both heroes' sprites. It keeps the UI's highlight,
 * Play button and description text matched to _selectIndex. UI events wired in Awake lead to
 * playing one replay, deleting one replay or clearing all of them; deletions wait for a confirm
 * dialog and then rebuild the view. Playing requires a meta that is not an InvalidReplayMeta and
 * whose required card pools all pass isCardPoolInfoLoaded; the full replay data is then loaded and
 * handed to the game manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BJSYGameCore;
using MukioI18n;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using UnityEngine;
using UnityEngine.UI;
using UI;
using Game;
using Game.Replays;

namespace Controllers
{
    class ReplaySelectPanelCtrl : GameObjectCtrl<MainSceneCtrl>
    {
        /// <summary>
        /// Each of these constants is passed to game.lang._ as the message text; those with {0},
        /// {1} and {2} get their arguments filled in by that same call.
        /// </summary>
        [TranslateMsg("删除单个回放时的警告")]
        public const string REPLAY_CONFIRM_DELETE_REPLAY = "确认要删除这条回放？";

        [TranslateMsg("删除所有回放时的警告")]
        public const string REPLAY_CONFIRM_CLEAR_REPLAY = "确认要清除所有回放？";

        [TranslateMsg("无法播放回放时的错误，0为缺失的卡池")]
        public const string REPLAY_CANNOT_PLAY_REPLAY_MISSING_CARDPOOL = "无法播放该回放，以下卡池缺失：\n{0}";

        [TranslateMsg("无法播放回放时的回放描述")]
        public const string REPLAY_CANNOT_PLAY_REPLAY_CORRUPTED = "无法播放该回放，该回放已损坏。";

        [TranslateMsg("无法播放回放时的回放描述")]
        public const string REPLAY_CANNOT_PLAY_REPLAY_LOAD_FAILED = "无法播放该回放，该回放的内容加载失败。";

        [TranslateMsg("无法播放回放时的回放描述")]
        public const string REPLAY_DESC_REPLAY_CORRUPTED = "回放已损坏";

        [TranslateMsg("回放描述模板，0为己方英雄的卡牌名，1为对方英雄的卡牌名，2为所需的卡池列表")]
        public const string REPLAY_DESC_TEMPLATE = "己方英雄：{0}\n对方英雄：{1}\n所需卡池：\n{2}";

        [SerializeField] UI.ReplaySelectPanel _ui;

        /// <summary>
        /// One entry per replay path. List order matches the view data passed to _ui.updateView, so
        /// the indices the UI reports in click events index straight into this list.
        /// </summary>
        List<ReplayMeta> _metas = new List<ReplayMeta>();

        /// <summary>
        /// -1 means nothing is selected. updateSelected, getDescText and onPlayButtonClick treat
        /// any value outside 0.._metas.Count-1 the same way.
        /// </summary>
        int _selectIndex = -1;

        /// <summary>
        /// Metas are loaded before the view is built from them. The selection is reset only after
        /// updateView, whose own updateSelected call still sees the previous index. The final
        /// updateSelected then clears the highlight, disables Play and empties the description.
        /// </summary>
        public async Task display()
        {
            await loadMetas();
            await updateView();
            _ui.gameObject.SetActive(true);
            _selectIndex = -1;
            await updateSelected();
        }

        public void hide()
        {
            _ui.gameObject.SetActive(false);
        }

        void Awake()
        {
            // The list and delete events pass the clicked item's index, which the handlers use
            // directly against _metas.
            _ui.onPlayButtonClick += onPlayButtonClick;
            _ui.onReplayListClick += onReplayListClick;
            _ui.onDeleteItemClick += onDeleteItemClick;
            _ui.onClearReplayClick += onClearReplayClick;
            _ui.onBackButtonClick += onReturnButtonClick;
        }

        void onReturnButtonClick()
        {
            hide();
            mainUI.display(mainUI.MainMenu);
        }

        /// <summary>
        /// A failed playability check or a null ReplayData result shows an error dialog and keeps
        /// the panel open. Only a successful load hides the panel and starts the replay game.
        /// </summary>
        async void onPlayButtonClick()
        {
            if (_selectIndex < 0 || _selectIndex >= _metas.Count) return;
            ReplayMeta meta = _metas[_selectIndex];
            string errorMsg;
            if (!isReplayCanPlay(meta, out errorMsg))
            {
                string title = game.lang._("错误");
                game.ui.dialog.ShowConfirm(title, errorMsg, null);
                return;
            }
            string path = meta.path;
            ReplayData data = await replayManager.loadReplay(path);
            if (data == null)
            {
                string title = game.lang._("错误");
                string msg = game.lang._(REPLAY_CANNOT_PLAY_REPLAY_LOAD_FAILED);
                game.ui.dialog.ShowConfirm(title, msg, null);
                return;
            }
            hide();
            gameManager.startReplayGame(data);
        }

        private async void onReplayListClick(int index)
        {
            _selectIndex = index;
            await updateSelected();
        }

        private void onDeleteItemClick(int index)
        {
            string title = game.lang._("警告");
            string msg = game.lang._(REPLAY_CONFIRM_DELETE_REPLAY);
            // The deletion is inside the dialog callback, so nothing is removed until the user
            // confirms.
            game.ui.dialog.ShowQuestion(title, msg, async () =>
            {
                await deleteReplayItem(index);
            }, null);
        }

        private void onClearReplayClick()
        {
            string title = game.lang._("警告");
            string msg = game.lang._(REPLAY_CONFIRM_CLEAR_REPLAY);
            game.ui.dialog.ShowQuestion(title, msg, async () =>
            {
                await deleteReplays();
            }, null);
        }

        async Task loadMetas()
        {
            // The paths are fetched first and the list is cleared just before it is refilled with
            // whatever loadMetas returns for those paths.
            string[] paths = replayManager.getPaths();
            _metas.Clear();
            _metas.AddRange(await replayManager.loadMetas(paths));
        }

        async Task updateView()
        {
            // Sprites are awaited one entry at a time, so both hero sprites of entry i load before
            // entry i+1 starts. The Clear button is enabled only while at least one meta exists.
            ReplayItemViewData[] viewDatas = new ReplayItemViewData[_metas.Count];
            for (int i = 0; i < viewDatas.Length; i++)
            {
                var meta = _metas[i];
                viewDatas[i] = await getMetaViewData(meta);
            }

            _ui.updateView(viewDatas);
            _ui.setClearButtonInteractable(_metas.Count > 0);
            await updateSelected();
        }

        async Task<ReplayItemViewData> getMetaViewData(ReplayMeta meta)
        {
            // Both heroes are looked up in the same required-pool list from the meta.
            var mainA = meta.playerAMasterDefRef;
            var pools = meta.requiredCardPools;
            var spriteA = await getMasterRefSprite(mainA, pools);
            var mainB = meta.playerBMasterDefRef;
            var spriteB = await getMasterRefSprite(mainB, pools);
            return new ReplayItemViewData
            {
                name = meta.name,
                playerAMasterSprite = spriteA,
                playerBMasterSprite = spriteB
            };
        }

        /// <summary>
        /// Falls back to the default sprite when the hero's pool is not among the required pools
        /// (none for a damaged replay) or its card is not found in that pool.
        /// </summary>
        async Task<Sprite> getMasterRefSprite(DefineReference defRef, ICardPoolReference[] pools)
        {
            CardManager cardManager = game.card;
            ICardPoolReference poolRef = pools?.FirstOrDefault(p => p.CardPoolID == defRef.cardPoolId);
            if (poolRef == null) return cardManager.getDefaultSprite();
            // The pool is awaited to load before getCardDefine is called, so the define lookup
            // runs against a loaded pool.
            await cardManager.getOrLoadCardPool(poolRef, true);
            CardDefine define = game.card.getCardDefine(poolRef, defRef.defineId);
            if (define == null) return cardManager.getDefaultSprite();
            return await main.card.loadCardImage(define, true);
        }

        async Task<string> getMasterRefName(DefineReference defRef, ICardPoolReference[] pools)
        {
            CardManager cardManager = game.card;
            // This is called only from getDescText, after InvalidReplayMeta entries have already
            // returned early. A hero whose pool is not listed gets the localized unknown-card
            // text; otherwise the pool is loaded before its card name is read.
            ICardPoolReference poolRef = pools.FirstOrDefault(p => p.CardPoolID == defRef.cardPoolId);
            if (poolRef != null)
            {
                await cardManager.getOrLoadCardPool(poolRef, true);
                return main.card.getCardName(poolRef, defRef.defineId);
            }
            return game.lang._("未知卡牌");
        }

        async Task deleteReplayItem(int index)
        {
            // Clearing the selection first updates the UI while the item is still in _metas.
            if (index == _selectIndex)
            {
                _selectIndex = -1;
                await updateSelected();
            }
            // The path is read while index still points at the entry, and the replay is deleted
            // before the list entry is removed.
            string path = _metas[index].path;
            game.replays.deleteReplay(path);
            // Removing from the list shifts later indices down by one, so a selection above the
            // deleted item is shifted down with it; only a selection equal to the deleted
            // index is cleared.
            _metas.RemoveAt(index);
            // Example: with _selectIndex 4, deleting index 1 makes it 3, so the same replay stays
            // selected; deleting index 6 leaves it at 4.
            if (index < _selectIndex)
                _selectIndex--;
            await updateView();
        }

        async Task deleteReplays()
        {
            // Every replay is deleted first. updateView then runs on an empty list, which
            // updateSelected already treats as no selection, and only then is the index reset.
            foreach (var meta in _metas)
            {
                game.replays.deleteReplay(meta.path);
            }
            _metas.Clear();
            await updateView();
            _selectIndex = -1;
            await updateSelected();
        }

        async Task updateSelected()
        {
            _ui.setSelectedItem(_selectIndex);
            // Play is enabled under the same in-range test that getDescText uses to decide between
            // real text and an empty string.
            _ui.setPlayButtonInteractable(_selectIndex >= 0 && _selectIndex < _metas.Count);
            _ui.setDescText(await getDescText(_selectIndex));
        }

        async Task<string> getDescText(int index)
        {
            if (index < 0 || index >= _metas.Count) return string.Empty;
            var meta = _metas[index];
            // A corrupted entry gets the short corrupted text without any card pool being loaded.
            if (meta is InvalidReplayMeta)
            {
                return game.lang._(REPLAY_DESC_REPLAY_CORRUPTED);
            }
            var pools = meta.requiredCardPools;
            CardManager cardManager = game.card;
            string selfMaster = await getMasterRefName(meta.playerAMasterDefRef, pools);
            string oppMaster = await getMasterRefName(meta.playerBMasterDefRef, pools);
            // Each required pool becomes one line with its name and version. The lines are joined
            // with newlines and fill slot {2} of the template.
            var poolStrs = pools.Select(p => game.lang._("·{0}（版本{1}）", game.card.getCardPoolName(p), p.version));
            string poolString = string.Join("\n",poolStrs);
            return game.lang._(REPLAY_DESC_TEMPLATE, selfMaster, oppMaster, poolString);
        }

        bool isReplayCanPlay(ReplayMeta meta, out string msg)
        {
            if (meta is InvalidReplayMeta)
            {
                msg = game.lang._(REPLAY_CANNOT_PLAY_REPLAY_CORRUPTED);
                return false;
            }
            var cardManager = game.card;
            var cardPools = meta.requiredCardPools;
            // The loop stops at the first pool that fails isCardPoolInfoLoaded(pool, true). The
            // list of missing pools is then built separately by getMissingPoolString.
            foreach (var pool in cardPools)
            {
                if (!cardManager.isCardPoolInfoLoaded(pool, true)) 
                {
                    msg = getMissingPoolString(meta);
                    return false;
                }
            }
            msg = null;
            return true;
        }

        private string getMissingPoolString(ReplayMeta meta)
        {
            var cardPools = meta.requiredCardPools;
            var cardManager = game.card;
            // Up to five pools that fail isCardPoolInfoLoaded(p, false) are listed, joined with
            // commas. The ellipsis is added when the meta requires more than five pools in total;
            // for example, 8 required pools yield at most five names followed by "...".
            var poolStrs = cardPools.Where(p => !cardManager.isCardPoolInfoLoaded(p, false))
                .Take(5).Select(p => game.lang._("{0}（版本{1}）", game.card.getCardPoolName(p), p.version));
            string poolStrsJoin = string.Join(",", poolStrs);
            if(cardPools.Length > 5)
            {
                poolStrsJoin = game.lang._("{0}...", poolStrsJoin);
            }
            return game.lang._(REPLAY_CANNOT_PLAY_REPLAY_MISSING_CARDPOOL,poolStrsJoin);
        }

        /// <summary>
        /// These shortcuts are evaluated on every access. main is looked up through InstanceFinder
        /// each time, and replayManager goes through main.
        /// </summary>
        ReplayManager replayManager => main.replays;

        GameManager gameManager => game.game;

        FileManager fileManager => game.fileManager;

        UI.Main mainUI => game.ui.getObject<UI.Main>();

        MainManager main => InstanceFinder.findInstance<MainManager>(this);
    }
}
