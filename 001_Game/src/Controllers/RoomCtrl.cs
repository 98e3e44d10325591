/*
 * Runs the room lobby: it shows the room panel, edits room options, manages which card pools the
 * room shares, and handles deck choice, ready state and game start. display() resets per-room
 * state and creates the RoomCardPoolManager once. UI handlers wired in Awake change
 * _currentRoomData locally and send the change through setNotifyRoomProp. Network callbacks come
 * back in through updateRoomData and CheckCardPoolsUpdate. Every pool change follows the same
 * steps: GetConflictCardPools, then ShowRoomConflictDialogsAsync, then CheckRoomPoolsValidation,
 * then Add/RemoveCardPools, then ApplyCardPools, whose dirty flag makes Update redraw the pool
 * panels. Almost every change ends with updatePlayerReadyStates, which recomputes the start, ready
 * and cancel buttons.
 */
using System;
using UnityEngine;
using System.Linq;
using BJSYGameCore.UI;
using System.Threading.Tasks;
using TouhouHeartstone;
using MukioI18n;
using TouhouCardEngine;
using System.Security.Cryptography;
using Game;
using System.Collections.Generic;
using UI;
using NitoriNetwork.Common;
using TouhouCardEngine.Shared;
using UnityEngine.UI;

namespace Controllers
{
    /// <summary>
    /// Implements IUICtrl through display, hide and getCurrentDisplayInfo. Most private methods
    /// read _currentRoomData without a null check, so they assume a room is being displayed.
    /// </summary>
    class RoomCtrl : GameObjectCtrl<MainSceneCtrl>, IUICtrl
    {
        /// <summary>
        /// Serialized default only; display() overwrites it from the room mode. When true, deck
        /// validation uses the offline rule, CanUploadCardPools skips image checks and
        /// CheckCardPoolsUpdate does nothing.
        /// </summary>
        [SerializeField]
        private bool _isLocalGame = true;

        /// <summary>
        /// Kept so getCurrentDisplayInfo can return it and so onClickQuitButton can tell whether
        /// the room was in Server mode.
        /// </summary>
        private DisplayInfo _displayInfo;

        /// <summary>
        /// Deck-select panel data, built once and reused by displaySelectDeckPanel until
        /// onClickStartButton or quitRoomLogic clears it.
        /// </summary>
        private DeckListItemViewData[] _deckViewDataCache;

        /// <summary>
        /// If this is left unset in the inspector, Awake finds it among the children before wiring
        /// the events.
        /// </summary>
        [SerializeField]
        private RoomPanel _ui;

        /// <summary>
        /// Set by display and updateRoomData and nulled by quitRoomLogic. It is the local copy that
        /// setNotifyRoomProp writes to before it sends to the server.
        /// </summary>
        [SerializeField]
        private RoomData _currentRoomData;

        /// <summary>
        /// The player whose deck the selection panel will set: the local player from the
        /// select-deck button, or a list row's id from the set-deck button, which
        /// updatePlayerListUI offers only on AI rows.
        /// </summary>
        [SerializeField]
        private int _selectDeckPlayerId;

        /// <summary>
        /// Deck shown in the deck viewer; the hover handlers pass it to enterDeckListItem, and
        /// closing the viewer clears it.
        /// </summary>
        private Deck _viewingDeck;

        /// <summary>
        /// 卡池管理器
        /// </summary>
        private RoomCardPoolManager cardPoolManager;

        /// <summary>
        /// 预览中的房间卡池
        /// </summary>
        private CardPoolInfoPack[] _viewingCardPools;

        /// <summary>
        /// 编辑中的房间卡池
        /// </summary>
        private CardPoolInfoPack[] _editingCardPools;

        /// <summary>
        /// Checked state of the edit panel, created lazily by AddSelectedEditingCardPools. On
        /// confirm it is compared with the room's pools to work out what to add and remove, and
        /// lookups rely on CardPoolInfoPack equality.
        /// </summary>
        private HashSet<CardPoolInfoPack> _selectedEditCardPools;

        /// <summary>
        /// Stops onClickStartButton from running twice; display() resets it for each room.
        /// </summary>
        private bool _gameStarted;

        /// <summary>
        /// Set by ApplyCardPools and by incoming pool changes, and read by Update, so any number of
        /// changes within one frame cause a single panel refresh.
        /// </summary>
        private bool _cardPoolPanelDirty;

        /// <summary>
        /// The constants below are format texts for game.lang._. Their {n} placeholders must match
        /// the arguments at each call; for example, openEditCardPoolsPanel passes the pool name and
        /// then the version here.
        /// </summary>
        [TranslateMsg("房间显示-卡池显示界面-名称版本模板（{0}为卡池名称，{1}为版本号）")]
        const string ROOM_CARD_POOL_VERSION_TEMPLATE = "{0}({1})";

        [TranslateMsg("“选择套牌”按钮文字")]
        const string ROOM_SELECT_YOUR_DECK = "选择你的卡组";

        [TranslateMsg("房间-查看卡池面板的标题")]
        const string ROOM_TITLE_VIEW_CARD_POOLS = "查看本房间卡池";

        [TranslateMsg("房间-编辑可用卡池面板的标题")]
        const string ROOM_TITLE_EDIT_CARD_POOLS = "编辑可用卡池";

        [TranslateMsg("房间界面_人机对战房间名称")]
        const string ROOM_LOCAL_GAME_NAME = "人机对战";

        /// <summary>
        /// Public, so these texts can be used outside this controller as well.
        /// </summary>
        [TranslateMsg("房间-尝试选择包含未共享卡池的卡组（{0}：卡池名称列表）")]
        public const string ROOM_DECK_HAS_NOT_SHARED_POOL = "该套牌中包含房间设置之外的卡池：\n{0}";

        [TranslateMsg("房间-尝试添加未共享的卡池（{0}：卡池名称列表）")]
        public const string ROOM_ADD_SELECTED_CARD_POOL = "你选中了这些卡池：\n{0}";

        [TranslateMsg("房间-房主-尝试添加未共享的卡池警告")]
        public const string ROOM_CARD_POOL_WARNING_FOR_OWNER = "是否使用这些卡池？";

        [TranslateMsg("房间-玩家-尝试添加未共享的卡池警告")]
        public const string ROOM_CARD_POOL_WARNING_FOR_CUSTOMER = "是否向房主提议使用这些卡池？";

        [TranslateMsg("房间-房主-收到来自玩家的上传卡池提议（{0}：玩家名；{1}：卡池名称列表）")]
        public const string ROOM_CARD_POOLS_SUGGESTED = "玩家{0}提议使用卡池：\n{1}\n是否使用？";

        [TranslateMsg("房间-玩家-房主同意上传卡池提议")]
        public const string ROOM_CARD_POOLS_SUGGESTION_AGREED = "房主同意了你的提议。";

        [TranslateMsg("房间-玩家-房主拒绝上传卡池提议")]
        public const string ROOM_CARD_POOLS_SUGGESTION_REFUSED = "房主拒绝了你的提议。";

        [TranslateMsg("房间-未知玩家")]
        public const string ROOM_UNKNOWN_PLAYER = "未知玩家";

        [TranslateMsg("房间-未知卡组")]
        public const string ROOM_UNKNOWN_DECK = "未知卡组";

        [TranslateMsg("房间-玩家-无法上传卡组的提示")]
        public const string ROOM_ERROR_CANNOT_UPLOAD_CARD_POOLS = "无法上传该卡池：";

        [TranslateMsg("房间-玩家-无法上传卡组的提示")]
        public const string ROOM_ERROR_MISSING_CARD_POOL = "卡组内的卡牌属于不存在的卡池，或引用了不存在的卡池。";

        [TranslateMsg("房间-玩家-无法上传卡组的提示（{0}：卡牌皮肤名称列表）")]
        public const string ROOM_ERROR_MISSING_CARD_IMAGE = "卡图丢失：{0}";

        [TranslateMsg("房间-玩家-无法上传卡组的提示（{0}：增益皮肤名称列表）")]
        public const string ROOM_ERROR_MISSING_BUFF_IMAGE = "增益图片丢失：{0}";

        [TranslateMsg("房间-玩家-检验私酿模式卡组的提示（{0}：错误信息）")]
        public const string ROOM_ERROR_CHECKING_HOMEBREW_DECK = "检验私酿模式卡组时出现错误：{0}";

        [TranslateMsg("房间-移除卡池时的警告（{0}为卡池名）")]
        public const string ROOM_REMOVE_CARD_POOL_WARNING = "你确定要在本房间内移除卡池“{0}”吗？";

        [TranslateMsg("房间-移除卡池时的警告-需要连带移除其他卡池时的附加信息（{0}为卡池名列表）")]
        public const string ROOM_REMOVE_CARD_POOL_WARNING_DEPENDENCIES = "以下卡池会一起被移除！\n{0}";

        [TranslateMsg("房间-卡池冲突警告-标题")]
        public const string ROOM_CARD_POOLS_CONFLICTED_TITLE = "卡池版本冲突";

        /// <summary>
        /// {0} appears twice. ShowRoomConflictDialogAsync passes the pool name, then the incoming
        /// version, then the version already set in the room.
        /// </summary>
        [TranslateMsg("房间-卡池冲突警告-窗口描述（{0}：卡池名，{1}：尝试加入的卡池版本，{2}：已设置的卡池版本）")]
        public const string ROOM_CARD_POOLS_CONFLICTED = "尝试加入卡池“{0}”的版本{1}，与当前已设置的卡池{0}版本{2}冲突，请选择要使用的版本。";

        [TranslateMsg("房间-卡池冲突警告-选择使用的版本的按钮文字（{0}：要使用的版本号）")]
        public const string ROOM_CARD_POOLS_USE_POOL_BUTTON = "使用版本{0}";

        /// <summary>
        /// Both part texts end in a newline and default to empty, so an operation with only adds or
        /// only removes just leaves its other slot blank.
        /// </summary>
        [TranslateMsg("房间-卡池编辑-添加卡池提示模板（{0}：添加卡池提醒，{1}：移除卡池提醒）")]
        public const string ROOM_EDIT_CARD_POOL_TEMPLATE = "{0}{1}是否继续？";

