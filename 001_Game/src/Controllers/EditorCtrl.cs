/*
 * Runs the card-pool editor screen. It lists local card pools, opens one in an edit panel, tracks
 * which pools have unsaved changes, and stacks card, buff, action and rule sub-editors on top of
 * that panel. display either rebuilds the pool list or loads a pool and makes it current.
 * setCurrentCardPool stores a CardPoolInfo built from the pool's info in _cardPoolInfoClones, and
 * name, image and dependency edits are written to that stored info. Each open sub-editor's object
 * is pushed on _displayObjectStack with a cached working page, and closeCurrentEditor returns to
 * the one beneath. Saving first checks for dependency cycles, invalid file-name characters and
 * obsolete nodes, while leaving a pool reloads it from its stored path.
 */
using Game;
using MukioI18n;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UI;
using UnityEngine;
using static MukioI18n.I18nUtility;

namespace Controllers
{
    /// <summary>
    /// Runs under MainSceneCtrl. Through scene it reaches the card, buff, action and rule editors,
    /// the pool select panels, card popups, the main menu and the waiting blocker.
    /// </summary>
    class EditorCtrl : GameObjectCtrl<MainSceneCtrl>
    {
        /// <summary>
        /// Each TranslateMsg constant holds source-language text that goes through game.lang._ or
        /// game.i18n._ when shown. The attribute argument is a note for translators, and {0}/{1}
        /// are filled by the calling code.
        /// </summary>
        [TranslateMsg("卡池编辑器/退出跨卡池编辑器/提示经典卡池被修改")]
        public const string EDITOR_TRY_TO_SAVE_STANDARD_CARDPOOL = "您对经典卡池进行了更改，但该卡池无法被修改。\n是否要离开该卡池？";
        [TranslateMsg("卡池编辑器/退出跨卡池编辑器/提示要求保存卡池（{0}是卡池名）")]
        public const string EDITOR_NEED_TO_SAVE_CARDPOOL = "您对卡池({0})进行了更改，是否要保存该卡池？";
        /// <summary>
        /// Filled by getTitleText: {0} is the editor name and {1} is the unsaved mark or an empty
        /// string. For example, name "X" with unsaved changes gives "· X* ·", and without them
        /// gives "· X ·".
        /// </summary>
        [TranslateMsg("编辑器/标题模板，{0}为编辑器名称，{1}为未保存标识（星号）")]
        public const string EDITOR_TITLE_TEMPLATE = "· {0}{1} ·";
        [TranslateMsg("编辑器/未保存标识（星号）")]
        public const string EDITOR_UNSAVED_MARK = "*";
        [TranslateMsg("卡池编辑器/标题")]
        public const string EDITOR_TITLE = "编辑器";
        [TranslateMsg]
        const string EXPORT_BEFORE_SAVE = "当前卡池含有未保存的修改，请在导出前保存修改";
        /// <summary>
        /// Fallback names that hasObsoleteNodes uses when an obsolete node's action or rule can no
        /// longer be found in the pool.
        /// </summary>
        [TranslateMsg]
        const string EDITOR_UNKNOWN_ACTION_NAME = "未知自定义动作";
        [TranslateMsg]
        const string EDITOR_UNKNOWN_RULE_NAME = "未知自定义规则";
        [TranslateMsg("尝试保存具有过时节点的卡池时的警告。（{0}：过时节点列表）")]
        const string EDITOR_WARNING_OBSOLETE_NODES_TEMPLATE = "以下内容包含过时的节点：\n{0}\n是否保存卡池？";
        /// <summary>
        /// {0} receives at most five pool names joined by commas, followed by an ellipsis when
        /// there are more (see showDependencyCycleDialog).
        /// </summary>
        [TranslateMsg("尝试设置循环卡池依赖时的警告。（{0}：过时节点列表）")]
        const string EDITOR_WARNING_CYCLE_DEPENDENCY = "以下卡池依赖包含对该卡池的依赖，会导致卡池循环依赖：\n{0}\n请取消该依赖后再试。";
        [TranslateMsg("卡池名称非法时的警告。")]
        const string EDITOR_WARNING_CARD_POOL_NAME_INVALID = "无法保存卡池：卡池名称中包含非法字符。";
        [TranslateMsg("{0}是路径")]
        const string EXPORT_SUCCESS = "卡池已导出至 {0}";
        [TranslateMsg]
        const string IMPORT_SUCCESS = "卡池已导入";

        /// <summary>
        /// Added after the names of _gameRuleLogicTypes in the add-rule menu, so its menu index
        /// equals _gameRuleLogicTypes.Length. onClickAddRuleItemCallback treats that index as the
        /// request to open the event-rule dialog.
        /// </summary>
        [TranslateMsg("卡池编辑器-创建规则选项")]
        public const string RULE_NAME_EVENT_LOGIC = "事件规则";

        [TranslateMsg("卡池编辑器-删除规则警告，{0}为规则的名字")]
        public const string EDITOR_WARNING_DELETE_RULE = "确定要删除自定义规则“{0}”？";

        [TranslateMsg("卡池编辑器-删除卡池依赖警告，{0}为卡池的名字+卡池版本")]
        public const string EDITOR_WARNING_DELETE_DEPENDENCY = "确定要删除卡池依赖“{0}”？";

        [TranslateMsg("卡池编辑器-选择卡池面板的标题")]
        public const string EDITOR_TITLE_SELECT_CARD_POOL = "选择卡池";
        /// <summary>
        /// Title shared by the add-dependency and replace-dependency select panels.
        /// </summary>
        public const string EDITOR_TITLE_SELECT_CARD_POOL_DEPENDENCY = "选择要添加的依赖卡池";

        /// <summary>
        /// Multi-select source for adding dependencies. Confirm passes the selection to
        /// setCardPoolDependencies and returns its result, which is false when a dependency cycle
        /// was found and nothing was changed.
        /// </summary>
        public class CardPoolSelectSourceDependency : CardPoolSelectSource
        {
            EditorCtrl _editor;
            public CardPoolSelectSourceDependency(EditorCtrl editor, IEnumerable<CardPoolReference> poolRef) 
                : base(poolRef)
            {
                _editor = editor;
            }

            public override bool Confirm()
                => _editor.setCardPoolDependencies(_selectedCardPools);
        }

        /// <summary>
        /// Single-select source that replaces one existing dependency. Confirm casts the selection
        /// to CardPoolReference and passes the first item to replaceCardPoolDependency, returning
        /// its cycle-check result.
        /// </summary>
        public class CardPoolSelectSourceReplace : CardPoolSelectSource
        {
            EditorCtrl _editor;
            /// <summary>
            /// Position in the current pool's dependencyRefs array that the chosen pool overwrites.
            /// </summary>
            int _index;
            public CardPoolSelectSourceReplace(EditorCtrl editor, int index, IEnumerable<CardPoolReference> poolRef)
                : base(poolRef)
            {
                _editor = editor;
                _index = index;
            }

            public override bool Confirm()
                => _editor.replaceCardPoolDependency(_index, _selectedCardPools.Cast<CardPoolReference>().First());
        }

        /// <summary>
        /// Editor panel view. Awake looks it up among child objects when it is not assigned and
        /// attaches every UI event handler to it.
        /// </summary>
        EditorPanel _ui;

        /// <summary>
        /// Pool ids shown in the pool list, in display order. Click indices from the list UI index
        /// into this list, so after any add or remove it must be rebuilt in step with
        /// updateCardPoolListUI.
        /// </summary>
        private List<long> _cardPoolIdList = new List<long>();
        /// <summary>
        /// Ids of pools with changes not yet written. Every add, remove or clear calls
        /// updateTitleText so the title's asterisk follows the current pool.
        /// </summary>
        private HashSet<long> _unsavedCardPools = new HashSet<long>();
        /// <summary>
        /// Editing infos, at most one per pool id; setCurrentCardPool adds one only when none
        /// exists. quitCardPool, a save that yields a different info, and clearCurrentCardPool
        /// remove entries. getCurrentCardPoolInfo reads only from here, so it returns null for a
        /// pool that was never made current.
        /// </summary>
        private List<CardPoolInfo> _cardPoolInfoClones = new List<CardPoolInfo>();
        /// <summary>
        /// Objects whose sub-editors are open; the top is the visible one. The same object may sit
        /// at several depths, which closeCurrentEditor checks before discarding a page.
        /// </summary>
        private Stack<CardPoolDisplayObject> _displayObjectStack = new Stack<CardPoolDisplayObject>();
        /// <summary>
        /// Cache of working pages for displayed objects, looked up with compare in getDisplayPage.
        /// Reopening a cached object reuses its page, so edits made in that page survive until it
        /// is removed.
        /// </summary>
        private List<CardPoolDisplayPage> _displayPagePool = new List<CardPoolDisplayPage>();
        /// <summary>
        /// Reference set by copyCard. updatePasteButton clears it once the referenced card can no
        /// longer be found.
        /// </summary>
        private DefineReference _copyingCard;
        /// <summary>
        /// First pool opened since the pool list was last shown, or -1.
        /// needToSaveCurrentCardPoolOnEditorClose never prompts for this pool when a sub-editor
        /// closes.
        /// </summary>
        private long _firstOpenedCardPoolId;

