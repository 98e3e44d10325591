/*
 * Drives the deck-building screen in two modes. Collection mode lists the saved decks, and build
 * mode edits one deck while a card pool panel shows the cards that can be added. display enters
 * collection mode and works out which master cards can start a new deck. Clicking a deck, choosing
 * a master or importing from the clipboard calls enterBuildMode, which makes that deck the shared
 * _deck that the drag handlers, save, export and tutorial code all read. A card moves in three
 * steps: a start event records the pointer, later drag events choose a horizontal or vertical
 * direction, and the end event tries to add the card when it is dropped over the deck list. Saving
 * writes _deck through game.deck and clears _isDeckChanged, upload and download swap deck strings
 * with the server, and the handlers advance a build tutorial that updateTutorialStep redraws.
 */
using Game;
using MessagePack;
using MukioI18n;
using NitoriNetwork.Common;
using NitoriNetwork.Common.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine.Shared;
using TouhouCardEngine.Shared.Controls;
using TouhouCardEngine.Shared.Enums;
using TouhouHeartstone;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityUIExtensions;

namespace Controllers
{
    /// <summary>
    /// 组卡部分的界面控制器
    /// </summary>
    class BuildCtrl : GameObjectCtrl<MainSceneCtrl>
    {
        /// <summary>
        /// The delete confirmation dialog formats this after translation, with the deck name as
        /// {0}.
        /// </summary>
        [TranslateMsg("{0} 为卡组名称")]
        private const string DECK_DELETE_CONFIRM_CONTENT = "你是否要删除卡组 {0}? 删除后将无法恢复。";

        /// <summary>
        /// Longest master name shown in build mode; enterBuildMode cuts longer names to this many
        /// characters and appends an ellipsis.
        /// </summary>
        public const int masterNameMaxLength = 8;

        private class CardPoolRuntimeData
        {
            public string path;
            public CardPoolInfo info;
            public bool isEnabled;

            public CardPoolRuntimeData(string path, CardPoolInfo info, bool isEnabled)
            {
                this.path = path;
                this.info = info;
                this.isEnabled = isEnabled;
            }
        }

        /// <summary>
        /// 界面逻辑类
        /// </summary>
        [SerializeField]
        private BuildCardPanel _ui;

        /// <summary>
        /// Card pool browser shown in both modes. Awake wires its hover, item update and drag
        /// events, and build mode displays it again with the deck's master reference.
        /// </summary>
        [SerializeField]
        private CardPoolViewPanelCtrl _cardPoolViewPanelCtrl;

        /// <summary>
        /// 只允许使用本地卡池中的卡
        /// </summary>
        [SerializeField]
        private bool _disableStandardCardPool;

        /// <summary>
        /// 当前编辑中的卡组
        /// </summary>
        [SerializeField]
        private Deck _deck;

        /// <summary>
        /// Set when tryAddCardToDeck adds a card, and cleared on entering either mode or after
        /// saveDeck. While it is set, the return and exit buttons ask before discarding.
        /// </summary>
        [SerializeField]
        private bool _isDeckChanged;

        /// <summary>
        /// Screen position where the current drag began, compared with each later drag position to
        /// choose a direction.
        /// </summary>
        [SerializeField]
        private Vector2 _dragStartPosition;

        /// <summary>
        /// Once one of the two direction flags is set the other stays false. While both are false
        /// the direction is undecided, and initDeckItemDrag is tried again on each drag event.
        /// </summary>
        [SerializeField]
        private bool _isDraggingHorizontal;

        [SerializeField]
        private bool _isDraggingVertical;

        /// <summary>
        /// Horizontal distance in pixels the pointer must move before a drag becomes a card drag;
        /// vertical movement has no threshold.
        /// </summary>
        [SerializeField]
        private float _dragThreshold = 50;

        /// <summary>
        /// Whether the drag visual currently uses the deck-list item style instead of the full card
        /// style, so showDragCard reloads images only when the style switches.
        /// </summary>
        private bool _isDraggingDeckListItem;
        /// <summary>
        /// Master cards from local card pools. display fills it, and the master selection panel
        /// indexes it directly, so onClickDeckListAddButton and onMasterSelect need display to have
        /// run first.
        /// </summary>
        private CardDefine[] _selectableMasters;
        /// <summary>
        /// Card being dragged. It is set from the pool panel on drag start, or from a removed deck
        /// entry once a deck drag turns horizontal, and cleared at drag end.
        /// </summary>
        private CardDefine _dragCard;

        /// <summary>
        /// Read through game.deck on each access. Indexes from the deck list UI are applied
        /// directly to it, so the UI order must match this list.
        /// </summary>
        private List<Deck> deckList
        {
            get
            {
                return game.deck.getOrLoadDeckList();
            }
        }

        #region 组卡引导
        [TranslateMsg("构筑教程")]
        private const string TUTORIAL_QUESTION = "您要进行卡组构筑的新手引导吗？";

        [TranslateMsg("构筑教程")]
        public const string TUTORIAL_STEP_CREATE_NEW_DECK = "点击这里新建卡组";

        [TranslateMsg("构筑教程")]
        public const string TUTORIAL_STEP_SELECT_MASTER = "选择一个人物";

        [TranslateMsg("构筑教程")]
        public const string TUTORIAL_STEP_DRAG_CARD = "将卡牌拖动到卡组中以加入卡牌";

        [TranslateMsg("构筑教程")]
        public const string TUTORIAL_STEP_SAVE_DECK = "点击这里保存卡组";

        #endregion

        [TranslateMsg("尝试构筑没有技能的角色时的弹窗")]
        public const string BUILD_NO_SKILL = "该人物没有技能，无法组建套牌！";