        [TranslateMsg("房间-卡池编辑-添加卡池提示（{0}：卡池名列表）")]
        public const string ROOM_EDIT_CARD_POOL_ADD = "即将添加卡池：{0}\n";

        [TranslateMsg("房间-卡池编辑-移除卡池提示（{0}：卡池名列表）")]
        public const string ROOM_EDIT_CARD_POOL_REMOVE = "即将移除卡池：{0}\n";

        [TranslateMsg("房间-卡池编辑-编辑卡池按钮的文字")]
        public const string ROOM_BUTTON_EDIT_CARD_POOL = "编辑卡池";

        [TranslateMsg("房间-卡池操作失败-标题")]
        public const string ROOM_CARD_POOL_MODIFY_FAILED = "卡池操作失败";

        [TranslateMsg("房间-卡池操作失败-卡池依赖不存在（{0}为丢失的必需卡池）")]
        public const string ROOM_CARD_POOL_DEPENDENCY_MISSING = "修改后的卡池内不包含以下必须包含的卡池：\n{0}";





        /// <summary>
        /// Bundles the arguments of display(UIDisplayInfo); the same object is stored and later
        /// returned by getCurrentDisplayInfo.
        /// </summary>
        public class DisplayInfo : UIDisplayInfo
        {
            public RoomData roomData;

            public string ipText;

            public RoomMode roomMode;

            public DisplayInfo(TouhouCardEngine.RoomData roomData, string ipText, RoomMode roomMode)
            {
                this.roomData = roomData;
                this.ipText = ipText;
                this.roomMode = roomMode;
            }
        }