        /// <summary>
        /// Sub-editor now shown, or null. It is hidden before another one opens and when it closes.
        /// </summary>
        private CardPoolEditor _currentEditor;
        [SerializeField]
        private CardPoolViewPanelCtrl _cardPoolViewPanelCtrl;
        [SerializeField]
        private bool _hasUnsavedChanges;

        /// <summary>
        /// Rule kinds offered by the add-rule menu, in menu order. Menu index i creates a rule of
        /// _gameRuleLogicTypes[i], and the index one past the last opens the event-rule dialog.
        /// </summary>
        private static GameRuleLogicType[] _gameRuleLogicTypes = new GameRuleLogicType[]
        {
            GameRuleLogicType.EventLogic,
            GameRuleLogicType.EndGameCondition,
            GameRuleLogicType.ValidLocation,
            GameRuleLogicType.RemoveDeathObject,
        };

        /// <summary>
        /// Languages currently edited for the pool name and image. display resets both to "SOURCE"
        /// each time it opens a pool; the name language also follows the language dropdown, while
        /// the image language is set only in display.
        /// </summary>
        private string _curCardPoolNameLang;
        private string _curCardPoolImageLang;

        public string nodeClipboard { get; set; }

        /// <summary>
        /// With switchToView, it reloads the pool ids, clears every unsaved mark and shows the pool
        /// list. Otherwise it opens a pool in the edit panel: it loads the pool if asked, makes it
        /// current, then refreshes the image preview, events, rules, dependencies and paste button,
        /// and shows the pool's cards. A load failure shows the error dialog and returns before any
        /// UI changes. Because it is async void, callers cannot await it.
        /// </summary>
        public async void display(bool switchToView = true, int cardPoolIndex = -1, bool reloadCardPool = true)
        {
            if (switchToView)
            {
                loadCardPoolInfos();
                gameObject.SetActive(true);
                clearAllCardPoolsUnsaved();
                _firstOpenedCardPoolId = -1;
                await displayView();
            }
            else
            {
                // An out-of-range index, such as the -1 passed by closeCurrentEditor, keeps the
                // current pool id.
                var poolId = curCardPoolId;
                if (cardPoolIndex >= 0 && cardPoolIndex < _cardPoolIdList.Count)
                {
                    poolId = _cardPoolIdList[cardPoolIndex];
                }
                try
                {
                    startWaiting();
                    if (reloadCardPool)
                    {
                        // A pool with a known file path is loaded from that path only if it is not
                        // already loaded. Otherwise getOrLoadCardPool is asked by reference.
                        var poolRef = getLocalCardPoolRef(poolId);
                        game.card.getCardPoolInfo(poolRef);
                        var poolPath = game.card.getCardPoolPath(poolRef);
                        if (string.IsNullOrEmpty(poolPath))
                        {
                            await readCardPoolByIdAsync(poolRef);
                        }
                        else
                        {
                            await readCardPoolByPathAsync(poolPath);
                        }
                    }
                }
                catch (Exception e)
                {
                    game.card.showCardPoolLoadErrorDialog();
                    Debug.LogError(e);
                    return;
                }
                finally
                {
                    // Runs after both success and failure, so the blocker added by startWaiting is
                    // removed either way.
                    endWaiting();
                }

                // Every opened pool starts with name and image edits in the source language, and
                // the language dropdown is reset to index 0.
                _curCardPoolImageLang = "SOURCE";
                _curCardPoolNameLang = "SOURCE";
                _ui.setCardPoolNameLanguage(0);
                // getCardPoolInfo prefers the editing info over the local one. A pool reopened
                // after closing a sub-editor therefore keeps its pending name, image and
                // dependency edits.
                var poolInfo = getCardPoolInfo(poolId);
                await setCurrentCardPool(poolInfo);
                // Only the first pool opened after leaving the list is recorded; later calls, for
                // example from closeCurrentEditor, keep it.
                if (_firstOpenedCardPoolId < 0)
                {
                    _firstOpenedCardPoolId = poolId;
                }
                await updateCardPoolImageButton();

                // Must come after setCurrentCardPool, because updateAllEvents reads the current
                // environment and initEventNames uses the names it produces.
                updateAllEvents();
                _ui.initEventNames(eventTriggerTimeEditorNames);
                // Menu entries are the _gameRuleLogicTypes names followed by the event-rule entry,
                // matching the index split in onClickAddRuleItemCallback.
                var ruleNames = _gameRuleLogicTypes
                    .Select(t => game.editor.getRuleLogicTypeEditorName(t))
                    .Append(game.lang._(RULE_NAME_EVENT_LOGIC))
                    .ToArray();
                _ui.initRuleNames(ruleNames);
                updateUIRuleList();
                updateUIDependencyList();

                gameObject.SetActive(true);
                _ui.setCardPoolListActive(false);
                _ui.setEditCardPoolPanelActive(true);
                updatePasteButton();
                // The view panel gets only this pool's id and a filter that accepts every card.
                await _cardPoolViewPanelCtrl.display(new long[] { poolId }, null, null, c => true);
            }
        }

        /// <summary>
        /// Each open*Editor method wraps its define in a CardPoolDisplayObject and opens it on top
        /// of the editor stack through openEditorByObject.
        /// </summary>
        public Task openCardEditor(CardDefine cardDefine)
        {
            var infoData = new CardPoolDisplayObject(cardDefine);
            return openEditorByObject(infoData);
        }

        public Task openActionEditor(GeneratedActionDefine actionDefine)
        {
            var infoData = new CardPoolDisplayObject(actionDefine);
            return openEditorByObject(infoData);
        }

        public Task openBuffEditor(GeneratedBuffDefine buffDefine)
        {
            var infoData = new CardPoolDisplayObject(buffDefine);
            return openEditorByObject(infoData);
        }

        /// <summary>
        /// A rule display object carries its pool id separately, and getDisplayPage takes the
        /// page's pool id from it.
        /// </summary>
        public Task openRuleEditor(long cardPoolId, GeneratedRuleLogic ruleLogic)
        {
            var infoData = new CardPoolDisplayObject(cardPoolId, ruleLogic);
            return openEditorByObject(infoData);
        }

        /// <summary>
        /// Closes the top sub-editor. A save prompt appears only when
        /// needToSaveCurrentCardPoolOnEditorClose allows it; forceSave removes the cancel option
        /// from that prompt. With a prompt, the task completes before the user answers, and the
        /// close happens in the dialog callback.
        /// </summary>
        public async Task closeEditor(bool forceSave = false)
        {
            if (needToSaveCurrentCardPoolOnEditorClose())
            {
                showSaveCurrentCardPoolDialog(forceSave);
            }
            else
            {
                await closeCurrentEditor();
            }
        }

        /// <summary>
        /// Page for the top of the stack, built on demand by getDisplayPage. Null when no
        /// sub-editor is open.
        /// </summary>
        public CardPoolDisplayPage getCurrentDisplayPage()
        {
            if (_displayObjectStack.Count == 0)
            {
                return null;
            }
            var infoData = _displayObjectStack.Peek();
            return getDisplayPage(infoData);
        }

        public string getTitleText(bool unsaved, string title)
        {
            var mark = unsaved ? game.lang._(EDITOR_UNSAVED_MARK) : string.Empty;
            return game.lang._(EDITOR_TITLE_TEMPLATE, title, mark);
        }

        /// <summary>
        /// Called after every change to _unsavedCardPools, so the mark reflects only the current
        /// pool.
        /// </summary>
        private void updateTitleText()
        {
            _ui.setTitleText(getTitleText(isCurrentCardPoolUnsaved(), game.lang._(EDITOR_TITLE)));
        }

        /// <summary>
        /// Follows a card reference from a sub-editor. A null reference, or one whose define cannot
        /// be found in the current environment, creates a new card in the current pool, lets
        /// setPropAction prepare it, and opens it. An existing card is opened unless it is already
        /// the card on top of the stack. Because the lookup uses the environment, the target can
        /// belong to a dependency pool.
        /// </summary>
        public async Task openReferedCard(DefineReference defRef, Action<CardDefine> setPropAction)
        {
            var poolId = curCardPoolId;
            if (defRef == null)
            {
                await createNewCardAndOpen(setPropAction);
            }
            else
            {
                var cardPoolRef = getEnvCardPoolRef(defRef.cardPoolId);
                var targetDef = game.card.getCardDefine(cardPoolRef, defRef.defineId);
                if (targetDef == null)
                {
                    await createNewCardAndOpen(setPropAction);
                }
                else
                {
                    // -1 stands for no card on top, so any real define id counts as different when
                    // the top page is not a card or there is none.
                    if (defRef.cardPoolId != poolId || defRef.defineId != (getCurrentDisplayPage()?.displayObj?.cardDefine?.id ?? -1))
                    {
                        await openCardEditor(targetDef);
                    }
                }
            }
        }

        /// <summary>
        /// Drops every cached page whose object matches obj through compareObj, so the next open
        /// builds a new page.
        /// </summary>
        public void removeDisplayPageOfObject(object obj)
        {
            _displayPagePool.RemoveAll(p => p.displayObj.compareObj(obj));
        }

        /// <summary>
        /// Only the reference is kept. The define is looked up again at paste time, so a paste
        /// reflects the source card as it is then.
        /// </summary>
        public void copyCard(DefineReference defineRef)
        {
            _copyingCard = defineRef;
            updatePasteButton();
        }