        /// <summary>
        /// async void, so callers cannot await it. The master list and the tutorial prompt are
        /// prepared only after collection mode has loaded.
        /// </summary>
        public async void display()
        {
            await enterCollectionMode();

            // 判断可选择的master数量（只能是本地卡池中的人物卡）
            _selectableMasters = game.card.findCardDefines(c =>
            {
                // The is var pattern always matches and only binds cardPoolRef, so the null check
                // and the local pool check can follow in the same expression.
                return CardDefineHelper.isMaster(c) &&
                    game.card.getLocalCardPoolReference(c.cardPoolId) is var cardPoolRef &&
                    cardPoolRef != null &&
                    game.card.isLocalCardPool(cardPoolRef);
            });

            // 开始新手教程
            if (!game.tutorial.isTutorialClosed(Game.TutorialID.Build) && !game.tutorial.isTutorialRunning(Game.TutorialID.Build))
            {
                string title = game.lang._("提示");
                string question = game.lang._(TUTORIAL_QUESTION);

                // The prompt appears only when the build tutorial is neither closed nor running;
                // accepting starts it from step 0 and declining skips it.
                game.ui.dialog.ShowQuestion(title, question,
                    () =>
                    {
                        nextTutorialStep(0);
                    },
                    () =>
                    {
                        game.tutorial.skipTutorial(Game.TutorialID.Build);
                    });
            }

            // Runs even when the prompt was just shown, so a tutorial already in progress redraws
            // its guide for the current step.
            updateTutorialStep();
        }

        /// <summary>
        /// Resets editing state before showing the deck list. The waiting blocker is released in
        /// finally so a failure while loading leaves the screen usable, and errors are only logged.
        /// </summary>
        private async Task enterCollectionMode()
        {
            startWaiting();
            try
            {
                _deck = null;
                _isDeckChanged = false;

                // Only cardFilter is passed, with no pool or define filters, so every addable card
                // from all pools is listed.
                await _cardPoolViewPanelCtrl.display(null, null, null, cardFilter);

                // Edit controls are turned off and the deck list is shown, so collection mode
                // always starts from the list.
                _ui.gameObject.SetActive(true);
                _ui.showErrorTip(false);
                _ui.setEnableDragDeckCard(false);
                _ui.setDeckListActive(true);
                _ui.setEditDeckPanelActive(false);

                await updateDeckListUI();
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("进入组卡页面时出现错误：{0}", e));
            }
            finally
            {
                stopWaiting();
            }

            // 不在一定的条件下无法展示教程
            updateTutorialStep();
        }

        /// <summary>
        /// Uses the deck object as given. For a saved deck it is the entry held in deckList, so
        /// edits change that entry in memory before any save. Imported and newly created decks are
        /// stored by saveDeck when their id is not already stored.
        /// </summary>
        private async void enterBuildMode(Deck deck)
        {
            _deck = deck;
            _isDeckChanged = false;

            // Passes the deck's master reference as filterCardDefineRefs alongside cardFilter when
            // displaying the pool panel again.
            await _cardPoolViewPanelCtrl.display(filterCardPools: null, filterCardDefines: null, filterCardDefineRefs: new DefineReference[] { deck.masterCardRef }, filter: cardFilter);

            // The master's pool reference and skin supply the name shown in the character label.
            ICardPoolReference cardPoolRef = game.card.getLocalCardPoolReference(deck.masterCardRef.cardPoolId);
            CardSkinData masterSkin = game.card.getCardSkin(cardPoolRef, deck.masterCardRef.defineId);

            _ui.gameObject.SetActive(true);
            _ui.showErrorTip(false);
            await updateEditingDeck(deck);
            // 设置角色名字
            string masterName = game.card.getCardName(cardPoolRef, masterSkin);
            // With masterNameMaxLength 8, a ten-character name keeps its first eight characters
            // and is formatted as those eight plus an ellipsis.
            if (masterName.Length > masterNameMaxLength)
            {
                masterName = game.lang._("{0}...", masterName.Substring(0, masterNameMaxLength));
            }
            _ui.setCharacterName(masterName);
            
            _ui.setDeckListActive(false);
            _ui.setEditCardListActive(true);
            _ui.setEnableDragDeckCard(true);
            _ui.hideDragCard();
            _ui.setDeckListActive(false);
            _ui.setEditDeckPanelActive(true);

            // The card list is filled after the panels switch to edit mode, and the tutorial guide
            // is redrawn afterwards so it can target the card pool list that is now visible.
            await updateDeckCardListUI();

            updateTutorialStep();
        }
        /// <summary>
        /// Subscribes every UI and pool panel event once; _ui falls back to a BuildCardPanel on the
        /// same GameObject when none is assigned in the inspector.
        /// </summary>
        protected void Awake()
        {
            if (_ui == null)
            {
                _ui = GetComponent<BuildCardPanel>();
            }

            // 添加界面的响应事件

            _ui.onClickReturnButton += onReturnButtonClick;

            _ui.onStartDragDeckCardListItem += onStartDragDeckCardListItem;
            _ui.onDragDeckCardListItem += onDragDeckCardListItem;
            _ui.onEndDragDeckCardListItem += onEndDragDeckCardListItem;

            _ui.onDeckCardPointerEnter += onDeckCardPointerEnterCallback;
            _ui.onDeckCardPointerExit += onDeckCardPointerExitCallback;
            _ui.onClickSaveDeckButton += onSaveDeckClick;
            _ui.onClickExitEditButton += onExitEditButtonClick;
            _ui.onClickExportDeckButton += onExportDeckClick;
            _ui.onDeckNameInputFieldValueChanged += onDeckNameInputFieldValueChanged;

            _ui.onClickDeckListItem += onClickDeckListItem;
            _ui.onClickDeckListItemDeleteButton += onClickDeckListItemDeleteButton;
            _ui.onDeckListItemNameValueChanged += onDeckListItemNameValueChanged;
            _ui.onClickAddDeckButton += onClickDeckListAddButton;
            _ui.onClickImportDeckButton += onClickImportButton;
            _ui.onClickUploadDeckButton += onUploadDeckClick;
            _ui.onClickDownloadDeckButton += onDownloadDeckClick;

            _ui.onClickMasterSelectPanelItem += onMasterSelect;

            // Popups are keyed by the item's card, so exit removes the popup that enter added.
            _cardPoolViewPanelCtrl.onCardHoverEnter += (item, def) => scene.addLocalCardPopup(item.card, def);
            _cardPoolViewPanelCtrl.onCardHoverExit += (item, def) => scene.removeCardPopup(item.card);
            _cardPoolViewPanelCtrl.onUpdateCardListItem += onUpdateCardListItem;
            _cardPoolViewPanelCtrl.onStartDragCard += onStartDragCard;
            _cardPoolViewPanelCtrl.onDragCard += onDragCard;
            _cardPoolViewPanelCtrl.onEndDragCard += onEndDragCard;
        }