        /// <summary>
        /// Any argument that is not a DisplayInfo is ignored, and a completed task is returned.
        /// Room state, the pool manager and the panel are all set up before _ui.display(). After
        /// that the owner seeds the room's pool list and every other player starts checking the
        /// existing list. The CheckCardPoolsUpdate task is not awaited; the manager's events report
        /// its progress instead.
        /// </summary>
        public Task display(UIDisplayInfo displayInfo)
        {
            var info = displayInfo as DisplayInfo;
            if (info != null)
            {
                _displayInfo = info;
                _currentRoomData = info.roomData;
                _isLocalGame = info.roomMode == RoomMode.Local;
                _gameStarted = false;
                // The manager is created and subscribed to only once, so showing a second room
                // reuses it and does not add duplicate handlers; Reset clears it for the new room.
                if (cardPoolManager == null)
                {
                    cardPoolManager = new RoomCardPoolManager(game);
                    cardPoolManager.onProgressChanged += onCardPoolProgressChanged;
                    cardPoolManager.onLoadStateChanged += onCardPoolStateChanged;
                    cardPoolManager.onOutOfRetry += onOutOfRetry;
                    cardPoolManager.onException += onCardPoolExceptionCallback;
                }
                cardPoolManager.Reset();
                _ui.setIPTextVisible(info.roomMode == RoomMode.Lan);
                _ui.setIPText(info.ipText);
                // Shows the "select your deck" prompt with no image until setPlayerDeck supplies a
                // name and master-card image.
                _ui.setLocalPlayerDeck(game.lang._(ROOM_SELECT_YOUR_DECK), null);
                _ui.setEditingRoomName(false);
                // Filling in the room data before _ui.display() means the panel appears with
                // current values.
                updateRoomData(_currentRoomData);
                _ui.display();

                bool network = true;
                // The owner starts the room with a single pool, the one with id 1L that the
                // existing comment calls the base pool. This replaces any previous pool list, both
                // locally and on the server.
                if (isRoomOwner)
                {
                    // 添加基础卡池
                    var localCardPool = game.card.getLocalCardPoolInfo(1L);
                    var pools = new CardPoolInfoPack[] { CardPoolHelper.ToCardPoolInfoPack(localCardPool) };
                    RoomDataPropName.setOption(_currentRoomData, RoomDataPropName.Option.CardPools, pools);
                    setNotifyRoomOption(RoomDataPropName.Option.CardPools, pools);
                    network = false;
                }
                // Non-owners must fetch or check whatever pools the room already uses; for local
                // games CheckCardPoolsUpdate returns at once.
                if (network)
                {
                    CheckCardPoolsUpdate(RoomDataPropName.getCardPools(_currentRoomData));
                }
                updatePlayerReadyStates();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Convenience overload that shows the chat panel once the room display has finished.
        /// </summary>
        public async Task display(RoomData roomData, string ipText, RoomMode roomMode)
        {
            await display(new DisplayInfo(roomData, ipText, roomMode));
            await scene.chatCtrl.display();
        }

        /// <summary>
        /// Only hides the panel. The room, the state and the subscriptions stay as they are;
        /// leaving the room is done in quitRoomLogic.
        /// </summary>
        public Task hide()
        {
            _ui.gameObject.SetActive(false);
            return Task.CompletedTask;
        }

        public UIDisplayInfo getCurrentDisplayInfo()
        {
            return _displayInfo;
        }

        /// <summary>
        /// Returns null when there is no room, no player list, or no entry with the local id. The
        /// ready and cancel handlers dereference the result directly.
        /// </summary>
        public RoomPlayerData getLocalPlayerData()
        {
            if (_currentRoomData == null || _currentRoomData.playerDataList == null)
            {
                return null;
            }
            return _currentRoomData.playerDataList.Find((p) => p.id == GetSelfID());
        }

        public int GetSelfID()
        {
            return game.network.logic.localPlayer.id;
        }

        /// <summary>
        /// A null argument just clears the room and skips every refresh. A LAN host loads cached
        /// copies of the room's pools once every player reports PlayerLoadState.None; All() is also
        /// true for an empty list. Room props and ready states are then redrawn.
        /// </summary>
        public void updateRoomData(RoomData roomData)
        {
            _currentRoomData = roomData;
            if (_currentRoomData == null)
            {
                return;
            }
            if (game.network.logic.isLanHost)
            {
                if (roomData.playerDataList.All((p) => p.getLoadState() == PlayerLoadState.None))
                {
                    LoadCardPoolsByFromCache(RoomDataPropName.getCardPools(roomData));
                }
            }
            updateRoomProps();
            updatePlayerReadyStates();
        }

        /// <summary>
        /// Wires every panel event and the network room events to this controller. The handlers
        /// read _currentRoomData, so events that arrive before display() or after quitting would
        /// hit a null room.
        /// </summary>
        protected void Awake()
        {
            if (_ui == null)
            {
                _ui = GetComponentInChildren<RoomPanel>();
            }
            _ui.onPasswordInputFieldValueChanged += onPasswordInputFieldValueChanged;
            _ui.onRandomSeedInputFieldValueChanged += onRandomSeedInputFieldValueChanged;
            _ui.onShuffleToggleValueChanged += onShuffleToggleValueChanged;
            _ui.onInitReplaceTimeInputFieldValueChanged += onInitReplaceTimeInputFieldValueChanged;
            _ui.onTurnTimeInputFieldValueChanged += onTurnTimeInputFieldValueChanged;
            _ui.onDisableRandomPlayerActOrderToggleValueChanged += onDisableRandomPlayerActOrderToggleValueChanged;
            _ui.onClickTitleEditButton += onClickRoomNameEditButtonCallback;
            _ui.onClickTitleConfirmEditButton += onClickRoomNameConfirmEditButtonCallback;
            _ui.onViewCardPoolsClick += onViewCardPoolsClick;
            _ui.onClickPlayerItemViewDeckButton += onClickPlayerListItemViewDeckButton;
            _ui.onClickPlayerItemSetDeckButton += onClickPlayerListItemSetDeckButton;
            _ui.onClickPlayerItemRemoveButton += onClickPlayerListItemRemoveButton;
            _ui.onClickAddAIPlayerButton += onClickAddAIPlayerButton;
            _ui.onClickSelectDeckButton += onClickSelectDeckButton;
            _ui.onClickDeckSelectPanelItem += onClickDeckSelectPanelItem;
            _ui.onClickCardPoolsSelectPanelItem += onClickCardPoolSelectPanelItem;
            _ui.onAddCardPoolsSelectItemToggle += onAddCardPoolSelectPanelItemToggle;
            _ui.onCloseViewDeckButtonClick += onCloseViewDeckButtonClickCallback;
            _ui.onViewDeckItemPointerEnter += onViewDeckItemPointerEnterCallback;
            _ui.onViewDeckItemPointerExit += onViewDeckItemPointerExitCallback;
            _ui.onConfirmAddCardPools += onConfirmAddCardPools;
            _ui.onCloseCardPoolsPanel += onCloseCardPoolsPanel;
            _ui.onClickStartButton += onClickStartButton;
            _ui.onClickReadyButton += onClickReadyButton;
            _ui.onClickCancelReadyButton += onClickCancelReadyButton;
            _ui.onClickQuitButton += onClickQuitButton;
            game.network.onReceiveCardPoolSuggestion += onReceiveCardPoolsSuggestionCallback;
            game.network.onRoomDataChanged += onReceiveRoomDataChangedCallback;
            game.network.onRoomPropChanged += onReceiveRoomPropChangedCallback;
            game.network.onReceiveCardPoolSuggestionAnwser += onReceiveCardPoolsSuggestionAnwserCallback;

        }

        /// <summary>
        /// The flag is cleared before the await, so a pool change that lands during the refresh
        /// sets it again and triggers another refresh on a later frame instead of being lost.
        /// </summary>
        private async void Update()
        {
            if (_cardPoolPanelDirty)
            {
                _cardPoolPanelDirty = false;
                await RefreshRoomCardPoolPanels();
            }
        }

        /// <summary>
        /// Sends the raw text on every change; updateRoomProps only ever shows it masked.
        /// </summary>
        private void onPasswordInputFieldValueChanged(string value)
        {
            setNotifyRoomProp("RoomPass", value);
        }

        /// <summary>
        /// An empty field stores 0, which means "no fixed seed": updateRoomProps shows 0 as an
        /// empty field and onClickStartButton draws a random seed for it. Text that does not parse,
        /// such as "12a", changes nothing and redraws the field from the stored value.
        /// </summary>
        private void onRandomSeedInputFieldValueChanged(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                setNotifyRoomOption(RoomDataPropName.Option.RandomSeed, 0);
                return;
            }
            if (int.TryParse(value, out int seed))
            {
                setNotifyRoomOption(RoomDataPropName.Option.RandomSeed, seed);
            }
            else
            {
                updateRoomProps();
            }
        }

        private void onShuffleToggleValueChanged(bool value)
        {
            setNotifyRoomOption(RoomDataPropName.Option.Shuffle, value);
        }

        /// <summary>
        /// Only integers above 5 are stored: "6" is accepted, while "5", "-3" and "abc" fall
        /// through to updateRoomProps, which puts the stored value back in the field.
        /// </summary>
        private void onInitReplaceTimeInputFieldValueChanged(string value)
        {
            if (int.TryParse(value, out int time) && 5 < time)
            {
                setNotifyRoomOption(RoomDataPropName.Option.TimeoutForInitReplace, time);
            }
            else
            {
                updateRoomProps();
            }
        }

        /// <summary>
        /// Same rule as the replace timeout: the value must parse and be greater than 5, otherwise
        /// the field reverts.
        /// </summary>
        private void onTurnTimeInputFieldValueChanged(string value)
        {
            if (int.TryParse(value, out int time) && 5 < time)
            {
                setNotifyRoomOption(RoomDataPropName.Option.TimeoutForTurn, time);
            }
            else
            {
                updateRoomProps();
            }
        }

        /// <summary>
        /// Turning the toggle on stores the current player ids in list order as a fixed order;
        /// turning it off stores null, which updateRoomProps reads as random order. Players who
        /// join later are missing from the snapshot, and onClickStartButton rebuilds it when the
        /// counts differ.
        /// </summary>
        private void onDisableRandomPlayerActOrderToggleValueChanged(bool value)
        {
            if (value)
            {
                setNotifyRoomOption(RoomDataPropName.Option.SortedPlayers, _currentRoomData.playerDataList.Select((p) => p.id).ToArray());
            }
            else
            {
                setNotifyRoomOption(RoomDataPropName.Option.SortedPlayers, null);
            }
        }

        /// <summary>
        /// Fills the input with the current name before switching the title into edit mode.
        /// </summary>
        private void onClickRoomNameEditButtonCallback()
        {
            _ui.setRoomNameInputFieldText(_currentRoomData.getRoomName());
            _ui.setEditingRoomName(true);
        }

        /// <summary>
        /// Leaves edit mode first, then sends the name as typed, with no checks.
        /// </summary>
        private void onClickRoomNameConfirmEditButtonCallback(string name)
        {
            _ui.setEditingRoomName(false);
            setNotifyRoomProp("RoomName", name);
        }

        private void onCloseViewDeckButtonClickCallback()
        {
            _viewingDeck = null;
            _ui.setViewingCard(false);
        }

        /// <summary>
        /// Passes the room's pool set so that card lookups for the hovered entry resolve against
        /// the room's pool versions.
        /// </summary>
        private async void onViewDeckItemPointerEnterCallback(int index)
        {
            var pools = getCardPoolReferenceSet();
            await game.ui.enterDeckListItem(_ui.deckCardList, _viewingDeck, index, pools);
        }

        private void onViewDeckItemPointerExitCallback(int index)
        {
            game.ui.exitDeckListItem(_ui.deckCardList);
        }

        private async void onViewCardPoolsClick()
        {
            await viewRoomCardPools();
        }

        /// <summary>
        /// In edit mode a click toggles that candidate. In view mode only the owner's click on
        /// index == _viewingCardPools.Length counts, which is the trailing edit button that
        /// viewRoomCardPools adds. That click rebuilds the candidate list, resets the selection to
        /// the room's current pools and opens the edit panel.
        /// </summary>
        private async void onClickCardPoolSelectPanelItem(int index)
        {
            if (IsEditingCardPools())
            {
                var pack = _editingCardPools[index];
                onAddCardPoolSelectPanelItemToggle(index, !_selectedEditCardPools.Contains(pack));
            }
            else
            {
                if (_viewingCardPools != null && isRoomOwner && index >= _viewingCardPools.Length)
                {
                    await UpdateEditingCardPools();
                    _selectedEditCardPools?.Clear();
                    AddSelectedEditingCardPools(_currentRoomData.getCardPools());
                    await openEditCardPoolsPanel();
                }
            }
        }

        /// <summary>
        /// Checking a pool also checks the entries that GetDependenciesInSet finds for it in the
        /// candidate list. Unchecking removes the pool and the entries that GetDependedCardPools
        /// returns for it, skipping nulls in both cases. The panel is redrawn after each toggle, so
        /// the checked state always comes from _selectedEditCardPools.
        /// </summary>
        private async void onAddCardPoolSelectPanelItemToggle(int index, bool value)
        {
            var pack = _editingCardPools[index];
            if (value)
            {
                _selectedEditCardPools.Add(pack);
                foreach (var dep in CardPoolHelper.GetDependenciesInSet(pack, _editingCardPools))
                {
                    if (dep != null)
                    {
                        _selectedEditCardPools.Add(dep);
                    }
                }
            }
            else
            {
                if (_selectedEditCardPools.Contains(pack))
                {
                    bool canRemove = true;
                    // In homebrew mode the pool with id 1L cannot be unchecked, so a click on it
                    // just redraws the panel unchanged.
                    if (_currentRoomData.getGameRuleMode() == RoomDataPropName.GameRuleMode.HOMEBREW)
                    {
                        if (pack.cardPoolId == 1L)
                        {
                            // 私酿模式，无法移除基础卡池
                            canRemove = false;
                        }
                    }
                    if (canRemove)
                    {
                        _selectedEditCardPools.Remove(pack);
                        foreach (var dep in pack.GetDependedCardPools(_editingCardPools))
                        {
                            if (dep != null)
                            {
                                _selectedEditCardPools.Remove(dep);
                            }
                        }
                    }
                }
            }
            await openEditCardPoolsPanel();
        }

        /// <summary>
        /// The adds are selected pools that are not in the room, and the removes are room pools
        /// that are not selected; if both are empty the panel simply closes. Local games go
        /// straight to conflict resolution, validation and applying. In network rooms the change is
        /// also described in a question dialog that lists up to 5 names per side, and only the
        /// owner's branch acts on the answer.
        /// </summary>
        private async void onConfirmAddCardPools()
        {
            var cur = _currentRoomData.getCardPools();
            // Both are lazy Except queries. They are evaluated each time they are enumerated,
            // against the cur snapshot and the selection at that moment.
            var addPacks = _selectedEditCardPools.Except(cur);
            var removePacks = cur.Except(_selectedEditCardPools);
            int addPoolsCount = addPacks.Count();
            int removePoolsCount = removePacks.Count();
            if (addPoolsCount + removePoolsCount <= 0)
            {
                closeEditCardPoolsPanel();
                return;
            }
            if (_isLocalGame)
            {
                // Entries with the same id as a room pool but a different version become
                // conflicts. Everything else goes into addPools, and the conflict dialogs append
                // the chosen version to that same list.
                var conflicts = GetConflictCardPools(addPacks.ToArray(), out var addPools);
                var success = await ShowRoomConflictDialogsAsync(conflicts, addPools);
                if (success)
                {
                    CardPoolInfoPack[] missingDeps;
                    // Validation runs before anything changes, so a missing dependency leaves the
                    // room's pool list untouched.
                    if (CheckRoomPoolsValidation(addPools, removePacks, out missingDeps))
                    {
                        // Adding first swaps out any same-id entry for the chosen version;
                        // removing afterwards drops deselected entries; ApplyCardPools then sends
                        // the final list and marks the panels dirty.
                        AddCardPools(addPools);
                        RemoveCardPools(removePacks);
                        ApplyCardPools();
                        closeEditCardPoolsPanel();
                        updatePlayerReadyStates();
                    }
                    else
                    {
                        ShowDependencyMissingDialog(missingDeps);
                    }
                }
            }
            else
            {
                string addStr = string.Empty;
                string removeStr = string.Empty;
                var addedArray = addPacks.ToArray();
                if (addPacks.Count() > 0)
                {
                    var names = PoolsToString(addedArray, maxCount: 5);
                    addStr = game.lang._(ROOM_EDIT_CARD_POOL_ADD, names);
                }
                if (removePacks.Count() > 0)
                {
                    var names = PoolsToString(removePacks.ToArray(), maxCount: 5);
                    removeStr = game.lang._(ROOM_EDIT_CARD_POOL_REMOVE, names);
                }
                var text = game.lang._(ROOM_EDIT_CARD_POOL_TEMPLATE, addStr, removeStr);
                if (isRoomOwner)
                {
                    if (await game.ui.dialog.ShowQuestionAsync(game.lang._("提示"), text))
                    {
                        // The owner has to pass the image check before pools are shared, since
                        // other players will load these pools.
                        if (CanUploadCardPools(addedArray, out var errorMessage))
                        {
                            var conflicts = GetConflictCardPools(addedArray, out var addPools);
                            var success = await ShowRoomConflictDialogsAsync(conflicts, addPools);
                            if (success)
                            {
                                CardPoolInfoPack[] missingDeps;
                                if (CheckRoomPoolsValidation(addPools, removePacks, out missingDeps))
                                {
                                    AddCardPools(addPools);
                                    RemoveCardPools(removePacks);
                                    ApplyCardPools();
                                    closeEditCardPoolsPanel();
                                }
                                else
                                {
                                    ShowDependencyMissingDialog(missingDeps);
                                }
                            }
                        }
                        else
                        {
                            var title = game.lang._("错误");
                            game.ui.dialog.ShowConfirm(title, errorMessage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In edit mode, closing returns to the view panel through closeEditCardPoolsPanel;
        /// otherwise the view panel closes and its snapshot is dropped.
        /// </summary>
        private void onCloseCardPoolsPanel()
        {
            if (IsEditingCardPools())
            {
                closeEditCardPoolsPanel();
            }
            else
            {
                _ui.closeViewCardPoolsPanel();
                _viewingCardPools = null;
            }
        }

        /// <summary>
        /// The index is the row order from updatePlayerListUI, which is the order of
        /// playerDataList. The view data is built against the room's pool set.
        /// </summary>
        private async void onClickPlayerListItemViewDeckButton(int index)
        {
            var deck = _currentRoomData.playerDataList[index].getDeck();
            _viewingDeck = deck;
            var dataList = await DeckCardViewData.fromDeck(deck, game, getCardPoolReferenceSet());
            _ui.setViewingCard(true);
            _ui.updateViewingDeckCards(dataList);
        }

        private async void onClickPlayerListItemSetDeckButton(int index)
        {
            _selectDeckPlayerId = _currentRoomData.playerDataList[index].id;
            await displaySelectDeckPanel();
        }

        private void onClickPlayerListItemRemoveButton(int index)
        {
        }

        /// <summary>
        /// After the AI joins, updatePlayerReadyStates recomputes its ready flag from its deck,
        /// which it does not have yet.
        /// </summary>
        private async void onClickAddAIPlayerButton()
        {
            await game.network.logic.AddAIPlayer();
            updatePlayerReadyStates();
        }

        private async void onClickSelectDeckButton()
        {
            _selectDeckPlayerId = GetSelfID();
            await displaySelectDeckPanel();
        }

        /// <summary>
        /// The index refers to getOrLoadDeckList, the same list loadSelectingDeckViewData used to
        /// build the panel. If any of the deck's pool ids is unknown locally, the choice is
        /// rejected. If the deck uses pools the room does not share, the owner or a local player
        /// may add them, and then the deck is set. Any other player may only suggest the pools to
        /// the owner, and the deck is not set in that case.
        /// </summary>
        private async void onClickDeckSelectPanelItem(int index)
        {
            Deck deck = game.deck.getOrLoadDeckList()[index];
            var usingPools = getDeckCardPools(deck, out var missingPools);
            if (missingPools.Length != 0)
            {
                var title = game.lang._("错误");
                var sb = new System.Text.StringBuilder();
                sb.AppendLine(game.lang._(ROOM_ERROR_CANNOT_UPLOAD_CARD_POOLS));
                sb.AppendLine(game.lang._(ROOM_ERROR_MISSING_CARD_POOL));
                game.ui.dialog.ShowConfirm(title, sb.ToString());
                return;
            }
            if (HasNotSharedPools(usingPools, out var privatePools))
            {
                // Both cases can change the room's pool list directly, because only the owner
                // sends pool options and a local game has no other party.
                if (isRoomOwner || _isLocalGame)
                {
                    // 房主或本地游戏
                    var str = PoolsToString(privatePools);
                    var text = game.lang._(ROOM_DECK_HAS_NOT_SHARED_POOL, str);
                    text += "\n" + game.lang._(ROOM_CARD_POOL_WARNING_FOR_OWNER);
                    if (await game.ui.dialog.ShowQuestionAsync(game.lang._("提示"), text))
                    {
                        if (CanUploadCardPools(privatePools, out string errorMessage))
                        {
                            var conflicts = GetConflictCardPools(privatePools, out var addPools);
                            var success = await ShowRoomConflictDialogsAsync(conflicts, addPools);
                            if (success)
                            {
                                CardPoolInfoPack[] missingDeps;
                                // Nothing is removed here, so only the dependencies of the
                                // enlarged set are checked.
                                if (CheckRoomPoolsValidation(addPools, null, out missingDeps))
                                {
                                    AddCardPools(addPools);
                                    ApplyCardPools();
                                    setPlayerDeck(_selectDeckPlayerId, deck);
                                }
                                else
                                {
                                    ShowDependencyMissingDialog(missingDeps);
                                }
                            }
                        }
                        else
                        {
                            var title = game.lang._("错误");
                            game.ui.dialog.ShowConfirm(title, errorMessage);
                        }
                    }

                }
                else
                {
                    var str = PoolsToString(privatePools);
                    var text = game.lang._(ROOM_DECK_HAS_NOT_SHARED_POOL, str);
                    text += "\n" + game.lang._(ROOM_CARD_POOL_WARNING_FOR_CUSTOMER);
                    if (await game.ui.dialog.ShowQuestionAsync(game.lang._("提示"), text))
                    {
                        // SuggestCardPools runs its own image check and shows any error; the panel
                        // closes either way without a deck being set.
                        SuggestCardPools(new CardPoolSuggestion(privatePools));
                        _ui.hideDeckSelectPanel();
                    }
                }
            }
            else
            {
                setPlayerDeck(_selectDeckPlayerId, deck);
            }
        }

        /// <summary>
        /// Repeated clicks are ignored. A stored fixed order whose length no longer matches the
        /// player count, for example 2 ids for 3 players, is replaced by the current list order. A
        /// seed of 0 is replaced by four bytes from RandomNumberGenerator read as an Int32, which
        /// can be negative. The flag is set and the deck cache dropped before the game starts
        /// locally or the server is asked to start it.
        /// </summary>
        private async void onClickStartButton()
        {
            if (_gameStarted)
            {
                return;
            }
            var players = RoomDataPropName.getSortedPlayers(_currentRoomData);
            if (players != null && players.Length != _currentRoomData.playerDataList.Count)
            {
                setNotifyRoomOption(RoomDataPropName.Option.SortedPlayers, _currentRoomData.playerDataList.Select((p) => p.id).ToArray());
            }
            var seed = RoomDataPropName.getRandomSeed(_currentRoomData);
            if (seed == 0)
            {
                byte[] data = new byte[4];
                RandomNumberGenerator rng = RandomNumberGenerator.Create();
                rng.GetBytes(data);
                seed = BitConverter.ToInt32(data, 0);
                setNotifyRoomOption(RoomDataPropName.Option.RandomSeed, seed);
            }
            _gameStarted = true;
            _deckViewDataCache = null;
            updatePlayerReadyStates();
            if (_isLocalGame)
            {
                // 开始本地游戏
                await game.game.startLocalGame(_currentRoomData);
            }
            else
            {
                // 主机发出开始网络游戏通知
                try
                {
                    // Not awaited. Exceptions thrown synchronously are logged and checked for loss
                    // of authorization.
                    game.network.StartRemoteGame();
                }
                catch (Exception e)
                {
                    Debug.LogError($"开始远程游戏时出现异常：{e}");
                    checkUnauthorized(e);
                }
            }
        }

        /// <summary>
        /// The ready flag is set on the local entry, sent to the server, and then the buttons are
        /// redrawn. There must be a local player entry.
        /// </summary>
        private void onClickReadyButton()
        {
            getLocalPlayerData().setReady(true);
            sendSelfPlayerProp("ready", true);
            updatePlayerReadyStates();
        }

        private void onClickCancelReadyButton()
        {
            getLocalPlayerData().setReady(false);
            sendSelfPlayerProp("ready", false);
            updatePlayerReadyStates();
        }

        /// <summary>
        /// Leaves the room and hides both the room and the chat, then shows the menu. For network
        /// rooms it also reopens the networking page, telling the lan controller whether this room
        /// was in Server mode.
        /// </summary>
        private void onClickQuitButton()
        {
            quitRoomLogic();
            _ui.gameObject.SetActive(false);
            scene.chatCtrl.hide();
            scene.menu.display();
            if (!_isLocalGame)
            {
                game.ui.mainUI.display(game.ui.mainUI.NetworkingPage);
                scene.lan.display(_displayInfo.roomMode == RoomMode.Server);
            }
        }

        /// <summary>
        /// Finds the local player's row; IndexOf returns -1 when the local player is not in the
        /// list, and that value goes to the panel as is.
        /// </summary>
        private void onCardPoolProgressChanged(float value)
        {
            if (_currentRoomData == null)
            {
                return;
            }
            var player = _currentRoomData.getPlayer(GetSelfID());
            var index = _currentRoomData.playerDataList.IndexOf(player);
            _ui.setCardPoolLoadProgress(index, value);
        }

        /// <summary>
        /// A new load state is stored and sent only when it actually differs. Any callback also
        /// withdraws a ready flag, so a player whose pools start reloading is never left marked
        /// ready. The buttons are then recomputed, and isAbleToReady refuses while the manager is
        /// not in None.
        /// </summary>
        private void onCardPoolStateChanged(PlayerLoadState state)
        {
            var data = getLocalPlayerData();
            if (data == null)
            {
                return;
            }
            if (state != data.getLoadState())
            {
                data.setLoadState(state);
                sendSelfPlayerProp("load_state", (int)state);
            }
            if (data.getReady())
            {
                data.setReady(false);
                sendSelfPlayerProp("ready", false);
            }
            updatePlayerReadyStates();
        }

        /// <summary>
        /// Shows the exception text to the user once the manager gives up retrying.
        /// </summary>
        private void onOutOfRetry(Exception e)
        {
            var title = game.lang._("错误");
            game.ui.dialog.ShowConfirm(title, e.Message);
        }

        /// <summary>
        /// Other manager exceptions are only checked for loss of authorization; they show nothing
        /// here.
        /// </summary>
        private void onCardPoolExceptionCallback(Exception e)
        {
            checkUnauthorized(e);
        }

        private void onReceiveRoomDataChangedCallback(TouhouCardEngine.RoomData roomData)
        {
            updateRoomData(roomData);
        }

        /// <summary>
        /// Runs on the owner when a player suggests pools. Declining, or cancelling a version
        /// conflict, sends a refusal. If dependencies are missing, the dialog is shown and the
        /// handler stops there. Otherwise the pools are added and sent, and then an agreement is
        /// sent back.
        /// </summary>
        private async void onReceiveCardPoolsSuggestionCallback(int playerId, CardPoolSuggestion suggestion)
        {
            var nameStr = PoolsToString(suggestion.cardPools);
            var player = _currentRoomData.getPlayer(playerId);
            // Falls back to the unknown-player text when the id is no longer in the room.
            string playerName = game.lang._(ROOM_UNKNOWN_PLAYER);
            if (player != null)
            {
                playerName = player.name;
            }
            var text = game.lang._(ROOM_CARD_POOLS_SUGGESTED, playerName, nameStr);
            if (!await game.ui.dialog.ShowQuestionAsync(game.lang._("提示"), text))
            {
                await anwserCardPoolsSuggestion(playerId, suggestion, false);
                return;
            }
            var conflicts = GetConflictCardPools(suggestion.cardPools, out var addPools);
            var success = await ShowRoomConflictDialogsAsync(conflicts, addPools);
            if (!success)
            {
                await anwserCardPoolsSuggestion(playerId, suggestion, false);
                return;
            }
            CardPoolInfoPack[] missingDeps;
            if (!CheckRoomPoolsValidation(addPools, null, out missingDeps))
            {
                ShowDependencyMissingDialog(missingDeps);
                return;
            }
            AddCardPools(addPools);
            ApplyCardPools();
            await anwserCardPoolsSuggestion(playerId, suggestion, true);
        }

        /// <summary>
        /// Only the CardPools key matters here, and only in network games when the value arrives as
        /// a CardPoolInfoPack array. The open panels are marked for redraw and the manager starts
        /// fetching the new set; other keys are ignored.
        /// </summary>
        private async void onReceiveRoomPropChangedCallback(string key, object value)
        {
            if (key == RoomDataPropName.Option.CardPools.ToString() && !_isLocalGame)
            {
                if (value is CardPoolInfoPack[] cpps)
                {
                    _cardPoolPanelDirty = true;
                    await CheckCardPoolsUpdate(cpps);
                }
            }
        }

        /// <summary>
        /// Runs on the player who suggested pools. Once the owner agrees, that player starts
        /// fetching the agreed pools right away.
        /// </summary>
        private async void onReceiveCardPoolsSuggestionAnwserCallback(CardPoolSuggestion suggestion, bool agree)
        {
            var str = game.lang._(agree ? ROOM_CARD_POOLS_SUGGESTION_AGREED : ROOM_CARD_POOLS_SUGGESTION_REFUSED);
            game.ui.dialog.ShowConfirm(game.lang._("提示"), str);
            if (agree)
            {
                await CheckCardPoolsUpdate(suggestion.cardPools);
            }
        }

        /// <summary>
        /// The enum member's name is the property key; onReceiveRoomPropChangedCallback compares
        /// incoming keys with the same ToString() of CardPools.
        /// </summary>
        private void setNotifyRoomOption(RoomDataPropName.Option option, object value)
        {
            setNotifyRoomProp(option.ToString(), value);
        }

        /// <summary>
        /// The local copy is written first, and skipped when there is no room. The panel is redrawn
        /// only after a successful send. On failure the local value stays changed and the error is
        /// logged and checked for authorization.
        /// </summary>
        private void setNotifyRoomProp(string name, object value)
        {
            _currentRoomData?.setProp(name, value);
            try
            {
                game.network.roomClient.SetRoomProp(name, value);
                updateRoomProps();
            }
            catch (Exception e)
            {
                Debug.LogError($"设置房间属性时出现异常：{e}");
                checkUnauthorized(e);
            }
        }

        /// <summary>
        /// Only sends the value; callers update their own RoomPlayerData before calling this.
        /// </summary>
        private void sendSelfPlayerProp(string name, object value)
        {
            try
            {
                game.network.logic.roomClient.SetPlayerProp(name, value);
            }
            catch (Exception e)
            {
                Debug.LogError($"向服务器发送玩家自身的属性时出现异常：{e}");
                checkUnauthorized(e);
            }
        }

        /// <summary>
        /// Updates the matching list entry. For the local player it also sends the deck as a
        /// definition-reference array and shows the deck name with its master card image, resolved
        /// in the room's pool set. The select panel is hidden and the states redrawn even when no
        /// entry matches.
        /// </summary>
        private async void setPlayerDeck(int playerId, Deck deck)
        {
            var data = _currentRoomData.playerDataList.Find((p) => p.id == playerId);
            if (data != null)
            {
                data.setDeck(deck);
                // 设置本机卡组
                if (playerId == GetSelfID())
                {
                    sendSelfPlayerProp("deck", deck.toDefRefArray(true));
                    var pool = getCardPoolReference(deck.masterCardRef.cardPoolId);
                    _ui.setLocalPlayerDeck(deck.name, await game.card.loadCardImage(pool, deck.masterCardRef.defineId));
                }
            }
            _ui.hideDeckSelectPanel();
            updatePlayerReadyStates();
        }

        /// <summary>
        /// Returns the input packs that the room's list does not contain, using CardPoolInfoPack
        /// equality. For example, a deck using A and B in a room sharing only A gives [B] and true.
        /// </summary>
        private bool HasNotSharedPools(CardPoolInfoPack[] pools, out CardPoolInfoPack[] privatePools)
        {
            // 移除已经共享的卡池
            var roomCardPools = _currentRoomData.getCardPools();
            if (roomCardPools.Length == 0)
            {
                roomCardPools = new CardPoolInfoPack[0];
            }
            privatePools = pools.Where((pool) => !roomCardPools.Contains(pool)).ToArray();
            return privatePools.Length != 0;
        }

        /// <summary>
        /// Joins at most maxCount names with ", ", showing a null entry as the unknown-deck text
        /// and appending the version when asked. For example, 7 packs with maxCount 5 give five
        /// names followed by "...".
        /// </summary>
        private string PoolsToString(CardPoolInfoPack[] packs, bool showVersion = false, int maxCount = 10)
        {
            var len = Mathf.Min(packs.Length, maxCount);
            var str = string.Join(", ", packs.Select((p) =>
            {
                var text = p == null ? game.lang._(ROOM_UNKNOWN_DECK) : game.card.getCardPoolName(p);
                if (showVersion && p != null)
                {
                    text = game.lang._("{0}（版本{1}）", text, p.version);
                }
                return text;
            }).ToArray(), 0, len);
            if (packs.Length > maxCount)
            {
                str += "...";
            }
            return str;
        }

        /// <summary>
        /// In a local game the loop breaks on its first pass, so the result is true with an empty
        /// message. Innate pools and pools that tryGetCardPool cannot find are not checked. For
        /// every other pool, each card skin and buff skin image key is tested. On failure the
        /// message holds a header plus up to 5 card names and up to 5 buff names, each list ending
        /// in "..." when longer.
        /// </summary>
        private bool CanUploadCardPools(CardPoolInfoPack[] cardPools, out string errorMessage)
        {
            //第一步：检查图片是否齐全
            errorMessage = string.Empty;
            bool success = true;
            List<(ICardPoolReference cardPool, CardSkinData skinData)> missingCardImages = new List<(ICardPoolReference, CardSkinData)>();
            List<(ICardPoolReference cardPool, BuffSkin skin)> missingBuffImages = new List<(ICardPoolReference, BuffSkin)>();
            foreach (var pool in cardPools)
            {
                if (_isLocalGame)
                {
                    //本地游戏依然可以上传有缺卡立绘的房间
                    break;
                }

                if (game.card.isInnateCardPool(pool.cardPoolId))
                {
                    // 先天卡池不检查图片
                    continue;
                }
                var poolRef = pool.GetReference();
                if (game.card.tryGetCardPool(pool.GetReference(), out var cPool))
                {
                    foreach (var s in cPool.cardSkinList)
                    {
                        if (!isImageKeyValid(poolRef, s.imagePathKey))
                        {
                            missingCardImages.Add((poolRef, s));
                            success = false;
                        }
                    }
                    foreach (var s in cPool.buffSkinList)
                    {
                        if (!isImageKeyValid(poolRef, s.imagePathKey))
                        {
                            missingBuffImages.Add((poolRef, s));
                            success = false;
                        }
                    }
                }
            }
            if (!success)
            {
                var sb = new System.Text.StringBuilder();
                sb.AppendLine(game.lang._(ROOM_ERROR_CANNOT_UPLOAD_CARD_POOLS));
                if (missingCardImages.Count > 0)
                {
                    var names = missingCardImages.Select(s => game.card.getCardName(s.cardPool, s.skinData)).ToArray();
                    string str = string.Join(",", names, 0, Mathf.Min(5, names.Length));
                    if (missingCardImages.Count > 5)
                    {
                        str += "...";
                    }
                    sb.AppendLine(game.lang._(ROOM_ERROR_MISSING_CARD_IMAGE, str));
                }
                if (missingBuffImages.Count > 0)
                {
                    var names = missingBuffImages.Select(s => game.card.getBuffName(s.cardPool, s.skin)).ToArray();
                    string str = string.Join(",", names, 0, Mathf.Min(5, names.Length));
                    if (missingBuffImages.Count > 5)
                    {
                        str += "...";
                    }
                    sb.AppendLine(game.lang._(ROOM_ERROR_MISSING_BUFF_IMAGE, str));
                }
                errorMessage = sb.ToString();
            }
            return success;

            // An empty key passes the first test. A non-empty key must exist as an external image,
            // and so must every non-empty translation of it from the pool's localized resources. A
            // key with no localized resource only needs to pass the first test.
            bool isImageKeyValid(ICardPoolReference poolRef, string key)
            {
                if (!string.IsNullOrEmpty(key) && !game.card.isExternalImageExists(key))
                {
                    return false;
                }
                var trans = game.card.getLocalizedResourceFromPool(poolRef, key);
                if (trans != null)
                {
                    foreach (var uri in trans.getAllTranslations())
                    {
                        if (!string.IsNullOrEmpty(uri) && !game.card.isExternalImageExists(uri))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Builds the room's pool list after the change (current, minus removals, union additions;
        /// either argument may be null) and asks CardPoolHelper.GetDependencies for everything it
        /// requires. Anything required but not in the list is reported as missing. For example,
        /// removing A while keeping B, which needs A, reports A and returns false.
        /// </summary>
        private bool CheckRoomPoolsValidation(IEnumerable<TouhouCardEngine.CardPoolInfoPack> addCardPools, IEnumerable<TouhouCardEngine.CardPoolInfoPack> removeCardPools, out CardPoolInfoPack[] missingDeps)
        {
            IEnumerable<TouhouCardEngine.CardPoolInfoPack> packs = _currentRoomData.getCardPools();
            if (removeCardPools != null)
            {
                packs = packs.Except(removeCardPools);
            }
            if (addCardPools != null)
            {
                packs = packs.Union(addCardPools);
            }
            var allDeps = CardPoolHelper.GetDependencies(packs, game.card);
            var missingList = new List<CardPoolInfoPack>();
            foreach (var dep in allDeps)
            {
                if (!packs.Contains(dep))
                {
                    missingList.Add(dep);
                }
            }
            missingDeps = missingList.ToArray();
            return missingList.Count <= 0;
        }

        /// <summary>
        /// Only an id match with a different version counts as a conflict, stored as the pair
        /// (room's pack, incoming pack). An incoming pack with a new id, or with the same id and
        /// the same version, goes to addPools. For example, with pool 7 v2 in the room, incoming 7
        /// v3 conflicts, while 7 v2 is added.
        /// </summary>
        private List<(CardPoolInfoPack, CardPoolInfoPack)> GetConflictCardPools(TouhouCardEngine.CardPoolInfoPack[] comingPools, out List<CardPoolInfoPack> addPools)
        {
            addPools = new List<CardPoolInfoPack>();
            var conflictPools = new List<(CardPoolInfoPack, CardPoolInfoPack)>();
            var curPools = _currentRoomData.getCardPools();
            foreach (var pack in comingPools)
            {
                var existedCardPool = curPools.FirstOrDefault(p => p.cardPoolId == pack.cardPoolId && p.version != pack.version);
                if (existedCardPool != null)
                {
                    conflictPools.Add((existedCardPool, pack));
                }
                else
                {
                    addPools.Add(pack);
                }
            }
            return conflictPools;
        }

        /// <summary>
        /// Loads, one after another, only the pools whose info is not yet known locally. The method
        /// is async void, so callers continue without waiting for the loads.
        /// </summary>
        private async void LoadCardPoolsByFromCache(CardPoolInfoPack[] pools)
        {
            foreach (var pool in pools.Where((p) => game.card.getCardPoolInfo(p) == null))
            {
                await game.card.loadCachedCardPool(pool.cardPoolId, pool.version);
            }
        }

        /// <summary>
        /// Resolves a pool id within the room's shared pools, so the room's chosen version is used.
        /// </summary>
        private TouhouCardEngine.Shared.ICardPoolReference getCardPoolReference(long cardPoolId)
        {
            return game.card.getCardPoolReferenceInEnv(cardPoolId, getCardPoolReferenceSet());
        }

        private IEnumerable<TouhouCardEngine.Shared.ICardPoolReference> getCardPoolReferenceSet()
        {
            return RoomDataPropName.getCardPools(_currentRoomData);
        }

        /// <summary>
        /// Takes every pool id the deck needs from DeckHelper.getFullCardPools and resolves each
        /// through the local reference. Known pools become packs built from the local info; ids
        /// without local info go to missingPools, which onClickDeckSelectPanelItem treats as an
        /// error.
        /// </summary>
        private TouhouCardEngine.CardPoolInfoPack[] getDeckCardPools(Deck deck, out long[] missingPools)
        {
            var missingPoolList = new List<long>();
            var cardPools = DeckHelper.getFullCardPools(deck, game.card);
            List<CardPoolInfoPack> cardPacks = new List<TouhouCardEngine.CardPoolInfoPack>();
            foreach (var id in cardPools)
            {
                var poolRef = game.card.getLocalCardPoolReference(id);
                var info = game.card.getCardPoolInfo(poolRef);
                if (info != null)
                {
                    cardPacks.Add(CardPoolHelper.ToCardPoolInfoPack(info));
                }
                else
                {
                    missingPoolList.Add(id);
                }
            }
            missingPools = missingPoolList.ToArray();
            return cardPacks.ToArray();
        }

        /// <summary>
        /// Every locally defined pool, converted to a pack; UpdateEditingCardPools uses these as
        /// edit candidates.
        /// </summary>
        private TouhouCardEngine.CardPoolInfoPack[] GetLocalCardPools()
        {
            List<CardPoolInfoPack> packs = new List<TouhouCardEngine.CardPoolInfoPack>();
            var defineCardPools = game.card.getLocalCardPoolInfos().Select((p) => CardPoolHelper.ToCardPoolInfoPack(p)).ToArray();
            packs.AddRange(defineCardPools);
            return packs.ToArray();
        }

        /// <summary>
        /// For each incoming pack, any room entry with the same id is dropped and the pack is
        /// appended, so this path keeps one version per id. For example, [A v1, B v1] plus [A v2]
        /// gives [B v1, A v2]. It only changes local room data; ApplyCardPools sends it.
        /// </summary>
        private void AddCardPools(IEnumerable<CardPoolInfoPack> packs)
        {
            var temp = new List<CardPoolInfoPack>(_currentRoomData.getCardPools());
            foreach (var pack in packs)
            {
                var old = temp.Find((p) => p.cardPoolId == pack.cardPoolId);
                if (old != null)
                {
                    temp.Remove(old);
                }
                temp.Add(pack);
            }
            _currentRoomData?.setOption(RoomDataPropName.Option.CardPools, temp.ToArray());
        }

        /// <summary>
        /// List.Remove drops the first equal entry per pack and does nothing when there is none;
        /// the change is local until ApplyCardPools.
        /// </summary>
        private void RemoveCardPools(IEnumerable<CardPoolInfoPack> packs)
        {
            var temp = new List<CardPoolInfoPack>(_currentRoomData.getCardPools());
            foreach (var pack in packs)
            {
                temp.Remove(pack);
            }
            _currentRoomData?.setOption(RoomDataPropName.Option.CardPools, temp.ToArray());
        }

        /// <summary>
        /// Sends the whole current list as the CardPools option and makes Update redraw whichever
        /// pool panel is open.
        /// </summary>
        private void ApplyCardPools()
        {
            setNotifyRoomOption(RoomDataPropName.Option.CardPools, _currentRoomData.getCardPools());
            _cardPoolPanelDirty = true;
        }

        /// <summary>
        /// Only sends the suggestion when every pool passes the image check; otherwise the
        /// collected error message is shown instead.
        /// </summary>
        private void SuggestCardPools(CardPoolSuggestion suggestion)
        {
            if (CanUploadCardPools(suggestion.cardPools, out var error))
            {
                try
                {
                    game.network.roomClient.SuggestCardPools(suggestion);
                }
                catch (Exception e)
                {
                    Debug.LogError($"提议卡池时出现异常：{e}");
                    checkUnauthorized(e);
                }
            }
            else
            {
                var title = game.lang._("错误");
                game.ui.dialog.ShowConfirm(title, error);
            }
        }

        /// <summary>
        /// Local games never download pools. In network games the manager's progress, state and
        /// error events drive the load-state UI.
        /// </summary>
        private async Task CheckCardPoolsUpdate(CardPoolInfoPack[] pools)
        {
            if (_isLocalGame)
            {
                return;
            }
            await cardPoolManager.StartPlan(pools);
        }

        private async Task anwserCardPoolsSuggestion(int playerId, CardPoolSuggestion suggestion, bool result)
        {
            try
            {
                await game.network.roomClient.AnwserCardPoolsSuggestion(playerId, suggestion, result);
            }
            catch (Exception e)
            {
                Debug.LogError($"回应卡池提议时出现错误：{e}");
                checkUnauthorized(e);
            }
        }

        /// <summary>
        /// Edit mode means exactly that _editingCardPools is non-null; closeEditCardPoolsPanel sets
        /// it back to null.
        /// </summary>
        private bool IsEditingCardPools()
        {
            return _editingCardPools != null;
        }

        /// <summary>
        /// Candidates are the local pools plus the room's pools. Each candidate is loaded through
        /// the local reference for its id, and any that cannot be loaded is logged and dropped. The
        /// result is the change against the previous candidate list; the first time in edit mode,
        /// every candidate counts as added and nothing as removed.
        /// </summary>
        private async Task<(IEnumerable<CardPoolInfoPack> addPools, IEnumerable<CardPoolInfoPack> removePools)> UpdateEditingCardPools()
        {
            var roomCardPools = _currentRoomData.getCardPools();
            // 获取本地需要加载的所有卡池
            var localCardPools = GetLocalCardPools();
            // 设置变化的预览列表
            var newCardPools = localCardPools.Union(roomCardPools);
            List<CardPoolInfoPack> ignoredCardPools = new List<CardPoolInfoPack>();
            // 去除无法加载的卡池
            foreach (var pool in newCardPools)
            {
                var cardPoolRef = game.card.getLocalCardPoolReference(pool.cardPoolId);
                var (_, cp) = await game.card.getOrLoadCardPool(cardPoolRef);
                var name = game.card.getCardPoolName(pool);
                if (cp == null)
                {
                    Debug.LogError("无法在添加房间卡池时加载卡池，存在被忽略的卡池：" + name);
                    ignoredCardPools.Add(pool);
                    continue;
                }
            }
            // Except, like the Union above, returns distinct items, so duplicate packs appear only
            // once in the candidate list.
            newCardPools = newCardPools.Except(ignoredCardPools);
            // 设置预览卡池
            IEnumerable<CardPoolInfoPack> addPools;
            IEnumerable<CardPoolInfoPack> removePools;
            if (_editingCardPools == null)
            {
                addPools = newCardPools;
                removePools = new CardPoolInfoPack[0];
            }
            else
            {
                addPools = newCardPools.Except(_editingCardPools);
                removePools = _editingCardPools.Except(newCardPools);
            }
            // Converted to an array here because onClickCardPoolSelectPanelItem and
            // openEditCardPoolsPanel index into it.
            _editingCardPools = newCardPools.ToArray();
            return (addPools, removePools);
        }

        /// <summary>
        /// Accepts null and creates the set on first use; this is the only place the set is
        /// created.
        /// </summary>
        private void AddSelectedEditingCardPools(IEnumerable<CardPoolInfoPack> addPools)
        {
            if (addPools == null)
            {
                return;
            }
            if (_selectedEditCardPools == null)
            {
                _selectedEditCardPools = new HashSet<CardPoolInfoPack>();
            }
            foreach (var pool in addPools)
            {
                _selectedEditCardPools.Add(pool);
            }
        }

        /// <summary>
        /// Does nothing when there is nothing to remove or no set yet.
        /// </summary>
        private void RemoveSelectedEditingCardPools(IEnumerable<CardPoolInfoPack> removePools)
        {
            if (removePools == null || _selectedEditCardPools == null)
            {
                return;
            }
            foreach (var pool in removePools)
            {
                _selectedEditCardPools.Remove(pool);
            }
        }

        /// <summary>
        /// Runs only while the pool panel is shown. In edit mode, newly appearing candidates are
        /// checked, vanished ones are unchecked, and the panel is redrawn; otherwise the view panel
        /// is rebuilt from the current room list.
        /// </summary>
        private async Task RefreshRoomCardPoolPanels()
        {
            if (_ui.isViewingCardPools())
            {
                if (IsEditingCardPools())
                {
                    (IEnumerable<CardPoolInfoPack> addPools, IEnumerable<CardPoolInfoPack> removePools) = await UpdateEditingCardPools();
                    AddSelectedEditingCardPools(addPools);
                    RemoveSelectedEditingCardPools(removePools);
                    await openEditCardPoolsPanel();
                }
                else
                {
                    await viewRoomCardPools();
                }
            }
        }

        /// <summary>
        /// Keeps a snapshot of the room's pools and makes one item per pool. For the owner it adds
        /// one extra button item last, at index == pool count, which onClickCardPoolSelectPanelItem
        /// checks for. Pool images load one after another.
        /// </summary>
        private async Task viewRoomCardPools()
        {
            _viewingCardPools = _currentRoomData.getCardPools();
            int count = _viewingCardPools.Length;
            if (isRoomOwner)
            {
                count += 1;
            }
            DeckListItemViewData[] viewDatas = new DeckListItemViewData[count];
            for (int i = 0; i < count; i++)
            {
                if (isRoomOwner && i == count - 1)
                {
                    viewDatas[i] = new DeckListItemViewData()
                    {
                        mode = DeckListItem.Mode.Button,
                        buttonText = game.lang._(ROOM_BUTTON_EDIT_CARD_POOL),
                    };
                }
                else
                {
                    var pool = _viewingCardPools[i];
                    var poolName = game.card.getCardPoolName(pool);
                    var spr = await game.card.loadCardPoolImage(pool);
                    viewDatas[i] = new DeckListItemViewData()
                    {
                        name = poolName,
                        image = spr,
                        mode = DeckListItem.Mode.Default
                    };
                }
            }
            var title = game.lang._(ROOM_TITLE_VIEW_CARD_POOLS);
            _ui.viewCardPools(viewDatas, title);
        }

        /// <summary>
        /// Builds one selectable item per candidate, marking it checked when a selected pack
        /// matches under CompareCardPool. When the list holds two or more versions of the same id,
        /// each of their names gets its version appended, for example "Name(3)".
        /// </summary>
        private async Task openEditCardPoolsPanel()
        {
            DeckListItemViewData[] viewDatas = new DeckListItemViewData[_editingCardPools.Length];
            for (int i = 0; i < viewDatas.Length; ++i)
            {
                var pool = _editingCardPools[i];
                var selected = _selectedEditCardPools.Any(pack => TouhouCardEngine.Shared.CardPoolReferenceHelper.CompareCardPool(pack, pool));
                var poolName = game.card.getCardPoolName(pool);
                var versionCount = _editingCardPools.Count(p => p.cardPoolId == pool.cardPoolId);
                if (versionCount >= 2)
                {
                    poolName = game.lang._(ROOM_CARD_POOL_VERSION_TEMPLATE, poolName, pool.version);
                }
                var spr = await game.card.loadCardPoolImage(pool);
                viewDatas[i] = new DeckListItemViewData()
                {
                    name = poolName,
                    image = spr,
                    selected = selected,
                    mode = DeckListItem.Mode.CanSelect
                };
            }
            var title = game.lang._(ROOM_TITLE_EDIT_CARD_POOLS);
            _ui.openAddCardPoolsPanel(viewDatas, title);
        }

        /// <summary>
        /// Leaves edit mode, clears the selection and rebuilds the view panel; that rebuild is not
        /// awaited.
        /// </summary>
        private void closeEditCardPoolsPanel()
        {
            _editingCardPools = null;
            _selectedEditCardPools?.Clear();
            viewRoomCardPools();
        }

        /// <summary>
        /// AI players have no client to press ready, so their flag is recomputed from isAbleToReady
        /// on every call; the buttons and list are redrawn after that.
        /// </summary>
        private void updatePlayerReadyStates()
        {
            foreach (var p in _currentRoomData.playerDataList.Where((p) => p.type == RoomPlayerType.AI))
            {
                p.setReady(isAbleToReady(p));
            }
            updateStartAndReadyButton();
            updatePlayerListUI();
        }

        /// <summary>
        /// The owner sees only the start button, enabled by isAbleToStartGame. Other players see
        /// ready while they could ready but have not, and cancel while they are ready.
        /// </summary>
        private void updateStartAndReadyButton()
        {
            if (_currentRoomData == null)
            {
                return;
            }
            if (isRoomOwner)
            {
                _ui.displayStartButton(true);
                _ui.displayReadyButton(false);
                _ui.displayCancelReadyButton(false);
                _ui.enableStartButton(isAbleToStartGame());
            }
            else
            {
                _ui.displayStartButton(false);
                var localPlayer = getLocalPlayerData();
                _ui.displayReadyButton(isAbleToReady(localPlayer) && !localPlayer.getReady());
                _ui.displayCancelReadyButton(localPlayer.getReady());
            }
        }

        /// <summary>
        /// Needs at least 2 players, a local player, meaning the owner here, who could ready, and
        /// every non-owner marked ready. For example, an owner plus an AI holding a valid, fully
        /// shared deck is enough.
        /// </summary>
        private bool isAbleToStartGame()
        {
            if (_currentRoomData.playerDataList.Count < 2)
            {
                return false;
            }
            else
            {
                if (!isAbleToReady(getLocalPlayerData()))
                {
                    return false;
                }
                return _currentRoomData.playerDataList.Where((p) => p.id != _currentRoomData.ownerId).All((p) => p.getReady());
            }
        }

        private bool isAbleToReady(RoomPlayerData player)
        {
            // While pools are still loading, nobody can ready up, and that includes AI players.
            // Before the room is first displayed there is no pool manager, so nothing is loading.
            if (cardPoolManager != null && cardPoolManager.state != PlayerLoadState.None)
            {
                return false;
            }
            // The deck must exist, pass isValidDeck, and use no resolvable pool that the room does
            // not share; pool ids missing locally are ignored here.
            var deck = player.getDeck();
            if (deck == null)
            {
                return false;
            }
            return isValidDeck(deck) && !HasNotSharedPools(getDeckCardPools(deck, out _), out _);
        }

        /// <summary>
        /// Rows follow playerDataList order, which the index-based row handlers depend on. The
        /// character name comes from the master card's skin in the room's pools, with a fallback
        /// text. Set-deck is offered only on AI rows and view-deck only on human rows with a deck.
        /// Remove appears only on non-owner rows, for the owner.
        /// </summary>
        private void updatePlayerListUI()
        {
            if (_currentRoomData == null)
            {
                return;
            }
            RoomPlayerItemViewData[] viewData = new RoomPlayerItemViewData[_currentRoomData.playerDataList.Count];
            for (int i = 0; i < viewData.Length; i++)
            {
                var data = _currentRoomData.playerDataList[i];
                var name = data.name;
                var deck = data.getDeck();
                string characterName = string.Empty;
                if (deck != null)
                {
                    var poolRef = getCardPoolReference(deck.masterCardRef.cardPoolId);
                    if (game.card.tryGetCardSkin(poolRef, deck.masterCardRef.defineId, out var skinData))
                    {
                        characterName = game.card.getCardName(poolRef, skinData);
                    }
                    else
                    {
                        characterName = game.langManager.getString("未知人物");
                    }
                }
                var loadState = data.getLoadState();
                var ready = data.getReady();
                var isAI = data.type == RoomPlayerType.AI;
                var isSetDeckAble = isAI;
                var isViewDeckAble = data.type == RoomPlayerType.Player && deck != null;
                var isRemoveAble = GetSelfID() == _currentRoomData.ownerId && !(data.id == _currentRoomData.ownerId);
                viewData[i] = new RoomPlayerItemViewData()
                {
                    name = name,
                    characterName = characterName,
                    loadState = loadState,
                    isReady = ready,
                    canViewDeck = isViewDeckAble,
                    canSetDeck = isSetDeckAble,
                    canRemove = isRemoveAble,
                    isAI = isAI
                };
            }
            _ui.updatePlayerList(viewData);
            // Adding AI players is offered only in local games, and only while the room is below
            // its maximum player count.
            _ui.displayAddAIButton(_currentRoomData.playerDataList.Count < _currentRoomData.maxPlayerCount && _isLocalGame);
        }

        /// <summary>
        /// Name and password can be edited only by the owner of a network room. Seed, shuffle,
        /// timeouts and player order can be edited by the owner in either mode. A password shows as
        /// asterisks when set, and a seed of 0 shows as empty.
        /// </summary>
        private void updateRoomProps()
        {
            var data = _currentRoomData;
            var randomSeed = RoomDataPropName.getRandomSeed(data);
            var isLocalGame = _isLocalGame;
            var roomOwnerSetEnable = isRoomOwner && !isLocalGame;
            var roomName = isLocalGame ? game.lang._(ROOM_LOCAL_GAME_NAME) : data.getRoomName();
            var password = string.IsNullOrEmpty(data.getRoomPassword()) ? "" : "******";
            var roomSeed = randomSeed == 0 ? "" : randomSeed.ToString();
            var shuffle = RoomDataPropName.getShuffle(data);
            var replaceTime = RoomDataPropName.getTimeoutForInitReplace(data).ToString();
            var turnTime = RoomDataPropName.getTimeoutForTurn(data).ToString();
            var disableRandomPlayerOrder = RoomDataPropName.getSortedPlayers(data) != null;
            var homebrew = RoomDataPropName.getGameRuleMode(data) == RoomDataPropName.GameRuleMode.HOMEBREW;
            var option = new RoomOptionsViewData()
            {
                roomName = roomName,
                roomNameEditable = roomOwnerSetEnable,
                password = password,
                passwordEditable = roomOwnerSetEnable,
                homebrew = homebrew,
                seed = roomSeed,
                seedEditable = isRoomOwner,
                shuffle = shuffle,
                shuffleEditable = isRoomOwner,
                initReplaceTime = replaceTime,
                initReplaceTimeEditable = isRoomOwner,
                turnTime = turnTime,
                turnTimeEditable = isRoomOwner,
                disableRandomPlayerOrder = disableRandomPlayerOrder,
                disableRandomPlayerOrderEditable = isRoomOwner
            };
            _ui.updateRoomProps(option);
        }

        /// <summary>
        /// Shows the room waiting blocker for the whole build and removes it in finally, even on
        /// early return or exception. First it loads every distinct pool used by any deck. In
        /// homebrew mode it asks the workshop which non-innate pools are uploaded; if that fails,
        /// it shows an error unless the failure was loss of authorization, and returns null. It
        /// then builds one item per deck, marking invalid or non-uploaded decks as banned.
        /// </summary>
        private async Task<DeckListItemViewData[]> loadSelectingDeckViewData()
        {
            startWaiting();
            try
            {
                var list = game.deck.getOrLoadDeckList();
                var viewData = new DeckListItemViewData[list.Count];
                var cachedPools = list.SelectMany((d) => getDeckCardPools(d, out _)).Distinct().ToArray();
                foreach (var pool in cachedPools)
                {
                    var poolRef = pool.GetReference();
                    await game.card.getOrLoadCardPool(poolRef);
                }
                bool homebrew = RoomDataPropName.getGameRuleMode(_currentRoomData) == RoomDataPropName.GameRuleMode.HOMEBREW;
                List<long> homebrewUploadedCardPools = new List<long>();
                if (homebrew)
                {
                    try
                    {
                        var uploadablePools = cachedPools.Select(p => p.cardPoolId).Where(p => !game.card.isInnateCardPool(p)).ToArray();
                        if (uploadablePools.Length > 0)
                        {
                            var workshopResults = await game.network.areCardPoolsUploadedToWorkshop(uploadablePools);
                            // The results line up with the ids by position: ids [3, 8] with
                            // results [false, true] keep only 8.
                            homebrewUploadedCardPools.AddRange(uploadablePools.Where((id, index) => workshopResults[index]));
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"检验私酿模式卡组的卡池时出现异常：{e}");
                        if (!checkUnauthorized(e))
                        {
                            var title = game.lang._("错误");
                            var text = game.lang._(ROOM_ERROR_CHECKING_HOMEBREW_DECK, e.Message);
                            game.ui.dialog.ShowConfirm(title, text);
                        }
                        return null;
                    }
                }

                for (int i = 0; i < viewData.Length; i++)
                {
                    var d = list[i];
                    var name = d.name;
                    var usingPools = getDeckCardPools(d, out _);
                    var poolRef = game.card.getLocalCardPoolReference(d.masterCardRef.cardPoolId);
                    var spr = await game.card.loadCardImage(poolRef, d.masterCardRef.defineId);
                    // Banned decks are also shown with the warning flag. hasPrivatePools
                    // separately marks decks that need pools the room does not share yet.
                    var isBanned = !isValidDeck(d);
                    if (homebrew && !isBanned)
                    {
                        // 私酿模式额外检查卡组卡池是否上传到了创意工坊
                        if (usingPools.Any((p) => !game.card.isInnateCardPool(p.cardPoolId) && !homebrewUploadedCardPools.Exists((id) => p.cardPoolId == id)))
                        {
                            isBanned = true;
                        }
                    }
                    viewData[i] = new DeckListItemViewData()
                    {
                        name = name,
                        image = spr,
                        isWarning = isBanned,
                        hasPrivatePools = HasNotSharedPools(usingPools, out _),
                        mode = DeckListItem.Mode.Default,
                        banned = isBanned
                    };
                }
                return viewData;
            }
            finally
            {
                endWaiting();
            }
        }

        /// <summary>
        /// A null build result, which happens when the homebrew check fails, shows nothing and
        /// caches nothing, so the next open tries again.
        /// </summary>
        private async Task displaySelectDeckPanel()
        {
            var viewData = _deckViewDataCache;
            if (viewData == null)
            {
                viewData = await loadSelectingDeckViewData();
            }
            if (viewData == null)
            {
                return;
            }
            _ui.displayDeckSelectPanel(viewData);
            _deckViewDataCache = viewData;
        }

        /// <summary>
        /// Lists the missing dependencies with their versions, up to ten names.
        /// </summary>
        private void ShowDependencyMissingDialog(CardPoolInfoPack[] missingDeps)
        {
            var message = game.lang._(ROOM_CARD_POOL_MODIFY_FAILED);
            var poolsStr = game.lang._(ROOM_CARD_POOL_DEPENDENCY_MISSING, PoolsToString(missingDeps, true));
            game.ui.dialog.ShowConfirm(message, poolsStr);
        }

        /// <summary>
        /// 如果弹出对话框，则选择是否添加失败
        /// </summary>
        /// <param name="conflictPools"></param>
        /// <param name="addingPools"></param>
        /// <returns></returns>
        private async Task<bool> ShowRoomConflictDialogsAsync(List<(CardPoolInfoPack, CardPoolInfoPack)> conflictPools, List<CardPoolInfoPack> addingPools)
        {
            // Handles conflicts from the front and removes each one, so the list is consumed.
            // Cancel returns false at once and leaves any earlier choices in addingPools; callers
            // do not apply anything in that case. -1 keeps the room's version (Item1), and 1 takes
            // the incoming one (Item2).
            while (conflictPools.Count > 0)
            {
                var pools = conflictPools[0];
                var useIndex = await ShowRoomConflictDialogAsync(pools);
                if (useIndex == 0)
                {
                    return false;
                }
                if (useIndex < 0)
                {
                    addingPools.Add(pools.Item1);
                }
                else
                {
                    addingPools.Add(pools.Item2);
                }
                conflictPools.RemoveAt(0);
            }
            return true;
        }

        /// <summary>
        /// 返回-1表示使用第一个；返回0表示取消；返回1表示使用第二个
        /// </summary>
        /// <param name="pools"></param>
        /// <returns></returns>
        private async Task<int> ShowRoomConflictDialogAsync((CardPoolInfoPack first, CardPoolInfoPack second) pools)
        {
            var first = pools.first;
            var second = pools.second;
            var poolName = game.card.getCardPoolName(first);
            var title = game.lang._(ROOM_CARD_POOLS_CONFLICTED_TITLE);
            var cont = game.lang._(ROOM_CARD_POOLS_CONFLICTED, poolName, second.version, first.version);
            var opts = new string[]{
                game.lang._(ROOM_CARD_POOLS_USE_POOL_BUTTON, first.version),
                game.lang._("取消"),
                game.lang._(ROOM_CARD_POOLS_USE_POOL_BUTTON, second.version),
            };
            // The buttons are ordered first version, cancel, second version, so option 0, 1, 2
            // maps to -1, 0, 1. Any other index the dialog returns is treated as cancel.
            switch (await game.ui.dialog.ShowOptionsAsync(title, cont, opts))
            {
                case 0:
                    return -1;
                case 1:
                    return 0;
                case 2:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// 退出房间
        /// </summary>
        private void quitRoomLogic()
        {
            // Local room state and the deck cache are cleared before the network call, so they are
            // gone even if leaving fails and the error is only logged. A running pool plan is then
            // cancelled.
            _currentRoomData = null;
            _deckViewDataCache = null;
            try
            {
                game.network.logic.QuitRoom();
            }
            catch (Exception e)
            {
                Debug.LogError($"退出房间时出现异常：{e}");
            }
            if (cardPoolManager != null && cardPoolManager.running)
            {
                cardPoolManager.Cancel();
            }
        }

        /// <summary>
        /// 检验异常是否为未授权，若是未授权则退出房间，显示消息框
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool checkUnauthorized(Exception e)
        {
            // When the network layer says the exception means loss of authorization, this leaves
            // the room, returns to the menu, clears user info and shows the unauthorized dialog.
            // It returns true so that callers such as loadSelectingDeckViewData skip their own
            // error dialog.
            if (game.network.checkExceptionUnauthorized(e))
            {
                quitRoomLogic();
                _ui.gameObject.SetActive(false);
                scene.menu.display();
                scene.menu.clearUserInfo();
                scene.menu.showUnauthorizedDialog();
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断卡组卡牌是否合法
        /// </summary>
        /// <param name="deck"></param>
        /// <returns></returns>
        private bool isValidDeck(Deck deck)
        {
            // Local games use the offline rule and network games the online one. Homebrew rooms
            // also allow at most 5 custom card references, so a deck with 6 is invalid.
            bool cardsInGuild;
            if (_isLocalGame)
            {
                cardsInGuild = game.deck.isValidDeck(deck);
            }
            else
            {
                cardsInGuild = game.deck.isValidDeckForOnlineGame(deck);
            }
            if (!cardsInGuild)
            {
                return false;
            }
            if (RoomDataPropName.getGameRuleMode(_currentRoomData) == RoomDataPropName.GameRuleMode.HOMEBREW)
            {
                if (game.deck.getCustomCardRefs(deck).Length > 5)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Paired with endWaiting for the same WaitingTask.Room; loadSelectingDeckViewData calls
        /// endWaiting in a finally so the blocker is always released.
        /// </summary>
        private void startWaiting()
        {
            scene.waitingBlocker.addWaitingTask(WaitingTask.Room);
        }

        private void endWaiting()
        {
            scene.waitingBlocker.removeWaitingTask(WaitingTask.Room);
        }

        /// <summary>
        /// Compares the local player's id with the room's ownerId, so it needs a current room;
        /// isAbleToStartGame and updateRoomProps build on this check.
        /// </summary>
        private bool isRoomOwner
        {
            get
            {
                return GetSelfID() == _currentRoomData.ownerId;
            }
        }
    }
}