        /// <summary>
        /// Filled by updateAllEvents. eventReferences and eventEditorNames start with an any-event
        /// entry, so their index i+1 matches define i. eventTriggerTimes and
        /// eventTriggerTimeEditorNames are parallel arrays without that entry.
        /// </summary>
        public EventTriggerTime[] eventTriggerTimes { get; private set; }
        public EventReference[] eventReferences { get; private set; }
        public string[] eventTriggerTimeEditorNames { get; private set; }
        public string[] eventEditorNames { get; private set; }

        /// <summary>
        /// Reads the events of the current environment, so it must run after a pool is made
        /// current. onConfirmCreateEventRuleCallback indexes eventTriggerTimes with the dialog's
        /// selection.
        /// </summary>
        public void updateAllEvents()
        {
            var cardPoolEnv = getCardPoolEnv();
            var allDefines = game.card.getAllEventDefines(false, cardPoolEnv);
            eventTriggerTimes = Game.EventDefineHelper.getEventTriggerTimes(allDefines);
            eventReferences = allDefines.Select(d => d.getReference()).Prepend(EventReference.ANY).ToArray();
            eventTriggerTimeEditorNames = eventTriggerTimes.Select(t => game.eventManager.translateEventTriggerTimeNameForEditor(t)).ToArray();
            eventEditorNames = allDefines.Select(d => game.eventManager.translateEventDefineNameForEditor(d)).Prepend(game.eventManager.getAnyEventDefineNameForEditor()).ToArray();
        }

        /// <summary>
        /// Marking an id that is already marked leaves the set unchanged, but the title is still
        /// refreshed.
        /// </summary>
        public void markCardPoolUnsaved(long cardPoolId)
        {
            _unsavedCardPools.Add(cardPoolId);
            updateTitleText();
        }

        public void clearCardPoolUnsaved(long cardPoolId)
        {
            _unsavedCardPools.Remove(cardPoolId);
            updateTitleText();
        }

        /// <summary>
        /// Used when entering or leaving the pool list and before deletions, where no pool's
        /// pending edits are kept.
        /// </summary>
        public void clearAllCardPoolsUnsaved()
        {
            _unsavedCardPools.Clear();
            updateTitleText();
        }

        public bool isCardPoolUnsaved(long cardPoolId)
        {
            return _unsavedCardPools.Contains(cardPoolId);
        }

        /// <summary>
        /// With no current pool (id -1) this is false unless -1 was marked.
        /// </summary>
        public bool isCurrentCardPoolUnsaved()
        {
            return isCardPoolUnsaved(curCardPoolId);
        }

        /// <summary>
        /// Attaches every UI and view-panel handler once; display and the dialogs rely on these
        /// being in place. _ui is used immediately, so it must be assigned or present as a child.
        /// </summary>
        protected void Awake()
        {
            if (_ui == null)
            {
                _ui = GetComponentInChildren<EditorPanel>();
            }
            // The dropdown is filled in getLanguagesWithSource order, and
            // onCardPoolNameInputFieldLanguageChanged maps indices back through the same list.
            _ui.initLanguages(game.lang.getLanguagesWithSource().Select(lang => game.lang.getLanguageShortCode(lang)).ToArray());
            _ui.onClickReturnButton += onClickReturnButton;
            _ui.onClickAddCardPoolButton += onClickAddCardPoolButton;
            _ui.onClickCardPoolListItem += onClickCardPoolListItem;
            _ui.onClickCardPoolListItemDeleteButton += onClickDeleteCardPoolButton;

            _ui.onClickImportCardPoolButton += onClickImportCardPoolButton;
            _ui.onClickSaveCardPoolButton += onClickSaveCardPoolButton;
            _ui.onClickReturnToCardPoolViewButton += onClickReturnToCardPoolViewButton;
            _ui.onClickDeleteCurCardPoolButton += onClickDeleteCurCardPoolButton;
            _ui.onClickEditCardPoolImageButton += onClickEditCardPoolImageButtonCallback;
            _ui.onCardPoolNameInputFieldValueChanged += onCardPoolNameInputFieldValueChanged;
            _ui.onCardPoolNameInputFieldLanguageChanged += onCardPoolNameInputFieldLanguageChanged;

            _ui.onClickNewCardButton += onClickNewCardButton;
            _ui.onClickPasteCardButton += onClickPasteCardButton;
            _ui.onClickExportCardPoolButton += onClickExportCardPoolButton;

            _ui.onClickAddRuleItem += onClickAddRuleItemCallback;
            _ui.onClickRuleItem += onClickRuleItemCallback;
            _ui.onClickRemoveRuleItem += onClickRemoveRuleItemCallback;
            _ui.onConfrimCreateEventRule += onConfirmCreateEventRuleCallback;

            _ui.onClickAddCardPoolDepButton += onClickAddCardPoolDepButtonCallback;
            _ui.onClickRemoveCardPoolDepButton += onClickRemoveCardPoolDepButtonCallback;
            _ui.onClickReplaceCardPoolDepButton += onClickReplaceCardPoolDepButtonCallback;
            _ui.onClickUpdateCardPoolDepsButton += onClickUpdateCardPoolDepsButtonCallback;

            _cardPoolViewPanelCtrl.onClickCard += onClickCard;
            // Hovering a card shows a popup for that card, and leaving it removes the popup.
            _cardPoolViewPanelCtrl.onCardHoverEnter += (item, def) => scene.addLocalCardPopup(item.card, def);
            _cardPoolViewPanelCtrl.onCardHoverExit += (item, def) => scene.removeCardPopup(item.card);
            _cardPoolViewPanelCtrl.onUpdateCardListItem += onUpdateCardListItem;
        }

        /// <summary>
        /// An unsaved current pool asks to save first. With no current pool (id -1), the editor
        /// panel is hidden and the main menu shown. Otherwise it goes back to the pool list.
        /// </summary>
        private async void onClickReturnButton()
        {
            if (isCurrentCardPoolUnsaved())
            {
                askSaveAndReturn();
            }
            else if (curCardPoolId < 0)
            {
                _ui.gameObject.SetActive(false);
                scene.menu.display();
            }
            else
            {
                await returnToView();
            }
        }

        private void onClickCardPoolListItem(int index)
        {
            display(false, index);
        }

        /// <summary>
        /// index is the list position at click time. Innate pools are refused. After confirmation,
        /// all unsaved marks are cleared, the pool is removed through game.card, its id is removed
        /// at the same index, and the list UI is rebuilt so indices stay aligned.
        /// </summary>
        private void onClickDeleteCardPoolButton(int index)
        {
            var cardPoolId = _cardPoolIdList[index];
            if (game.card.isInnateCardPool(cardPoolId))
            {
                game.ui.dialog.ShowConfirm(game.i18n._("非法操作"), game.i18n._("你不能删除标准卡池"), null);
                return;
            }
            game.ui.dialog.ShowQuestion(game.i18n._("警告"), game.i18n._("你是否要删除这个卡池？"), async () =>
            {
                clearAllCardPoolsUnsaved();
                var cardPoolRef = getLocalCardPoolRef(cardPoolId);
                game.card.removeCardPool(cardPoolRef);
                _cardPoolIdList.RemoveAt(index);
                await updateCardPoolListUI();
            });
        }

        private void onUpdateCardListItem(int index, EditorCardListItem item)
        {
            //编辑界面中不需要显示次数。
            item.hideCount();
        }

        /// <summary>
        /// Creates a pool, makes it current, and marks it unsaved so returning from it asks to
        /// save. Its id is appended to the list and the pool is opened in the edit panel at that
        /// position.
        /// </summary>
        private async void onClickAddCardPoolButton()
        {
            game.card.createCardPool(out CardPoolInfo newPoolInfo, out CardPool newPool);

            await setCurrentCardPool(newPoolInfo);

            markCardPoolUnsaved(curCardPoolId);
            _cardPoolIdList.Add(curCardPoolId);
            display(false, _cardPoolIdList.IndexOf(curCardPoolId));
        }

        private async void onClickCard(CardDefine cardDefine)
        {
            await openCardEditor(cardDefine);
        }

        private async void onClickNewCardButton()
        {
            createCard(out var newCardDefine, out var skin);
            await openCardEditor(newCardDefine);
        }

        /// <summary>
        /// Does nothing when nothing was copied or the copied card cannot be found in its local
        /// pool. The paste itself runs as a coroutine.
        /// </summary>
        private void onClickPasteCardButton()
        {
            if (_copyingCard == null)
            {
                return;
            }
            var cardPoolRef = getLocalCardPoolRef(_copyingCard.cardPoolId);
            var originCardDefine = game.card.getCardDefine(cardPoolRef, _copyingCard.defineId);
            if (originCardDefine == null)
            {
                return;
            }
            StartCoroutine(pasteCardCoroutine(originCardDefine));
        }

        private System.Collections.IEnumerator pasteCardCoroutine(CardDefine originCardDefine)
        {
            // The paste always goes into the current pool, whichever pool the copied card came
            // from, and that pool is marked unsaved before the define is added.
            var cardPoolId = getCurrentCardPoolRef().CardPoolID;
            markCardPoolUnsaved(cardPoolId);
            var newCardDefine = game.card.pasteCardDefine(cardPoolId, originCardDefine);
            // Yielding any non-instruction object waits one frame before the editor opens.
            yield return newCardDefine;
            openCardEditor(newCardDefine);
        }