        /// <summary>
        /// With unsaved changes the player must confirm before the panel hides and the menu shows;
        /// declining leaves the build screen as it is.
        /// </summary>
        private void onReturnButtonClick()
        {
            if (_isDeckChanged)
            {
                string title = game.lang._("提示");
                string content = game.lang._("卡组尚未保存，退出后现有变更将丢失。\n是否退出？");

                game.ui.dialog.ShowQuestion(title, content, () =>
                {
                    _ui.gameObject.SetActive(false);
                    scene.menu.display();
                });
            }
            else
            {
                _ui.gameObject.SetActive(false);
                scene.menu.display();
            }
        }
        /// <summary>
        /// Called by the pool panel for each visible item. The index parameter is reused to hold
        /// the matching entry's position in _deck.cardList, and a count shows only for cards
        /// already in the deck.
        /// </summary>
        private void onUpdateCardListItem(int index, EditorCardListItem item)
        {
            if (_deck == null)
            {
                item.hideCount();
            }
            else
            {
                CardDefine card = _cardPoolViewPanelCtrl.getCardDefineAt(index);
                index = _deck.cardList.FindIndex(e => e.cardRef.cardPoolId == card.cardPoolId && e.cardRef.defineId == card.id);
                if (index >= 0)
                {
                    // The copy limit matches tryAddCardToDeck: one for cards with the unique
                    // keyword, two otherwise.
                    int limitNum = CardDefineHelper.hasKeyword(card, "unique") ? 1 : 2;
                    int holdNum = _deck.cardList[index].count;
                    item.showCount(holdNum, limitNum);
                }
                else
                {
                    item.hideCount();
                }
            }
        }

        /// <summary>
        /// Remembers the dragged definition and returns the result of startDragDeckItem, which only
        /// records the start position.
        /// </summary>
        private Task<bool> onStartDragCard(CardDefine cardDefine, PointerEventData eventData)
        {
            if (cardDefine == null)
            {
                return Task.FromResult(false);
            }

            _dragCard = cardDefine;
            return Task.FromResult(startDragDeckItem(eventData));
        }

        /// <summary>
        /// Pool panel drags go through dragDeckItem with the default index -1, so no deck entry is
        /// removed when they turn horizontal.
        /// </summary>
        private Task<bool> onDragCard(CardDefine cardDefine, PointerEventData eventData)
        {
            if (cardDefine == null)
            {
                return Task.FromResult(false);
            }
            return dragDeckItem(eventData);
        }
        /// <summary>
        /// Awaits the shared end-of-drag handling, which may add the card to the deck, then returns
        /// false to the pool panel.
        /// </summary>
        private async Task<bool> onEndDragCard(CardDefine cardDefine, PointerEventData eventData)
        {
            if (cardDefine == null)
            {
                return false;
            }

            await endDragDeckItem(eventData);
            return false;
        }

        /// <summary>
        /// Deck list drags share the pool drag path. The index is passed on only while dragging,
        /// where a horizontal drag removes that entry.
        /// </summary>
        private void onStartDragDeckCardListItem(int index, PointerEventData eventData)
        {
            startDragDeckItem(eventData);
        }
        private async void onDragDeckCardListItem(int index, PointerEventData eventData)
        {
            await dragDeckItem(eventData, index);
        }
        private async void onEndDragDeckCardListItem(int index, PointerEventData eventData)
        {
            await endDragDeckItem(eventData);
        }

        /// <summary>
        /// Hovering a deck entry asks game.ui to show its details using the local card pool
        /// references. Leaving calls exitDeckListItem, which dragDeckItem also calls while a
        /// horizontal drag is shown.
        /// </summary>
        private async void onDeckCardPointerEnterCallback(int index, PointerEventData eventData)
        {
            var localCardPools = game.card.getLocalCardPoolReferences();
            await game.ui.enterDeckListItem(_ui.deckCardList, _deck, index, localCardPools);
        }

        private void onDeckCardPointerExitCallback(int index, PointerEventData eventData)
        {
            game.ui.exitDeckListItem(_ui.deckCardList);
        }

        /// <summary>
        /// The index comes from the deck list UI and is applied directly to deckList.
        /// </summary>
        private void onClickDeckListItem(int index)
        {
            enterBuildMode(deckList[index]);
        }

        /// <summary>
        /// The entry is looked up again inside the confirm callback, so the deck removed is the one
        /// at index when the player confirms.
        /// </summary>
        private void onClickDeckListItemDeleteButton(int index)
        {
            game.ui.dialog.ShowQuestion(
                ((ITranslator)game.i18n)._("警告"),
                ((ITranslator)game.i18n)._(DECK_DELETE_CONFIRM_CONTENT, deckList[index].name), async () =>
                {
                    game.deck.RemoveDeck(deckList[index].id);
                    await updateDeckListUI();
                }
            );
        }