        /// <summary>
        /// Saves the pool, reloads it from its path with loadCardPool, and reopens it through
        /// display so the edit panel shows the stored data. Any exception is logged and shown in a
        /// dialog, and the waiting blocker is removed in every case.
        /// </summary>
        private async void onClickSaveCardPoolButton()
        {
            try
            {
                startWaiting();
                await trySaveCardPool();
                var poolRef = game.card.getLocalCardPoolReference(curCardPoolId);
                var poolPath = game.card.getCardPoolPath(poolRef);
                await game.card.loadCardPool(poolPath, true);
                display(false, _cardPoolIdList.IndexOf(curCardPoolId));
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                game.ui.dialog.ShowConfirm(game.i18n._("错误"), ex.Message, null);
            }
            finally
            {
                endWaiting();
            }
        }

        /// <summary>
        /// Export is refused while the current pool has unsaved changes, so exported data matches
        /// what is stored. A null file name shows no message.
        /// </summary>
        private async void onClickExportCardPoolButton()
        {
            if (isCurrentCardPoolUnsaved())
            {
                game.ui.dialog.ShowConfirm(game.i18n._("提示"), game.i18n._(EXPORT_BEFORE_SAVE), null);
                return;
            }
            try
            {
                startWaiting();
                var fileName = await game.card.exportCardPool(getCurrentCardPoolInfo());
                if (fileName != null)
                {
                    game.ui.dialog.ShowConfirm(game.i18n._("提示"), game.i18n._(EXPORT_SUCCESS, fileName), null);
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                game.ui.dialog.ShowConfirm(game.i18n._("错误"), ex.Message, null);
            }
            finally
            {
                endWaiting();
            }
        }

        /// <summary>
        /// Only when importCardPool returns true are the success message shown, the id list
        /// reloaded and the list UI rebuilt.
        /// </summary>
        private async void onClickImportCardPoolButton()
        {
            try
            {
                startWaiting();
                if (await game.card.importCardPool())
                {
                    game.ui.dialog.ShowConfirm(game.i18n._("提示"), game.i18n._(IMPORT_SUCCESS), null);
                    loadCardPoolInfos();
                    await updateCardPoolListUI();
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                game.ui.dialog.ShowConfirm(game.i18n._("错误"), ex.Message, null);
            }
            finally
            {
                endWaiting();
            }
        }

        private async void onClickReturnToCardPoolViewButton()
        {
            await returnToView();
        }

        /// <summary>
        /// Same flow as deleting from the list, but for the current pool. Its index is found with
        /// IndexOf when the user confirms, and the editor then returns to the list view.
        /// </summary>
        private void onClickDeleteCurCardPoolButton()
        {
            if (game.card.isInnateCardPool(curCardPoolId))
            {
                game.ui.dialog.ShowConfirm(game.i18n._("非法操作"), game.i18n._("你不能删除标准卡池"), null);
                return;
            }
            game.ui.dialog.ShowQuestion(game.i18n._("警告"), game.langManager.getString("你是否要删除这个卡池？"), async () =>
            {
                clearAllCardPoolsUnsaved();
                var poolId = curCardPoolId;
                var cardPoolRef = getCurrentCardPoolRef();
                game.card.removeCardPool(cardPoolRef);
                var index = _cardPoolIdList.IndexOf(poolId);
                _cardPoolIdList.RemoveAt(index);
                await updateCardPoolListUI();
                await returnToView();
            });
        }

        /// <summary>
        /// Asks for an external image at 512 by 512. A null sprite, for example when the user
        /// cancels, changes nothing. Otherwise the image path for _curCardPoolImageLang is set on
        /// the editing info and the pool is marked unsaved.
        /// </summary>
        private async void onClickEditCardPoolImageButtonCallback()
        {
            var sprite = await game.card.selectExternalImage(512, 512);
            if (sprite != null)
            {
                markCardPoolUnsaved(curCardPoolId);
                var poolInfo = getCurrentCardPoolInfo();
                game.card.setCardPoolImagePath(poolInfo, _curCardPoolImageLang, game.card.getResourcePath(sprite));
                await updateCardPoolImageButton();
            }
        }

        /// <summary>
        /// Every value change marks the pool unsaved, writes the name for the current name language
        /// onto the editing info, and refreshes the preview.
        /// </summary>
        private async void onCardPoolNameInputFieldValueChanged(string value)
        {
            markCardPoolUnsaved(curCardPoolId);
            var poolInfo = getCurrentCardPoolInfo();
            game.card.setCardPoolName(poolInfo, _curCardPoolNameLang, value);
            await updateCardPoolImageButton();
        }

        /// <summary>
        /// Only switches which language later name edits and the preview use; nothing is marked
        /// unsaved.
        /// </summary>
        private async void onCardPoolNameInputFieldLanguageChanged(int index)
        {
            _curCardPoolNameLang = game.lang.getLanguagesWithSource()[index];
            await updateCardPoolImageButton();
        }

        /// <summary>
        /// Indices below _gameRuleLogicTypes.Length create a rule of that type, named after it, add
        /// it to the current pool and open its editor. The one extra index opens the event-rule
        /// dialog, which continues in onConfirmCreateEventRuleCallback. With four types, index 2
        /// creates a ValidLocation rule and index 4 opens the dialog.
        /// </summary>
        private void onClickAddRuleItemCallback(int index)
        {
            if (index < _gameRuleLogicTypes.Length)
            {
                markCardPoolUnsaved(curCardPoolId);
                var type = _gameRuleLogicTypes[index];
                var newRule = game.card.createRuleGameLogic(curCardPoolId, type);
                newRule.name = game.editor.getRuleLogicTypeEditorName(type);
                game.card.addRuleLogic(curCardPoolId, newRule);
                openRuleEditor(curCardPoolId, newRule);
            }
            else
            {
                _ui.openCreateEventRuleDialog();
            }
        }

        /// <summary>
        /// index is a position in getRuleLogics(), which has the same order updateUIRuleList used
        /// for the list.
        /// </summary>
        private void onClickRuleItemCallback(int index)
        {
            var rules = getRuleLogics();
            var rule = rules[index];
            openRuleEditor(curCardPoolId, rule);
        }

        /// <summary>
        /// The rule object is captured before the question is shown, so a confirmed removal targets
        /// that object rather than whatever is at index later. It is removed directly from the
        /// current pool's ruleLogicList.
        /// </summary>
        private void onClickRemoveRuleItemCallback(int index)
        {
            var rules = getRuleLogics();
            var delRule = rules[index];
            var delName = delRule.name;
            var title = game.lang._("警告");
            var msg = game.lang._(EDITOR_WARNING_DELETE_RULE, delName);
            game.ui.dialog.ShowQuestion(title, msg, () =>
            {
                markCardPoolUnsaved(curCardPoolId);
                game.card.getCardPool(getCardPoolInfo(curCardPoolId)).ruleLogicList.Remove(delRule);
                updateUIRuleList();
            });
        }

        /// <summary>
        /// index refers to eventTriggerTimes, whose editor names filled the dialog in display.
        /// </summary>
        private void onConfirmCreateEventRuleCallback(int index)
        {
            markCardPoolUnsaved(curCardPoolId);
            var type = eventTriggerTimes[index];
            var newRule = game.card.createRuleEventLogic(curCardPoolId, type);
            newRule.name = game.eventManager.translateEventTriggerTimeNameForEditor(type);
            game.card.addRuleLogic(curCardPoolId, newRule);
            _ui.hideCreateEventRuleDialog();
            openRuleEditor(curCardPoolId, newRule);
        }

        /// <summary>
        /// Offers local pools except the current one and any pool already in dependencyRefs
        /// (matched with CompareCardPool); a null array counts as no dependencies. Confirming goes
        /// to setCardPoolDependencies through CardPoolSelectSourceDependency.
        /// </summary>
        private async void onClickAddCardPoolDepButtonCallback()
        {
            var curPoolRefs = getCurrentCardPoolInfo().dependencyRefs;
            var localCardPoolRefs = game.card.getLocalCardPoolInfos();
            var selectableRefs = localCardPoolRefs
                .Where(info =>
                {
                    if (info.cardPoolId == curCardPoolId)
                    {
                        return false;
                    }
                    if (curPoolRefs != null && curPoolRefs.Any(d => d.CompareCardPool(info)))
                    {
                        return false;
                    }
                    return true;
                })
                .Select(info => info.ToReference())
                .ToArray();
            var source = new CardPoolSelectSourceDependency(this, selectableRefs) { title = game.lang._(EDITOR_TITLE_SELECT_CARD_POOL_DEPENDENCY) };
            await scene.displayCardPoolMultiSelectPanel(source);
        }

        /// <summary>
        /// For the label, the local info is used when the exact referenced version is not found. On
        /// confirmation, dependencyRefs is replaced by a new array without the entry at index,
        /// built from the array captured at click time.
        /// </summary>
        private void onClickRemoveCardPoolDepButtonCallback(int index)
        {
            var poolInfo = getCurrentCardPoolInfo();
            var depRefs = poolInfo.dependencyRefs;
            if (depRefs == null)
            {
                return;
            }
            var cardPoolRef = depRefs[index];
            var depInfo = game.card.getCardPoolInfo(cardPoolRef);
            depInfo ??= getLocalCardPoolInfo(cardPoolRef.cardPoolId);
            var depName = game.card.getCardPoolName(depInfo);
            var title = game.lang._("警告");
            var depNameVer = game.lang._("{0}（版本{1}）", depName, cardPoolRef.version);
            var msg = game.lang._(EDITOR_WARNING_DELETE_DEPENDENCY, depNameVer);
            game.ui.dialog.ShowQuestion(title, msg, () =>
            {
                markCardPoolUnsaved(curCardPoolId);
                var updRefs = new List<CardPoolReference>();
                updRefs.AddRange(depRefs);
                updRefs.RemoveAt(index);
                poolInfo.dependencyRefs = updRefs.ToArray();
                updateUIDependencyList();
            });
        }

        /// <summary>
        /// Uses the same filter as adding, so the replacement can be neither the current pool nor
        /// any pool already depended on, including the one being replaced.
        /// </summary>
        private async void onClickReplaceCardPoolDepButtonCallback(int index)
        {
            var poolInfo = getCurrentCardPoolInfo();
            var depRefs = poolInfo.dependencyRefs;
            if (depRefs == null)
            {
                return;
            }
            var cardPoolRef = depRefs[index];
            var curPoolRefs = depRefs;
            var localCardPoolRefs = game.card.getLocalCardPoolInfos();
            var selectablePoolRefs = localCardPoolRefs
                .Where(info =>
                {
                    if (info.cardPoolId == curCardPoolId)
                    {
                        return false;
                    }
                    if (curPoolRefs != null && curPoolRefs.Any(d => d.CompareCardPool(info)))
                    {
                        return false;
                    }
                    return true;
                })
                .Select(info => info.ToReference())
                .ToArray();
            var source = new CardPoolSelectSourceReplace(this, index, selectablePoolRefs) { title = game.lang._(EDITOR_TITLE_SELECT_CARD_POOL_DEPENDENCY) };
            await scene.displayCardPoolSingleSelectPanel(source);
        }

        /// <summary>
        /// Acts only when some dependency lags behind its pool's current info. Those entries are
        /// rewritten to the latest reference and the pool is marked unsaved.
        /// </summary>
        private void onClickUpdateCardPoolDepsButtonCallback()
        {
            var updDepRefs = getUpdateableDependencies();
            if (updDepRefs.Length != 0)
            {
                markCardPoolUnsaved(curCardPoolId);
                updateDependencies(updDepRefs);
                updateUIDependencyList();
            }
        }

        /// <summary>
        /// Names are listed in getRuleLogics order, which the rule item indices from the UI depend
        /// on.
        /// </summary>
        private void updateUIRuleList()
        {
            var ruleLogics = getRuleLogics();
            var ruleLogicNames = new string[ruleLogics.Length];
            for (int i = 0; i < ruleLogicNames.Length; i++)
            {
                var ruleLogic = ruleLogics[i];
                ruleLogicNames[i] = ruleLogic.name;
            }
            _ui.updateRules(ruleLogicNames);
        }

        /// <summary>
        /// Rejects the whole selection when any existing or selected dependency leads back to this
        /// pool. Otherwise it appends the selection to the existing references, drops duplicates
        /// with Distinct using the references' own equality, marks the pool unsaved and refreshes
        /// the list. Returns whether the change was applied.
        /// </summary>
        private bool setCardPoolDependencies(IEnumerable<ICardPoolReference> selected)
        {
            if (checkDependencyCycle(selected, out var cyclePools))
            {
                showDependencyCycleDialog(cyclePools);
                return false;
            }
            var poolInfo = getCurrentCardPoolInfo();
            var depRefs = poolInfo.dependencyRefs;
            var updRefs = (poolInfo.dependencyRefs ?? Array.Empty<CardPoolReference>())
                .Concat(selected.Select(s => s.ToReference()))
                .Distinct()
                .ToArray();
            poolInfo.dependencyRefs = updRefs;
            markCardPoolUnsaved(curCardPoolId);
            updateUIDependencyList();
            return true;
        }

        /// <summary>
        /// Checks only newRef for a cycle. The slot in dependencyRefs is overwritten in place, and
        /// then the pool's replaceReference is called with the old and new reference.
        /// </summary>
        private bool replaceCardPoolDependency(int index, CardPoolReference newRef)
        {
            if (checkDependencyCycle(new[] { newRef }, out var cyclePools))
            {
                showDependencyCycleDialog(cyclePools);
                return false;
            }
            var poolInfo = getCurrentCardPoolInfo();
            var oldRef = poolInfo.dependencyRefs[index];
            // First update reference data
            poolInfo.dependencyRefs[index] = newRef;
            // Second update reference usage
            var pool = game.card.getCardPool(poolInfo);
            pool.replaceReference(oldRef, newRef);
            markCardPoolUnsaved(curCardPoolId);
            updateUIDependencyList();
            return true;
        }

        /// <summary>
        /// Returns dependencies whose version differs from the editTime of the pool's current info;
        /// pools that cannot be found are skipped. For example, a reference with version 100 to a
        /// pool whose info now has editTime 120 is returned, while one with version 120 is not. An
        /// empty array means there is nothing to update.
        /// </summary>
        private ICardPoolReference[] getUpdateableDependencies()
        {
            var poolInfo = getCurrentCardPoolInfo();
            if (poolInfo == null)
            {
                return Array.Empty<ICardPoolReference>();
            }
            var depRefs = poolInfo.dependencyRefs;
            if (depRefs == null)
            {
                return Array.Empty<ICardPoolReference>();
            }
            var updDepRefs = depRefs
                .Where(depRef =>
                {
                    var depInfo = getCardPoolInfo(depRef.cardPoolId);
                    if (depInfo == null)
                    {
                        return false;
                    }
                    if (depInfo.editTime == depRef.version)
                    {
                        return false;
                    }
                    return true;
                })
                .ToArray();
            return updDepRefs;
        }

        /// <summary>
        /// Rebuilds the array in the same order. Each entry that matches one of depRefs through
        /// CompareCardPool becomes the reference of its pool's current info, and other entries are
        /// kept. A null array becomes an empty one.
        /// </summary>
        private void updateDependencies(ICardPoolReference[] depRefs)
        {
            var poolInfo = getCurrentCardPoolInfo();
            var oldDepRefs = poolInfo.dependencyRefs;
            var oldDepRefsLength = oldDepRefs?.Length ?? 0;
            var updDepRefs = new CardPoolReference[oldDepRefsLength];
            for (int i = 0; i < oldDepRefsLength; i++)
            {
                var oldDep = oldDepRefs[i];
                var updDep = oldDep;
                if (depRefs.Any(d => d.CompareCardPool(oldDep)))
                {
                    updDep = getCardPoolInfo(oldDep.cardPoolId).ToReference();
                }
                updDepRefs[i] = updDep;
            }
            poolInfo.dependencyRefs = updDepRefs;
        }

        /// <summary>
        /// Each label shows the pool name and the referenced version. If the exact reference cannot
        /// be resolved, the local pool's name is used and the entry is flagged for update. With no
        /// local pool either, it shows as unknown and is also flagged invalid. The auto-update
        /// button is enabled only when getUpdateableDependencies finds something.
        /// </summary>
        private void updateUIDependencyList()
        {
            var poolInfo = getCurrentCardPoolInfo();
            var depRefs = poolInfo.dependencyRefs;
            var depsN = depRefs != null ? depRefs.Length : 0;
            var depNameInfos = new (string name, bool versionNeedsUpdate, bool invalid)[depsN];
            for (int i = 0; i < depsN; i++)
            {
                var depRef = depRefs[i];
                var depInfo = game.card.getCardPoolInfo(depRef);
                if (depInfo != null)
                {
                    var depName = game.card.getCardPoolName(depInfo);
                    depNameInfos[i].name = game.lang._("·{0}（版本{1}）", depName, depRef.version);
                }
                else
                {
                    var locInfo = depRef != null ? game.card.getLocalCardPoolInfo(depRef.cardPoolId) : null;
                    if (locInfo != null)
                    {
                        var locName = game.card.getCardPoolName(locInfo);
                        depNameInfos[i].name = game.lang._("·{0}（版本{1}）", locName, depRef.version);
                    }
                    else
                    {
                        depNameInfos[i].name = game.lang._("未知卡池");
                        depNameInfos[i].invalid = true;
                    }
                    depNameInfos[i].versionNeedsUpdate = true;
                }
            }
            _ui.updateCardPoolDependencies(depNameInfos);
            var updDepRefs = getUpdateableDependencies();
            _ui.setAutoUpdateDepButtonInteractable(updDepRefs.Length != 0);
        }

        /// <summary>
        /// A dependency counts as cyclic when the pool ids that
        /// CardPoolHelper.GetCardPoolDependencies returns for it include the current pool's id.
        /// Existing references are checked together with addingDeps (null adds none), and every
        /// offending reference is returned in cycleDeps.
        /// </summary>
        private bool checkDependencyCycle(IEnumerable<ICardPoolReference> addingDeps, out ICardPoolReference[] cycleDeps)
        {
            var poolInfo = getCurrentCardPoolInfo();
            var allRefs = new List<ICardPoolReference>();
            var deps = poolInfo.dependencyRefs;
            if (deps != null)
            {
                allRefs.AddRange(deps);
            }
            if (addingDeps != null)
            {
                allRefs.AddRange(addingDeps);
            }
            var cycleRefs = new List<ICardPoolReference>();
            foreach (var dep in allRefs)
            {
                var chains = Game.CardPoolHelper.GetCardPoolDependencies(dep.CardPoolID, game.card);
                if (chains.Contains(poolInfo.cardPoolId))
                {
                    cycleRefs.Add(dep);
                }
            }
            cycleDeps = cycleRefs.ToArray();
            return cycleRefs.Count > 0;
        }

        /// <summary>
        /// Shows at most five names joined by commas and adds an ellipsis when there are more;
        /// seven cyclic pools show the first five followed by "...". Pools whose name cannot be
        /// resolved appear as unknown.
        /// </summary>
        private void showDependencyCycleDialog(ICardPoolReference[] cyclePools)
        {
            var title = game.lang._("错误");
            var depNames = cyclePools
                .Select(r => game.card.getCardPoolName(game.card.getCardPoolInfo(r)) ?? game.lang._("未知卡池"));
            var many = depNames.Count() > 5;
            var showPoolNames = string.Join(',', depNames.Take(5).ToArray());
            showPoolNames = many ? game.lang._("{0}...", showPoolNames) : showPoolNames;
            var msg = game.lang._(EDITOR_WARNING_CYCLE_DEPENDENCY, showPoolNames);
            game.ui.dialog.ShowConfirm(title, msg, null);
        }

        /// <summary> 检查当前卡池名称是否非法 </summary>
        private bool checkCardPoolNameInvalid()
        {
            // No editing info counts as a valid name.
            var poolInfo = getCurrentCardPoolInfo();
            if (poolInfo == null)
            {
                return false;
            }
            var poolNames = poolInfo.getLocalizedString(poolInfo.cardPoolNameKey);
            // A source name with no localized entry is the key itself.
            var translations = poolNames?.getAllTranslations(true) ?? new[] { poolInfo.cardPoolNameKey };
            // Every translation, the source included, is checked. A character from
            // Path.GetInvalidFileNameChars() in any one of them makes the name invalid, and null
            // translations are ignored.
            return translations.Any(poolName => poolName != null
                && Path.GetInvalidFileNameChars().Intersect(poolName).Count() > 0);
        }

        private void showCardPoolNameInvalidDialog()
        {
            var title = game.lang._("错误");
            var msg = game.lang._(EDITOR_WARNING_CARD_POOL_NAME_INVALID);
            game.ui.dialog.ShowConfirm(title, msg, null);
        }

        /// <summary>
        /// Rebuilds the id list in the order of the local pool infos. An info whose id is already
        /// listed is skipped with a warning that gives the path of the pool holding that id, so
        /// each id appears once.
        /// </summary>
        private void loadCardPoolInfos()
        {
            _cardPoolIdList.Clear();
            foreach (var info in game.card.getLocalCardPoolInfos())
            {
                var poolId = info.cardPoolId;
                if (_cardPoolIdList.FindIndex(id => id == poolId) >= 0)
                {
                    var cardPoolRef = getLocalCardPoolRef(poolId);
                    var poolPath = game.card.getCardPoolPath(cardPoolRef);
                    Debug.LogWarning($"无法加载卡池{info}，因为{poolPath}拥有与其相同的Id{poolId}");
                    continue;
                }
                _cardPoolIdList.Add(poolId);
            }
        }

        /// <summary>
        /// Loads from the path only when no pool is loaded yet for the info found at that path, so
        /// an already loaded pool is kept as it is.
        /// </summary>
        private async Task readCardPoolByPathAsync(string path)
        {
            var poolInfo = game.card.getCardPoolInfo(path);
            if (!game.card.tryGetCardPool(poolInfo, out var _))
            {
                await game.card.loadLocalCardPool(path, true);
            }
        }

        private Task readCardPoolByIdAsync(ICardPoolReference cardPoolRef)
        {
            return game.card.getOrLoadCardPool(cardPoolRef, false);
        }

        /// <summary>
        /// Three choices. Save goes back to the list only after a successful save. Don't save goes
        /// back at once, and returnToView reloads the stored pool through quitCardPool. Cancel, or
        /// any other index, stays in the edit panel.
        /// </summary>
        private void askSaveAndReturn()
        {
            var options = new[] { game.lang._("保存"), game.lang._("不保存"), game.lang._("取消") };
            game.ui.dialog.ShowOptions(game.langManager.getString("警告"), game.langManager.getString("你有未保存的改动，是否先保存卡池再离开编辑界面？"), options, async (i) =>
            {
                switch (i)
                {
                    case 0:
                        await trySaveCardPool(async (bool save) =>
                        {
                            if (save)
                            {
                                await returnToView();
                            }
                        });
                        break;
                    case 1:
                        await returnToView();
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Returns without invoking onEndAction when the pool has no unsaved changes, has a
        /// dependency cycle, or has an invalid name; the last two show a dialog first. With
        /// obsolete nodes, it waits for the user's answer. It then saves under the waiting blocker,
        /// treats an exception as failure, and passes the result to onEndAction.
        /// </summary>
        private async Task trySaveCardPool(Action<bool> onEndAction = null)
        {
            if (!isCurrentCardPoolUnsaved())
            {
                return;
            }
            if (checkDependencyCycle(null, out var cyclePools))
            {
                showDependencyCycleDialog(cyclePools);
                return;
            }
            if (checkCardPoolNameInvalid())
            {
                showCardPoolNameInvalidDialog();
                return;
            }
            var save = true;
            if (hasObsoleteNodes(curCardPoolId, out var msg))
            {
                // The dialog's confirm and cancel callbacks complete this task with true or false,
                // so the answer can be awaited.
                var tcs = new TaskCompletionSource<bool>();
                var title = game.langManager.getString("警告");
                game.ui.dialog.ShowQuestion(title, msg, () => tcs.SetResult(true), () => tcs.SetResult(false));
                save = await tcs.Task;
            }
            if (save)
            {
                try
                {
                    startWaiting();
                    save = await saveCardPool();
                }
                catch (Exception ex)
                {
                    save = false;
                    Debug.LogException(ex);
                    game.ui.dialog.ShowConfirm(game.i18n._("错误"), ex.Message, null);
                }
                finally
                {
                    endWaiting();
                }
            }
            onEndAction?.Invoke(save);
        }

        /// <summary> 保存当前卡池数据至本地 </summary>
        private async Task<bool> saveCardPool()
        {
            // Returns false without saving when the current pool has no editing info.
            var info = getCurrentCardPoolInfo();
            if (info == null)
            {
                return false;
            }
            var (success, newInfo) = await game.card.saveCardPool(info);
            if (success)
            {
                // Equal info: only the unsaved mark is cleared and the environment reloaded. A
                // different info is loaded from its own path, the old id's cached pages and
                // editing info are dropped, the new id is made current with a reloaded
                // environment, and that id is appended to the list.
                if (newInfo.Equals(info))
                {
                    clearCardPoolUnsaved(curCardPoolId);
                    await game.editor.reloadCardPoolEnv(info);
                }
                else
                {
                    var cardPoolRef = newInfo.ToReference();
                    var newPoolPath = game.card.getCardPoolPath(cardPoolRef);
                    await game.card.loadLocalCardPoolInfoAsync(newPoolPath);
                    await game.card.loadLocalCardPool(newPoolPath, false);
                    _displayPagePool.RemoveAll(p => p.cardPoolId == curCardPoolId);
                    _cardPoolInfoClones.RemoveAll(c => c.cardPoolId == curCardPoolId);
                    clearCardPoolUnsaved(curCardPoolId);
                    game.editor.setCurrentCardPoolId(newInfo.cardPoolId);
                    await game.editor.reloadCardPoolEnv(newInfo);
                    _cardPoolIdList.Add(newInfo.cardPoolId);
                }
            }
            return success;
        }

        /// <summary>
        /// Names at most the first four graphs from getObsoleteNodeGraphs. Each is named by the
        /// first nonzero id in card, buff, action, rule order, with a fallback name when the item
        /// is missing; a graph with all four ids at zero adds no name. More than four graphs adds
        /// an ellipsis. Returns false with a null desc when the pool is not loaded or nothing is
        /// obsolete.
        /// </summary>
        private bool hasObsoleteNodes(long cardPoolId, out string desc)
        {
            var cardPoolRef = getEnvCardPoolRef(cardPoolId);
            if (!game.card.tryGetCardPool(cardPoolRef, out var cardPool))
            {
                desc = null;
                return false;
            }

            var obsoleteNodeHints = game.card.getObsoleteNodeGraphs(cardPool);
            if (obsoleteNodeHints.Length == 0)
            {
                desc = null;
                return false;
            }
            var names = new List<string>();
            // With six hints, only hints 0 to 3 are named, and the list then gets "..." because
            // the count exceeds four.
            for (int i = 0; i < Math.Min(obsoleteNodeHints.Length, 4); i++)
            {
                var oldNode = obsoleteNodeHints[i];
                if (oldNode.cardId != 0)
                {
                    var name = game.card.getCardName(cardPoolRef, oldNode.cardId);
                    names.Add(name ?? "未知卡牌");
                }
                else if (oldNode.buffId != 0)
                {
                    string name = null;
                    // The buff name is read only after tryGetBuffDefine confirms the buff exists;
                    // otherwise the fallback name is used.
                    if (game.card.tryGetBuffDefine(cardPoolRef, oldNode.buffId, out var _))
                    {
                        name = game.card.getBuffName(cardPoolRef, oldNode.buffId);
                    }
                    names.Add(name ?? "未知增益");
                }
                else if (oldNode.actionId != 0)
                {
                    var name = game.card.getActionDefine(cardPoolRef, oldNode.actionId)?.editorName ?? EDITOR_UNKNOWN_ACTION_NAME;
                    names.Add(name);
                }
                else if (oldNode.ruleId != 0)
                {
                    var name = game.card.getRuleLogic(cardPoolRef, oldNode.ruleId)?.name ?? EDITOR_UNKNOWN_RULE_NAME;
                    names.Add(name);
                }
            }
            var cardNames = string.Join(",", names);
            if (obsoleteNodeHints.Length > 4)
            {
                cardNames = game.lang._("{0}...", cardNames);
            }
            desc = game.lang._(EDITOR_WARNING_OBSOLETE_NODES_TEMPLATE, cardNames);
            return true;
        }

        /// <summary> 退出编辑界面返回卡池视图 </summary>
        private async Task returnToView()
        {
            // Order matters: quitCardPool needs the current pool id and its unsaved mark, and both
            // are erased by the clear calls that follow.
            await quitCardPool();
            clearAllCardPoolsUnsaved();
            clearCurrentCardPool();
            _firstOpenedCardPoolId = -1;
            await displayView();
        }

        /// <summary>
        /// Leaves the current pool without keeping its edits. A pool still being created is
        /// deleted, and all infos and the id list are reloaded. An existing pool with unsaved
        /// changes is reloaded from its stored path. In both cases its cached pages and editing
        /// info are dropped and its unsaved mark is cleared.
        /// </summary>
        private async Task quitCardPool()
        {
            var cardPoolId = curCardPoolId;
            if (game.card.isCreatingCardPool(cardPoolId))
            {
                game.card.deleteCreatingCardPool();
                await game.card.loadAllCardPoolInfosAsync();
                loadCardPoolInfos();
            }
            else if (isCurrentCardPoolUnsaved())
            {
                var cardPoolRef = game.card.getLocalCardPoolReference(cardPoolId);
                var poolPath = game.card.getCardPoolPath(cardPoolRef);
                await game.card.loadLocalCardPoolInfoAsync(poolPath);
                await game.card.loadLocalCardPool(poolPath, false);
            }
            _displayPagePool.RemoveAll(p => p.cardPoolId == cardPoolId);
            _cardPoolInfoClones.RemoveAll(c => c.cardPoolId == cardPoolId);
            clearCardPoolUnsaved(curCardPoolId);
        }

        /// <summary>
        /// Shows the list panel and hides the edit panel. It waits for the view panel to hide, then
        /// rebuilds the list behind the list's waiting indicator.
        /// </summary>
        private async Task displayView()
        {
            _ui.setCardPoolListActive(true);
            _ui.setEditCardPoolPanelActive(false);
            await _cardPoolViewPanelCtrl.hide();

            startCardPoolListWaiting();
            await updateCardPoolListUI();
            endCardPoolListWaiting();
        }

        /// <summary>
        /// Builds one deletable entry per id in _cardPoolIdList order, loading the images one after
        /// another, so UI click indices match the id list.
        /// </summary>
        private async Task updateCardPoolListUI()
        {
            UI.DeckListItemViewData[] viewData = new UI.DeckListItemViewData[_cardPoolIdList.Count];
            for (int i = 0; i < viewData.Length; i++)
            {
                var cardPoolId = _cardPoolIdList[i];
                var poolInfo = getLocalCardPoolInfo(cardPoolId);
                var poolName = game.card.getCardPoolName(poolInfo);
                viewData[i] = new UI.DeckListItemViewData
                {
                    name = poolName,
                    image = await game.card.loadCardPoolImage(poolInfo),
                    mode = UI.DeckListItem.Mode.CanDelete
                };
            }
            _ui.updateCardPoolList(viewData);
        }

        /// <summary>
        /// Marks the current pool unsaved, then creates a card with its skin and adds both to that
        /// pool.
        /// </summary>
        private void createCard(out CardDefine newCardDefine, out CardSkinData skin)
        {
            var cardPoolRef = getCurrentCardPoolRef();
            var cardPoolId = cardPoolRef.CardPoolID;
            markCardPoolUnsaved(cardPoolId);
            game.card.createCard(cardPoolRef, out newCardDefine, out skin);
            game.card.addCard(cardPoolId, newCardDefine);
            game.card.addCardSkin(cardPoolId, skin);
        }

        /// <summary>
        /// setPropAction runs before the editor opens, so the editor shows the prepared values.
        /// </summary>
        private async Task createNewCardAndOpen(Action<CardDefine> setPropAction)
        {
            createCard(out var newCardDefine, out var skin);
            setPropAction?.Invoke(newCardDefine);
            await openCardEditor(newCardDefine);
        }

        /// <summary>
        /// Returns the cached page that matches infoData through compare. Otherwise it builds a
        /// page from the result of cloneCardDefine, cloneBuffDefine, cloneActionDefine or the
        /// rule's Clone, checked in that order, adds skins for cards and buffs, and caches it.
        /// Returns null when infoData holds none of the four.
        /// </summary>
        private CardPoolDisplayPage getDisplayPage(CardPoolDisplayObject infoData)
        {
            CardPoolDisplayPage target = null;
            target = _displayPagePool.FirstOrDefault(d => d.displayObj.compare(infoData));
            if (target == null)
            {
                var def = infoData.cardDefine;
                if (def != null)
                {
                    var newDef = game.card.cloneCardDefine(def);
                    var cardPoolRef = getEnvCardPoolRef(def.cardPoolId);
                    var skins = game.card.cloneCardSkins(cardPoolRef, infoData.cardDefine.id);
                    var newData = new CardPoolDisplayObject(newDef);
                    target = new CardPoolDisplayPage { cardPoolId = newDef.cardPoolId, displayObj = newData, skins = skins };
                    _displayPagePool.Add(target);
                }
                else
                {
                    var buffDef = infoData.buffDefine;
                    if (buffDef != null)
                    {
                        var newDef = game.card.cloneBuffDefine(buffDef);
                        var skins = game.card.cloneBuffSkins(buffDef);
                        var newData = new CardPoolDisplayObject(newDef);
                        target = new CardPoolDisplayPage { cardPoolId = newDef.cardPoolId, displayObj = newData, skins = skins };
                        _displayPagePool.Add(target);
                    }
                    else
                    {
                        var actionDef = infoData.actionDefine;
                        if (actionDef != null)
                        {
                            var newDef = game.card.cloneActionDefine(actionDef.cardPoolId, actionDef);
                            var newData = new CardPoolDisplayObject(newDef);
                            target = new CardPoolDisplayPage { cardPoolId = newDef.cardPoolId, displayObj = newData };
                            _displayPagePool.Add(target);
                        }
                        else
                        {
                            var ruleLogic = infoData.ruleLogic;
                            if (ruleLogic != null)
                            {
                                // The static default node definer is set to the local one before
                                // the rule is cloned.
                                ActionGraph.defaultNodeDefiner = game.card.getLocalNodeDefiner();
                                var newDef = ruleLogic.Clone();
                                var newData = new CardPoolDisplayObject(infoData.cardPoolId, newDef);
                                target = new CardPoolDisplayPage { cardPoolId = infoData.cardPoolId, displayObj = newData };
                                _displayPagePool.Add(target);
                            }
                        }
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Builds or fetches the page before pushing the object, hides the previous editor and the
        /// editor panel, then opens the matching sub-editor. Earlier objects stay on the stack for
        /// closeCurrentEditor to return to.
        /// </summary>
        private async Task openEditorByObject(CardPoolDisplayObject data)
        {
            var initPage = getDisplayPage(data);
            _displayObjectStack.Push(data);
            if (_currentEditor)
            {
                _currentEditor.hide();
            }
            _ui.gameObject.SetActive(false);
            _currentEditor = await openEditorByPage(initPage);
        }

        /// <summary>
        /// Picks the scene editor for the page's type and makes the page's pool current before
        /// showing it, so the environment follows the edited object's pool. An unknown type returns
        /// null and leaves the current pool as it was.
        /// </summary>
        private async Task<CardPoolEditor> openEditorByPage(CardPoolDisplayPage displayInfo)
        {
            CardPoolEditor editor = null;
            switch (displayInfo.displayObj.type)
            {
                case CardPoolDisplayObject.Type.Card:
                    editor = scene.cardEditor;
                    break;
                case CardPoolDisplayObject.Type.Buff:
                    editor = scene.buffEditor;
                    break;
                case CardPoolDisplayObject.Type.Action:
                    editor = scene.actionEditor;
                    break;
                case CardPoolDisplayObject.Type.RuleLogic:
                    editor = scene.ruleEditor;
                    break;
                default:
                    break;
            }
            if (editor != null)
            {
                var poolInfo = getCardPoolInfo(displayInfo.cardPoolId);
                await setCurrentCardPool(poolInfo);
                await editor.display(displayInfo);
            }
            return editor;
        }

        /// <summary>
        /// Sets the current id, adds an editing info built from poolInfo only when that id has none
        /// yet, so existing edits are kept, and reloads the environment with the info passed in.
        /// </summary>
        private async Task setCurrentCardPool(CardPoolInfo poolInfo)
        {
            game.editor.setCurrentCardPoolId(poolInfo.cardPoolId);
            if (!_cardPoolInfoClones.Exists(c => c.cardPoolId == poolInfo.cardPoolId))
            {
                _cardPoolInfoClones.Add(new CardPoolInfo(poolInfo));
            }
            await game.editor.reloadCardPoolEnv(poolInfo);
        }

        /// <summary>
        /// Resets to no current pool (-1), discards every editing info and clears the environment.
        /// </summary>
        private void clearCurrentCardPool()
        {
            game.editor.setCurrentCardPoolId(-1);
            _cardPoolInfoClones.Clear();
            game.editor.clearCardPoolEnv();
        }

        private ICardPoolReference[] getCardPoolEnv()
        {
            var cardPoolEnv = game.editor.getEnvCardPoolRefs();
            return cardPoolEnv;
        }

        private GeneratedRuleLogic[] getRuleLogics()
        {
            var cardPoolRef = getCurrentCardPoolRef();
            return game.card.getRuleLogics(cardPoolRef);
        }

        private ICardPoolReference getLocalCardPoolRef(long cardPoolId)
        {
            return game.card.getLocalCardPoolReference(cardPoolId);
        }

        /// <summary>
        /// Resolves the id among the getCardPoolEnv() references, whereas getLocalCardPoolRef asks
        /// for the local pool.
        /// </summary>
        private ICardPoolReference getEnvCardPoolRef(long cardPoolId)
        {
            var cardPoolRef = game.card.getCardPoolReferenceInEnv(cardPoolId, getCardPoolEnv());
            return cardPoolRef;
        }

        /// <summary>
        /// Requires an editing info for the current pool; getCurrentCardPoolInfo returns null
        /// without one.
        /// </summary>
        private ICardPoolReference getCurrentCardPoolRef()
        {
            return getCurrentCardPoolInfo().ToReference();
        }

        private CardPoolInfo getEditingCardPoolInfo(long cardPoolId)
        {
            var info = _cardPoolInfoClones.FirstOrDefault(c => c.cardPoolId == cardPoolId);
            return info;
        }

        private CardPoolInfo getLocalCardPoolInfo(long cardPoolId)
        {
            return game.card.getLocalCardPoolInfo(cardPoolId);
        }

        /// <summary>
        /// Editing info first, then the local info.
        /// </summary>
        private CardPoolInfo getCardPoolInfo(long cardPoolId)
        {
            return getEditingCardPoolInfo(cardPoolId)
                ?? getLocalCardPoolInfo(cardPoolId);
        }

        private CardPoolInfo getCurrentCardPoolInfo()
        {
            return getEditingCardPoolInfo(curCardPoolId);
        }

        /// <summary>
        /// -1 means no current pool, as set by clearCurrentCardPool.
        /// </summary>
        private long curCardPoolId { get { return game.editor.currentCardPoolId; } }

        /// <summary>
        /// Three variants. For an innate pool outside the Unity editor, the choice is to leave,
        /// reloading the pool and closing, or to stay. With forceSave, the choice is save or not
        /// save, and the editor closes either way; saving calls saveCardPool directly without the
        /// cycle, name and obsolete checks. Otherwise the choice is save, don't save or cancel, and
        /// save closes only when trySaveCardPool reports success.
        /// </summary>
        private void showSaveCurrentCardPoolDialog(bool forceSave)
        {
            var title = game.lang._("警告");
            var info = getCurrentCardPoolInfo();
            string desc = null;
            string[] selects = null;
            Action<int> onSelectAction = null;
            if (!Application.isEditor && game.card.isInnateCardPool(curCardPoolId))
            {
                desc = game.lang._(EDITOR_TRY_TO_SAVE_STANDARD_CARDPOOL);
                selects = new[] { game.lang._("确认"), game.lang._("取消") };
                onSelectAction = async (index) =>
                {
                    if (index == 0)
                    {
                        await quitCardPool();
                        await closeCurrentEditor();
                    }
                };
            }
            else
            {
                var poolName = game.card.getCardPoolName(info);
                desc = game.lang._(EDITOR_NEED_TO_SAVE_CARDPOOL, poolName);
                if (forceSave)
                {
                    selects = new[] { game.lang._("保存"), game.lang._("不保存") };
                    onSelectAction = async (index) =>
                    {
                        if (index == 0)
                        {
                            await saveCardPool();
                        }
                        await quitCardPool();
                        await closeCurrentEditor();
                    };
                }
                else
                {
                    selects = new[] { game.lang._("保存"), game.lang._("不保存"), game.lang._("取消") };
                    onSelectAction = async (index) =>
                    {
                        switch (index)
                        {
                            case 0:
                                await trySaveCardPool(async (bool success) =>
                                {
                                    if (success)
                                    {
                                        await quitCardPool();
                                        await closeCurrentEditor();
                                    }
                                });
                                break;
                            case 1:
                                await quitCardPool();
                                await closeCurrentEditor();
                                break;
                        }
                    };
                }
            }
            game.ui.dialog.ShowOptions(title, desc, selects, onSelectAction);
        }

        /// <summary>
        /// Expects an editor to be open. With more than one object on the stack, it pops the top,
        /// drops that object's page unless the object is still lower on the stack, and reopens the
        /// page beneath. With one or none, it clears the stack and page cache and returns to the
        /// current pool's edit panel through display(false, -1).
        /// </summary>
        private async Task closeCurrentEditor()
        {
            _currentEditor.hide();
            _currentEditor = null;
            if (_displayObjectStack.Count > 1)
            {
                var popedItem = _displayObjectStack.Pop();
                if (!_displayObjectStack.Contains(popedItem))
                {
                    removeDisplayPageOfObject(popedItem);
                }
                var topItem = _displayObjectStack.Peek();
                var displayInfo = getDisplayPage(topItem);
                _currentEditor = await openEditorByPage(displayInfo);
            }
            else
            {
                _displayObjectStack.Clear();
                _displayPagePool.Clear();
                display(false, -1);
            }
        }

        /// <summary>
        /// Prompts only for a pool that is not the first-opened one, is unsaved, and owns exactly
        /// one open editor on the stack. With the stack [card of pool A, card of pool B] and B
        /// unsaved, closing B's editor prompts; with two B editors it does not until the last one
        /// closes. Counting calls getDisplayPage, which may build and cache pages.
        /// </summary>
        private bool needToSaveCurrentCardPoolOnEditorClose()
        {
            if (curCardPoolId == _firstOpenedCardPoolId)
            {
                return false;
            }
            if (!isCardPoolUnsaved(curCardPoolId))
            {
                return false;
            }
            if (_displayObjectStack.Count <= 0)
            {
                return false;
            }
            var curEditorCount = _displayObjectStack.Count(obj => getDisplayPage(obj).cardPoolId == curCardPoolId);
            if (curEditorCount > 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Paste is enabled only while the copied card still resolves in its local pool. Otherwise
        /// the button is disabled and the copy is forgotten.
        /// </summary>
        private void updatePasteButton()
        {
            if (_copyingCard != null)
            {
                var cardPoolRef = getLocalCardPoolRef(_copyingCard.cardPoolId);
                var originCardDefine = game.card.getCardDefine(cardPoolRef, _copyingCard.defineId);
                if (originCardDefine != null)
                {
                    _ui.setPasteButtonInteractable(true);
                    return;
                }
            }
            _ui.setPasteButtonInteractable(false);
            _copyingCard = null;
        }


        /// <summary>
        /// Adds and removes the same WaitingTask.Editor entry; callers pair these calls in
        /// try/finally.
        /// </summary>
        private void startWaiting()
        {
            scene.waitingBlocker.addWaitingTask(WaitingTask.Editor);
        }

        private void endWaiting()
        {
            scene.waitingBlocker.removeWaitingTask(WaitingTask.Editor);
        }

        private void startCardPoolListWaiting()
        {
            _ui.setCardPoolListWaiting(true);
        }

        private void endCardPoolListWaiting()
        {
            _ui.setCardPoolListWaiting(false);
        }



        /// <summary>
        /// The preview uses the editing info with the current name and image languages, loading the
        /// image from the localized image path.
        /// </summary>
        private async Task updateCardPoolImageButton()
        {
            var poolInfo = getCurrentCardPoolInfo();
            var poolName = game.card.getLocalizedCardPoolName(poolInfo, _curCardPoolNameLang);
            var poolImage = await game.card.loadImage(poolInfo, game.card.getLocalizedCardPoolImagePath(poolInfo, _curCardPoolImageLang), true);
            _ui.updateCurCardPoolInfo(poolName, poolImage);
        }
    }
}