        /// <summary>
        /// Each master image is awaited in turn before the selection panel opens, so the panel
        /// appears only after all of them have loaded.
        /// </summary>
        private async void onClickDeckListAddButton()
        {
            // 更新选择人物列表
            DeckListItemViewData[] viewData = new DeckListItemViewData[_selectableMasters.Length];
            for (int i = 0; i < viewData.Length; ++i)
            {
                CardDefine def = _selectableMasters[i];
                ICardPoolReference defPoolRef = game.card.getCardPoolReferenceOfCard(def);
                CardSkinData skin = game.card.getCardSkin(def);

                viewData[i] = new DeckListItemViewData
                {
                    name = game.card.getCardName(defPoolRef, skin),
                    image = await game.card.loadCardImage(defPoolRef, def.id),
                    mode = DeckListItem.Mode.Default
                };
            }
            _ui.showMasterSelectPanel(viewData);
            
            // 教程切换
            nextTutorialStep(1);
        }
        /// <summary>
        /// A master needs a skill reference that resolves to a local definition; otherwise an error
        /// dialog is shown and no deck is made.
        /// </summary>
        private void onMasterSelect(int index)
        {
            // 构筑前检查角色是否具有对应的技能，否则弹窗提示并不允许构筑
            CardDefine master = _selectableMasters[index];
            DefineReference skillRef = THHCard.getSkillRef(master);
            if (skillRef == null || game.card.getLocalCardDefine(skillRef) == null)
            {
                string title = game.lang._("错误");
                string content = game.lang._(BUILD_NO_SKILL);
                game.ui.dialog.ShowConfirm(title, content);
                return;
            }

            // The new deck starts with no cards and a translated default name, and is stored only
            // when saveDeck runs.
            _ui.hideMasterSelectPanel();

            // 构造卡组
            Deck deck = new Deck(new DefineReference(master.cardPoolId, master.id), Enumerable.Empty<DefineReference>())
            {
                name = game.lang._("新建卡组"),
            };

            // 开始构筑
            enterBuildMode(deck);

            // 教程切换
            nextTutorialStep(2);
        }

        /// <summary>
        /// Renames both the in-memory entry and the stored deck, then rebuilds the whole list view.
        /// </summary>
        private async void onDeckListItemNameValueChanged(int index, string name)
        {
            deckList[index].name = name;
            game.deck.RenameDeck(deckList[index].id, name);
            await updateDeckListUI();
        }

        /// <summary>
        /// A deck with fewer cards than game.deck.deckValidSize can still be saved after
        /// confirmation. finishTutorial(4) runs straight away, whatever the player answers.
        /// </summary>
        private void onSaveDeckClick()
        {
            // 保存
            if (_deck.cardList.Sum(i => i.count) < game.deck.deckValidSize)
            {
                // 此时保存的是有问题的卡组，需要提示玩家
                game.ui.dialog.ShowQuestion(
                    game.lang._("提示"),
                    game.lang._("当前卡组不完整，无法在游戏中使用。\n是否要保存？"),
                    () => { saveDeck(); }
                );
            }
            else
            {
                saveDeck();
            }

            // 教程切换
            finishTutorial(4);
        }

        /// <summary>
        /// Unsaved changes need confirmation and then go through quit, which reloads the deck list
        /// before returning to collection mode; without changes, collection mode is entered
        /// directly.
        /// </summary>
        private async void onExitEditButtonClick()
        {
            if (_isDeckChanged)
            {
                game.ui.dialog.ShowQuestion(
                    game.lang._("提示"),
                    game.lang._("卡组尚未保存，退出后现有变更将丢失。\n是否退出？"), async () =>
                {
                    await quit();
                }
                );
            }
            else
            {
                await enterCollectionMode();
            }
        }

        /// <summary>
        /// exportDeck writes this translated header and onClickImportButton matches it, so both
        /// must translate it the same way.
        /// </summary>
        [TranslateMsg("导出的卡组字符串的标题")]
        private const string exportStringHeader = "# 醉梦传说卡组";

        /// <summary>
        /// Guests only get a notice. For accounts the upload runs behind the loading overlay after
        /// confirmation, and errors are shown in a dialog and logged.
        /// </summary>
        private void onUploadDeckClick()
        {
            if (!game.network.logic.AccountIsValid)
            {
                game.ui.dialog.ShowConfirm(game.lang._("提示"), game.lang._("游客无法使用此功能。"));
            }
            else
            {
                game.ui.dialog.ShowQuestion(game.lang._("提示"), game.lang._("卡组数据上传功能将会覆盖您在云端的数据，是否上传？"), async () =>
                {
                    _ui.setLoadingUIActive(true);
                    try
                    {
                        await uploadDeck();
                        game.ui.dialog.ShowConfirm(game.lang._("提示"), game.lang._("卡组上传完毕"));
                    }
                    catch (Exception ex)
                    {
                        game.ui.dialog.ShowConfirm(game.lang._("错误"), ex.Message);
                        Debug.LogError(ex);
                    }
                    finally
                    {
                        _ui.setLoadingUIActive(false);
                    }
                });
            }
        }
        /// <summary>
        /// Sends every deck in deckList in one SetUserDecksAsync call, each as its id, name and
        /// DeckToString content. downloadDeck reads such content back with element 0 as the master.
        /// </summary>
        private async Task uploadDeck()
        {
            if (!game.network.logic.AccountIsValid) return;

            List<DeckDataItem> items = new List<DeckDataItem>();
            foreach (var deck in deckList)
            {
                items.Add(new DeckDataItem
                {
                    ID = deck.id,
                    Name = deck.name,
                    Content = game.deck.DeckToString(deck.toDefRefArray(true))
                });
            }

            await game.network.logic.ServerClient.SetUserDecksAsync(items.ToArray());
        }

        /// <summary>
        /// Works like onUploadDeckClick, and also refreshes the deck list view after a successful
        /// download.
        /// </summary>
        private void onDownloadDeckClick()
        {
            if (!game.network.logic.AccountIsValid)
            {
                game.ui.dialog.ShowConfirm(game.lang._("提示"), game.lang._("游客无法使用此功能。"));
            }
            else
            {
                game.ui.dialog.ShowQuestion(game.lang._("提示"), game.lang._("卡组数据下载功能将会从云端同步你的卡组数据并与本地数据合并，可能会覆盖本地的某些卡组，是否下载？"), async () =>
                {
                    _ui.setLoadingUIActive(true);
                    try
                    {
                        await downloadDeck();
                        game.ui.dialog.ShowConfirm(game.lang._("提示"), game.lang._("卡组下载完毕"));
                        await updateDeckListUI();
                    }
                    catch (Exception ex)
                    {
                        game.ui.dialog.ShowConfirm(game.lang._("错误"), ex.Message);
                        Debug.LogError(ex);
                    }
                    finally
                    {
                        _ui.setLoadingUIActive(false);
                    }
                });
            }
        }
        /// <summary>
        /// Each cloud deck is parsed with element 0 as its master and the rest as single copies.
        /// For example, content of master M followed by A, A, B creates or updates the deck with
        /// that id, clears it, then adds A twice and B once.
        /// </summary>
        private async Task downloadDeck()
        {
            if (!game.network.logic.AccountIsValid) return;

            DeckDataItem[] cloudDecks = await game.network.logic.ServerClient.GetUserDecksAsync();
            foreach (var deck in cloudDecks)
            {
                // Each deck has its own try, so a deck that fails to parse or store is logged as a
                // warning and the rest still sync.
                try
                {
                    int deckID = deck.ID;
                    DefineReference[] deckContent = game.deck.StringToDeckWithCardPoolID(deck.Content);

                    // A deck with a matching id has its name, master and cards overwritten; local
                    // decks whose ids are absent from the cloud stay untouched.
                    if (game.deck.HasDeck(deckID))
                    {
                        // 卡组ID一致，也就是完全重合。
                        game.deck.RenameDeck(deckID, deck.Name);
                        game.deck.SetDeckMasterID(deckID, deckContent[0]);
                    }
                    else
                    {
                        // 本地没有该卡组，直接创建。
                        game.deck.CreateDeck(deckID, deck.Name, deckContent[0]);
                    }
                    game.deck.ClearDeck(deckID);
                    for (int i = 1; i < deckContent.Length; i++)
                    {
                        game.deck.AddCard(deckID, deckContent[i]);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogWarning(ex);
                }
            }
            // Reloads afterwards so deckList reflects the changes stored through game.deck.
            game.deck.reloadDeckList();
        }

        /// <summary>
        /// Reads a deck from the clipboard in the layout exportDeck writes: a header line holding
        /// the deck name and a line holding the deck code.
        /// </summary>
        private void onClickImportButton()
        {
            // Splitting on CR, LF and CRLF with RemoveEmptyEntries accepts any of these line
            // endings and drops the empty pieces between them.
            string[] lines = GUIUtility.systemCopyBuffer.Trim().Split(new string[] { "\r", "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            string deckName = "";
            string deckContent = "";
            foreach (var line in lines)
            {
                // Lines starting with # are headers. Only one that matches the translated export
                // header yields a name, taken after the header and its following space. Any other
                // line becomes the content, so the last such line wins; for example, the header
                // plus " My Deck" followed by "XYZ" gives the name "My Deck" and the content
                // "XYZ".
                if (line.StartsWith("#"))
                {
                    string exportheader = game.lang._(exportStringHeader);
                    if (line.StartsWith(exportheader))
                    {
                        deckName = line.Substring(exportheader.Length + 1, line.Length - exportheader.Length - 1).Trim();
                    }
                }
                else
                {
                    deckContent = line.Trim();
                }
            }
            // 根据卡组代码解析卡组

            if (string.IsNullOrEmpty(deckContent))
            {
                game.ui.dialog.ShowConfirm(game.lang._("错误"), game.lang._("剪贴板中没有可导入的卡组"));
            }
            else
            {
                try
                {
                    // Element 0 is the master and the rest are deck cards. Every reference, the
                    // master included, must resolve to a local definition, or the import stops at
                    // the first one that does not.
                    DefineReference[] deckPilesWithCardPools = game.deck.StringToDeckWithCardPoolID(deckContent);
                    DefineReference masterPileWithCardPool = deckPilesWithCardPools[0];
                    foreach (var pile in deckPilesWithCardPools)
                    {
                        if (game.card.getLocalCardDefine(pile) == null)
                        {
                            game.ui.dialog.ShowConfirm(game.lang._("错误"), game.lang._("不存在ID为{0}的卡。", pile));
                            return;
                        }
                    }

                    // Built without an id and not stored; it only opens in build mode, and
                    // saveDeck stores it.
                    Deck deck = new Deck()
                    {
                        name = deckName,
                        masterCardRef = masterPileWithCardPool
                    };

                    deck.addCards(deckPilesWithCardPools.Skip(1));

                    enterBuildMode(deck);
                }
                catch (FormatException)
                {
                    // A FormatException from parsing gets the incompatible-code message; any other
                    // failure shows its message and is logged.
                    game.ui.dialog.ShowConfirm(game.lang._("错误"), game.lang._("卡组代码格式错误或与此版本不兼容。\n请检查组卡代码是否复制完整，或卡组是否使用了新版本游戏导出。"));
                }
                catch (Exception e)
                {
                    game.ui.dialog.ShowConfirm(game.lang._("错误"), game.lang._("导入失败\n{0}", e.Message));
                    Debug.LogWarning(e);
                }
            }
        }

        [TranslateMsg]
        private const string PILE_EXPORTED = "卡组已导出到剪贴板";
        [TranslateMsg]
        private const string PILE_NOT_COMPLETE = "当前卡组不完整，无法在游戏中使用。\n是否要保存？";

        /// <summary>
        /// A deck whose getCardCount is below deckValidSize needs confirmation before it is
        /// exported.
        /// </summary>
        private void onExportDeckClick()
        {
            if (_deck.getCardCount() < game.deck.deckValidSize)
            {
                game.ui.dialog.ShowQuestion(
                    game.lang._("提示"),
                    game.lang._("当前卡组不完整，无法在游戏中使用。\n是否要导出？"), () => { exportDeck(); }
                );
            }
            else
            {
                exportDeck();
            }
        }
        /// <summary>
        /// Writes the translated header, a space, the deck name, a newline and the deck code, which
        /// onClickImportButton splits apart again.
        /// </summary>
        private void exportDeck()
        {
            GUIUtility.systemCopyBuffer = game.lang._(exportStringHeader) + " " + _deck.name + "\n"
                + game.deck.DeckToString(_deck.toDefRefArray(true));
            game.ui.dialog.ShowConfirm(game.lang._("提示"), game.lang._(PILE_EXPORTED));
        }

        /// <summary>
        /// Only the in-memory name and the header view change here; the stored name is updated when
        /// saveDeck calls RenameDeck or CreateDeck.
        /// </summary>
        private async void onDeckNameInputFieldValueChanged(string value)
        {
            _deck.name = value;
            await updateEditingDeck(_deck);
        }

        [TranslateMsg]
        private const string NO_PILE_AVALIABLE = "剪贴板中没有可导入的卡组";

        [TranslateMsg]
        private const string PILE_NOT_COMPLETE_EXPORT = "当前卡组不完整，无法在游戏中使用。\n是否要导出？";

        // 教程方法 //

        private void nextTutorialStep(int expectedStep)
        {
            // Each handler passes the step it expects, and the guide is redrawn only when
            // game.tutorial.nextTutorialStep returns true for it.
            if (game.tutorial.nextTutorialStep(Game.TutorialID.Build, expectedStep))
            {
                updateTutorialStep();
            }
        }
        private void finishTutorial(int expectedStep)
        {
            // The guide is hidden only when finishTutorial accepts the expected step.
            if (game.tutorial.finishTutorial(Game.TutorialID.Build, expectedStep))
            {
                scene.guide.hide();
            }
        }
        /// <summary>
        /// Draws the guide for the current build tutorial step. Step 1 points at the add-deck
        /// button and scrolls the deck list to the top, step 2 at the master selection list, step 3
        /// at the card pool list with a rightward drag hint, and step 4 at the save button.
        /// </summary>
        private void updateTutorialStep()
        {
            if (!game.tutorial.isTutorialActive(Game.TutorialID.Build))
            {
                return;
            }
            var step = game.tutorial.getTutorialStep(Game.TutorialID.Build);
            var vd = new GuideTipViewData
            {
                parent = transform,
            };
            switch (step)
            {
                case 1:
                    vd.targetTransform = _ui.addDeckButton.transform as RectTransform;
                    vd.text = game.lang._(TUTORIAL_STEP_CREATE_NEW_DECK);
                    vd.tipHorizontalPos = -1;
                    vd.tipOnTop = true;
                    _ui.setDeckListScrollValue(0);
                    break;
                case 2:
                    vd.targetTransform = _ui.masterSelectionDeckViewPanel.deckListRoot;
                    vd.text = game.lang._(TUTORIAL_STEP_SELECT_MASTER);
                    break;
                case 3:
                    // Step 3 has a target only while a deck is being edited. Otherwise, as for
                    // unknown steps, the guide is shown with just its parent set.
                    if (_deck != null)
                    {
                        vd.targetTransform = _cardPoolViewPanelCtrl.list.cardListScrollRect.transform as RectTransform;
                        vd.text = game.lang._(TUTORIAL_STEP_DRAG_CARD);
                        vd.tipOnTop = true;
                        vd.drag = true;
                        vd.dragPosition = Vector2.right;
                        vd.dragDirection = Vector2.right;
                    }
                    break;
                case 4:
                    vd.targetTransform = _ui.saveDeckButton.transform as RectTransform;
                    vd.text = game.lang._(TUTORIAL_STEP_SAVE_DECK);
                    vd.tipHorizontalPos = -1;
                    break;
                default:
                    break;
            }
            scene.guide.show(vd);
        }

        // 功能方法 //

        private bool cardFilter(CardDefine c)
        {
            // Hides these cards from the pool panel in both modes: innate pool cards when
            // _disableStandardCardPool is set, tokens, masters and skills. Every other card is
            // listed.
            if (_disableStandardCardPool && game.card.isInnateCardPool(c.cardPoolId))
            {
                return false;
            }
            if (CardDefineHelper.isToken(c))
            {
                return false;
            }
            if (CardDefineHelper.isMaster(c))
            {
                return false;
            }
            if (CardDefineHelper.isSkill(c))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The master's card pool is loaded before its image is requested, so a deck whose pool was
        /// not yet loaded still gets a picture.
        /// </summary>
        private async Task<Sprite> loadDeckImage(Deck deck)
        {
            DefineReference cardRef = deck.masterCardRef;
            ICardPoolReference cardPoolRef = game.card.getLocalCardPoolReference(cardRef.cardPoolId);
            await game.card.getOrLoadCardPool(cardPoolRef);
            return await game.card.loadCardImage(cardPoolRef, cardRef.defineId);
        }

        /// <summary>
        /// Checks run in order and the first rule that fails sets errorTip. A null card returns
        /// false with an empty tip; after that come the full deck check, the copy limit and the
        /// character restriction.
        /// </summary>
        private bool tryAddCardToDeck(CardDefine card, out string errorTip)
        {
            if (card == null)
            {
                errorTip = string.Empty;
                return false;
            }

            // Full means the total of all copies has reached game.deck.deckValidSize.
            if (_deck.getCardCount() >= game.deck.deckValidSize)
            {
                errorTip = game.lang._("你不能在一副卡组中携带更多卡牌");
                return false;
            }

            int holdNum = _deck.getCardCount(card.cardPoolId, card.id);
            // Holding one copy, a unique card is refused, while an ordinary card is accepted and
            // reaches its limit of two.
            if (holdNum >= 2 || (CardDefineHelper.hasKeyword(card, "unique") && holdNum >= 1))
            {
                errorTip = game.lang._("你不能携带更多同一张卡牌");
                return false;
            }

            // No character reference, or one of pool 0 and define 0, means the card is usable by
            // any character; otherwise it must match the deck's master.
            if (CATEGORY.getCharacterRef(card) is DefineReference characterRef && (characterRef.cardPoolId != 0 || characterRef.defineId != 0))
            {
                if (CATEGORY.getCharacterRef(card) != _deck.masterCardRef)
                {
                    errorTip = game.lang._("你不能将这张卡牌添加到卡组中，因为卡组使用的角色无法携带它");
                    return false;
                }
            }

            // The card is added and the deck marked changed only after all checks pass.
            _deck.addCard(card.getDefineRef());
            _isDeckChanged = true;

            errorTip = string.Empty;
            return true;
        }

        /// <summary>
        /// Stores _deck. An existing id is renamed and its stored cards cleared; otherwise a new
        /// deck is created, given the returned id and appended to deckList. The card list is then
        /// sorted and written back one reference at a time.
        /// </summary>
        private void saveDeck()
        {
            if (game.deck.HasDeck(_deck.id))
            {
                // 已有旧版卡组
                game.deck.RenameDeck(_deck.id, _deck.name);
                game.deck.ClearDeck(_deck.id);
            }
            else
            {
                // 创建卡组
                _deck.id = (int)game.deck.CreateDeck(_deck.name, _deck.masterCardRef);
                deckList.Add(_deck);
            }

            // 排序，将卡包作为第二关键字
            _deck.cardList.Sort((a, b) =>
            {
                // Orders by cost, then card pool id, then define id, and if either definition is
                // missing the two compare equal. For example, two cost-2 cards from pools 1 and 0
                // put the pool 0 card first.
                CardDefine cardA = game.card.getLocalCardDefine(a.cardRef);
                CardDefine cardB = game.card.getLocalCardDefine(b.cardRef);
                
                if (cardA != null && cardB != null)
                {
                    var f = CardDefineHelper.getCost(cardA).CompareTo(CardDefineHelper.getCost(cardB));
                    if (f != 0)
                    {
                        return f;
                    }
                    var c = cardA.cardPoolId.CompareTo(cardB.cardPoolId);
                    if (c != 0)
                    {
                        return c;
                    }
                    return cardA.id.CompareTo(cardB.id);
                }
                else
                {
                    return 0;
                }
            });

            // 保存卡牌数据
            foreach (var defRef in _deck.toDefRefArray(false))
            {
                // Written after sorting, so the stored order follows the sort above.
                game.deck.AddCard(_deck.id, defRef);
            }

            // 恢复计数
            _isDeckChanged = false;
        }

        /// <summary>
        /// Rebuilds every deck entry, awaiting each master image in turn, and flags the decks that
        /// game.deck.isValidDeck rejects.
        /// </summary>
        private async Task updateDeckListUI()
        {
            DeckListItemViewData[] viewData = new DeckListItemViewData[deckList.Count];
            for (int i = 0; i < deckList.Count; ++i)
            {
                var deckItem = deckList[i];
                viewData[i] = new DeckListItemViewData
                {
                    name = deckItem.name,
                    image = await loadDeckImage(deckItem),
                    isWarning = !game.deck.isValidDeck(deckItem),
                    mode = DeckListItem.Mode.CanDelete
                };
            }

            _ui.updateDeckList(viewData);
        }

        /// <summary>
        /// Shows the total copy count against deckValidSize, then rebuilds the entry views from
        /// _deck.
        /// </summary>
        private async Task updateDeckCardListUI()
        {
            _ui.setDeckCardCount(_deck.cardList.Sum(e => e.count), game.deck.deckValidSize);
            DeckCardViewData[] deckCardViewData = await DeckCardViewData.fromDeck(_deck, game, null);
            _ui.updateDeckCardList(deckCardViewData);
        }

        /// <summary>
        /// The header for the edited deck uses the master image and allows name editing; name
        /// changes arrive in onDeckNameInputFieldValueChanged.
        /// </summary>
        private async Task updateEditingDeck(Deck deck)
        {
            DeckListItemViewData dlivd = new DeckListItemViewData
            {
                name = deck.name,
                image = await loadDeckImage(deck),
                canEditName = true
            };
            _ui.updateDeckInfo(dlivd);
        }

        /// <summary>
        /// The drag visual is always shown, but its content is reloaded only when the style changes
        /// or force is set. With no _dragCard it shows an unknown card with the default sprite.
        /// </summary>
        private async Task showDragCard(bool isDeckListItem, bool force = false)
        {
            _ui.showDragCard(isDeckListItem);
            if (_isDraggingDeckListItem != isDeckListItem || force)
            {
                _isDraggingDeckListItem = isDeckListItem;
                if (_dragCard != null)
                {
                    ICardPoolReference cardPoolRef = game.card.getLocalCardPoolReference(_dragCard.cardPoolId);
                    CardSkinData skin = game.card.getCardSkin(cardPoolRef, _dragCard.id);
                    Sprite cardDefaultSprite = await game.card.loadCardImage(cardPoolRef, _dragCard.id);
                    if (isDeckListItem)
                    {   
                        _ui.dragDeckListItem.updateView(game.card.getCardName(cardPoolRef, skin), cardDefaultSprite);
                    }
                    else
                    {
                        await UIHelper.setCardDefine(_ui.dragCard, _dragCard, game.card);
                    }
                }
                else
                {
                    Sprite defaultSprite = game.card.getDefaultSprite();
                    if (isDeckListItem)
                    {
                        _ui.dragDeckListItem.updateView(game.langManager.getString("未知卡牌"), defaultSprite);
                    }
                    else
                    {
                        UIHelper.setUnknownCard(_ui.dragCard);
                        UIHelper.setImage(_ui.dragCard, defaultSprite);
                    }
                }
            }
        }
        /// <summary>
        /// Records the start of a possible drag and resets the direction state. It always returns
        /// false, and does nothing when no deck is being edited.
        /// </summary>
        private bool startDragDeckItem(PointerEventData eventData)
        {
            if (_deck == null) return false;
            _dragStartPosition = eventData.pointerCurrentRaycast.screenPosition;
            _isDraggingHorizontal = false;
            _isDraggingVertical = false;
            _isDraggingDeckListItem = false;
            return false;
        }
        /// <summary>
        /// Chooses the direction from the distance moved since the start. From (100, 100) to (160,
        /// 120), diff is (-60, -20): horizontal, since 60 exceeds both 20 and a _dragThreshold of
        /// 50. (130, 100) decides nothing yet, and (100, 105) is vertical at once.
        /// </summary>
        private async Task initDeckItemDrag(PointerEventData eventData, int deckListItemIndex)
        {
            Vector2 pos = eventData.pointerCurrentRaycast.screenPosition;
            Vector2 diff = _dragStartPosition - pos;
            if (diff.magnitude > 0)
            {
                if (Math.Abs(diff.x) > Math.Abs(diff.y))
                {
                    if (Math.Abs(diff.x) > _dragThreshold)
                    {
                        _isDraggingHorizontal = true;
                        // A horizontal drag from the deck list lifts that entry out of the deck at
                        // this point, so dropping it anywhere but the deck list leaves it removed.
                        if (deckListItemIndex >= 0)
                        {
                            DefineReference cardRef = (await removeDeckListItem(deckListItemIndex))?.cardRef;
                            if (cardRef != null)
                            {
                                _dragCard = game.card.getLocalCardDefine(cardRef);
                            }
                        }

                        // Forced, so the visual loads for the new _dragCard even when the style
                        // flag already matches.
                        await showDragCard(_ui.isPositionOverDeckCardList(pos), true);
                    }
                }
                else
                {
                    _isDraggingVertical = true;
                }
            }
        }
        /// <summary>
        /// The index counts entries in the order from orderDeckItemsByLocalPools, not raw cardList
        /// order. An out-of-range index only refreshes the list view and returns null.
        /// </summary>
        private async Task<DeckItem> removeDeckListItem(int index)
        {
            var cardList = _deck.cardList;
            if (index < 0 || index >= cardList.Count)
            {
                await updateDeckCardListUI();
                return null;
            }

            var deckItem = (await game.card.orderDeckItemsByLocalPools(cardList))[index];
            _deck.removeCard(deckItem);
            // Refreshes the pool item views so the removed card's count updates.
            _cardPoolViewPanelCtrl.updateContents();
            return deckItem;
        }
        /// <summary>
        /// Returns true and consumes the event only during a horizontal drag; undecided and
        /// vertical drags return false and leave the event alone.
        /// </summary>
        private async Task<bool> dragDeckItem(PointerEventData eventData, int index = -1)
        {
            if (_deck == null)
            {
                return false;
            }

            if (!_isDraggingHorizontal && !_isDraggingVertical)
            {
                await initDeckItemDrag(eventData, index);
            }
            if (_isDraggingHorizontal)
            {
                Vector2 pos = eventData.pointerCurrentRaycast.screenPosition;
                // The visual switches to the deck-list style while the pointer is over the deck
                // card list, and any deck entry hover details are closed.
                await showDragCard(_ui.isPositionOverDeckCardList(pos));
                game.ui.exitDeckListItem(_ui.deckCardList);

                _ui.moveDragCard(pos);
                eventData.Use();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Tries to add the dragged card only for a horizontal drag dropped over the deck card
        /// list, and shows any error as a tip. The drag state is reset afterwards in every case.
        /// </summary>
        private async Task endDragDeckItem(PointerEventData eventData)
        {
            if (_deck == null) return;
            if (_isDraggingHorizontal)
            {
                

                if (_dragCard != null)
                {
                    if (_ui.isPositionOverDeckCardList(eventData.pointerCurrentRaycast.screenPosition))
                    {
                        if (tryAddCardToDeck(_dragCard, out string error))
                        {
                            _cardPoolViewPanelCtrl.updateContents();
                            // 教程切换
                            nextTutorialStep(3);
                        }
                        else
                        {
                            _ui.showErrorTip(error);
                        }
                    }
                }

                _ui.hideDragCard();
                // Refreshing after every horizontal drag also covers an entry that was lifted out
                // and dropped elsewhere.
                await updateDeckCardListUI();
            }

            _dragCard = null;
            _dragStartPosition = Vector2.zero;
            _isDraggingHorizontal = false;
            _isDraggingVertical = false;
            _isDraggingDeckListItem = false;
        }

        /// <summary>
        /// Calls reloadDeckList only when the deck changed, then returns to collection mode.
        /// </summary>
        private async Task quit()
        {
            if (_isDeckChanged)
            {
                game.deck.reloadDeckList();
            }
            await enterCollectionMode();
        }

        /// <summary>
        /// Adds and removes the same Build waiting task on the scene blocker, so calls must be
        /// paired, as enterCollectionMode does with finally.
        /// </summary>
        private void startWaiting()
        {
            scene.waitingBlocker.addWaitingTask(WaitingTask.Build);
        }
        private void stopWaiting()
        {
            scene.waitingBlocker.removeWaitingTask(WaitingTask.Build);
        }
    }
}
