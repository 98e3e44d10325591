using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Game.Animations;
using Game.BattleTable.UI;
using MukioI18n;
using TouhouCardEngine;
using Card = TouhouCardEngine.Card;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Game.BattleTable
{
    public partial class BattleTableManager
    {
        [TranslateMsg]
        private const string TAB_CARD_NUMBER = "{0}张手牌";

        [TranslateMsg]
        private const string TAB_GRAVEYARD_HAS = "墓地里有{0}张卡牌";

        [TranslateMsg]
        private const string TAB_GRAVEYARD_NULL = "墓地是空的";

        [TranslateMsg]
        private const string TAB_YOUR_GRAVEYARD = "你的墓地";

        [TranslateMsg]
        private const string TAB_OPPO_GRAVEYARD = "对手的墓地";

        [TranslateMsg]
        private const string TAB_SHOW = "显示";

        [TranslateMsg]
        private const string TAB_HIDE = "隐藏";

        [TranslateMsg]
        private const string TAB_YOUR_BOX = "你的牌库";

        [TranslateMsg]
        private const string TAB_OPPO_DECK = "对手的牌库";

        [TranslateMsg]
        private const string TAB_BOX_HAS = "牌库里有{0}张卡牌";

        [TranslateMsg]
        private const string TAB_YOUR_NO_HAVE_CARD = "你已经没有卡牌了";

        [TranslateMsg]
        private const string TAB_OPPONENT_OUT_OF_CARDS = "你的对手已经没有卡牌了";

        /// <summary>
        /// Example: the name "Power" with a count of 3 shows as "Power×3".
        /// </summary>
        [TranslateMsg("游戏中的增益列表项的增益名称模板，在同样的增益属性多于1时显示（{0}：增益名称；{1}：增益数量）")]
        public const string CARD_BUFF_LIST_MULTIPLE_TEMPLATE = "{0}×{1}";

        /// <summary>
        /// True while a request animation is queued. Card control and the end-turn button are
        /// blocked until the player has seen it.
        /// </summary>
        private bool _requesting;

        // mulligan
        private bool _mulliganConfirmed;
        private bool _mulliganFinished;

        // choosing card
        private CardChooseMode _cardChooseMode;
        private int[] _choosingCards;
        private DefineReference[] _choosingCardDefineRefs;

        // pile panel
        private CardDescriptor _selfItemDesc;
        private CardDescriptor _enemyItemDesc;

        private Player _viewingDeckPlayer;
        private string _viewingDeckName;

        // hover
        private Servant _hoveredServant;
        private Item _hoveredItem;
        private Secret _hoveredHeadItem;
        private HandItem _hoveredHand;
        private TableCard _hoveredPileCard;
        private TableCard _hoveredDiscoverCard;
        private CardUIItem _hoveredMulliganItem;
        private CardUIItem _hoveredOpponentCustomCardsItem;
        private RatingCardItem _hoveredRatingCardItem;
        private bool _isDisplayingCard;
        private bool _isPopingUpCard;

        #region Unity MonoBehaviour

        /// <summary>
        /// All view events are wired once for the lifetime of the component. Handlers read the
        /// current game through fields, so a later setGame does not need to re-wire them.
        /// </summary>
        private void Awake()
        {
            table.onClickNoWhere += onClickNoWhere;

            table.TurnEndButton.onClick += onTurnEndClickCallback;
            table.TurnEndButton.onPointerEnter += onTurnEndPointerEnterCallback;
            table.TurnEndButton.onPointerExit += onTurnEndPointerExitCallback;

            table.SelfField.onServantClick += onServantClickCallback;
            table.SelfField.onServantBeginDrag += onServantBeginDragCallback;
            table.SelfField.onServantDrag += onServantDragCallback;
            table.SelfField.onServantEndDrag += onServantEndDragCallback;
            table.SelfField.onServantPointerEnter += onServantPointerEnterCallback;
            table.SelfField.onServantPointerExit += onServantPointerExitCallback;
            table.SelfField.onServantPointerUp += onServantPointerUpCallback;

            table.EnemyField.onServantClick += onServantClickCallback;
            table.EnemyField.onServantBeginDrag += onServantBeginDragCallback;
            table.EnemyField.onServantDrag += onServantDragCallback;
            table.EnemyField.onServantEndDrag += onServantEndDragCallback;
            table.EnemyField.onServantPointerEnter += onServantPointerEnterCallback;
            table.EnemyField.onServantPointerExit += onServantPointerExitCallback;
            table.EnemyField.onServantPointerUp += onServantPointerUpCallback;

            table.SelfMaster.onClick += onMasterClickCallback;
            table.SelfMaster.onBeginDrag += onMasterBeginDragCallback;
            table.SelfMaster.onDrag += onMasterDragCallback;
            table.SelfMaster.onEndDrag += onMasterEndDragCallback;
            table.SelfMaster.onPointerUp += onMasterPointerUpCallback;
            table.SelfMaster.HeadSlots.onItemPointerEnter += onHeadItemPointerEnterCallback;
            table.SelfMaster.HeadSlots.onItemPointerExit += onHeadItemPointerExitCallback;

            table.EnemyMaster.onClick += onMasterClickCallback;
            table.EnemyMaster.onBeginDrag += onMasterBeginDragCallback;
            table.EnemyMaster.onDrag += onMasterDragCallback;
            table.EnemyMaster.onEndDrag += onMasterEndDragCallback;
            table.EnemyMaster.onPointerUp += onMasterPointerUpCallback;
            table.EnemyMaster.HeadSlots.onItemPointerEnter += onHeadItemPointerEnterCallback;
            table.EnemyMaster.HeadSlots.onItemPointerExit += onHeadItemPointerExitCallback;

            table.SelfSkill.onClick += onSkillClickCallback;
            table.SelfSkill.onBeginDrag += onSkillBeginDragCallback;
            table.SelfSkill.onDrag += onSkillDragCallback;
            table.SelfSkill.onEndDrag += onSkillEndDragCallback;
            table.SelfSkill.onPointerEnter += onSkillPointerEnterCallback;
            table.SelfSkill.onPointerExit += onSkillPointerExitCallback;

            table.EnemySkill.onPointerEnter += onSkillPointerEnterCallback;
            table.EnemySkill.onPointerExit += onSkillPointerExitCallback;

            table.SelfItem.onPointerEnter += onItemPointerEnterCallback;
            table.SelfItem.onPointerExit += onItemPointerExitCallback;

            table.EnemyItem.onPointerEnter += onItemPointerEnterCallback;
            table.EnemyItem.onPointerExit += onItemPointerExitCallback;

            table.SelfDeck.onClick += onDeckClickCallback;
            table.SelfDeck.onPointerEnter += onDeckPointerEnterCallback;
            table.SelfDeck.onPointerExit += onDeckPointerExitCallback;

            table.EnemyDeck.onClick += onDeckClickCallback;
            table.EnemyDeck.onPointerEnter += onDeckPointerEnterCallback;
            table.EnemyDeck.onPointerExit += onDeckPointerExitCallback;

            table.SelfGrave.onClick += onGraveClickCallback;
            table.SelfGrave.onPointerEnter += onGravePointerEnterCallback;
            table.SelfGrave.onPointerExit += onGravePointerExitCallback;

            table.EnemyGrave.onClick += onGraveClickCallback;
            table.EnemyGrave.onPointerEnter += onGravePointerEnterCallback;
            table.EnemyGrave.onPointerExit += onGravePointerExitCallback;

            table.SelfHandList.onBlockerClick += onHandListBlockerClickCallback;
            table.SelfHandList.onHandItemClick += onHandItemClickCallback;
            table.SelfHandList.onHandItemPointerEnter += onHandItemPointerEnterCallback;
            table.SelfHandList.onHandItemPointerExit += onHandItemPointerExitCallback;
            table.SelfHandList.onHandItemBeginDrag += onHandItemBeginDragCallback;
            table.SelfHandList.onHandItemDrag += onHandItemDragCallback;
            table.SelfHandList.onHandItemEndDrag += onHandItemEndDragCallback;

            table.EnemyHandList.onBlockerClick += onHandListBlockerClickCallback;
            table.EnemyHandList.onHandItemClick += onHandItemClickCallback;
            table.EnemyHandList.onHandItemPointerEnter += onHandItemPointerEnterCallback;
            table.EnemyHandList.onHandItemPointerExit += onHandItemPointerExitCallback;

            table.Discover.onHideButtonClicked += onDiscoverHideButtonClick;
            table.Discover.onItemClicked += onCardChooseCallback;
            table.Discover.onItemPointerEnter += onCardChooseItemPointerEnterCallback;
            table.Discover.onItemPointerExit += onCardChooseItemPointerExitCallback;

            ui.StartDialog.onMulliganItemPointerEnter += onMulliganItemPointerEnterCallback;
            ui.StartDialog.onMulliganItemPointerExit += onMulliganItemPointerExitCallback;
            ui.StartDialog.onMulliganItemClicked += onMulliganItemClickCallback;
            ui.StartDialog.onMulliganAccept += onMulliganAcceptCallback;
            CardUIList opponentCustomCards = ui.StartDialog.getOpponentCustomCards();
            opponentCustomCards.onItemPointerEnter += onOpponentCustomCardsItemPointerEnterCallback;
            opponentCustomCards.onItemPointerExit += onOpponentCustomCardsItemPointerExitCallback;

            CardRatingDialog ratingDialog = ui.GameResultDialog.ratingDialog;
            ratingDialog.onItemPointerEnter += onRatingItemPointerEnterCallback;
            ratingDialog.onItemPointerExit += onRatingItemPointerExitCallback;
            ratingDialog.onItemVoteClick += onRatingItemVoteCallback;
            ratingDialog.onAccept += onRatingAcceptCallback;

            ui.PilePanel.onCloseButtonClicked += onClosePilePanelClickCallback;
            ui.PilePanel.onItemPointerEnter += onPilePanelItemPointerEnterCallback;
            ui.PilePanel.onItemPointerExit += onPilePanelItemPointerExitCallback;

            // Registers every EventAnimation and RequestAnimation subclass in this assembly, keyed
            // by the event type it handles.
            loadAnim(GetType().Assembly);
        }

        /// <summary>
        /// Order matters in this method. Hover and tip timers run even with no game, and the block
        /// after the null check needs the engine. Animations are queued before they are advanced,
        /// and highlights are recomputed last so they reflect this frame's state.
        /// </summary>
        private void Update()
        {
            table.update(Time.deltaTime);

            if (_mulliganFinished)
            {
                // After the mulligan, the light intensity rises by 1 per second, clamped to 1.
                // Starting from 0.1, it reaches full in about 0.9 seconds.
                table.MulliganLightFactor.targetIntensity = Mathf.Clamp01(table.MulliganLightFactor.targetIntensity + 1.0f * Time.deltaTime);
            }

            // After 0.25 s of hover, the card displayer opens. The timer is reset at once, so the
            // position is sampled a single time per hover.
            if (_showCardTimer.isExpired())
            {
                if (tryGetHoveringPosition(out Vector3 hoverPos))
                {
                    Card card = getHoveringCard();

                    if (card != null)
                    {
                        Vector3 displayPos = TableToWorldPosition(hoverPos);
                        showCardDisplayer(displayPos, getCardDescriptor(card));
                    }
                }

                _showCardTimer.reset();
            }

            if (_isDisplayingCard && getHoveringCard() == null)
            {
                hideCardDisplayer();
            }

            // Token and keyword popups open after 0.5 s of hover. After that they follow the
            // hovered object each frame and close when it is gone.
            if (!_isPopingUpCard)
            {
                if (_popupCardTimer.isExpired())
                {
                    if (tryGetPopupHoveringPosition(out Vector3 popupPos))
                    {
                        // The flag is set even when there is nothing to show. This stops the
                        // lookup from repeating every frame until the hover ends.
                        _isPopingUpCard = true;

                        CardDefine tokenDefine = getPopupHoveringCardToken();
                        string[] keywords = getPopupHoveringCardKeywords();
                        if (tokenDefine != null || (keywords?.Length > 0))
                        {
                            showCardPopUp(popupPos, tokenDefine, keywords);
                        }

                        if (_popupCardTimer.isStarted)
                        {
                            _popupCardTimer.reset();
                        }
                    }
                }
            }
            else
            {
                if (tryGetPopupHoveringPosition(out Vector3 popupPos))
                {
                    setCardPopUpPosition(popupPos);
                }
                else
                {
                    hideCardPopUp();
                }
            }

            if (_tipTimer.isExpired())
            {
                _tipTimer.reset();
                ui.ErrorTipText.gameObject.SetActive(false);
            }

            if (game == null)
            {
                return;
            }

            var turnEndButton = table.TurnEndButton;
            float turnTime = 0;
            int turnCount = THHGame.getTurnCount(game);
            ITimer timer = THHGame.getTurnTimer(game);
            if (timer != null)
            {
                // The long hand angle is the remaining fraction of the turn timer times 360. For
                // example, 30 s left of a 60 s turn gives 180°.
                turnTime = timer.remainedTime / timer.time * 360;
            }

            turnEndButton?.setLongHandAngle(turnTime);

            // Each turn turns the short hand by 3.6°, so 100 turns make a full circle.
            turnEndButton?.setShortHandAngle(-turnCount * 3.6f);

            Vector3 screenPos = Input.mousePosition;
            Vector3 worldPos = table.Camera.ScreenToWorldPoint(screenPos);
            Vector3 tablePos = WorldToTablePosition(worldPos);
            Vector3 tipPos = tablePos + _tipBoxOffset;
            ui.TipBox.setPosition(TableToWorldPosition(tipPos));
            // Unity's overloaded bool returns false for a destroyed source, so a tip whose owner
            // object is gone is also hidden.
            if (!_tipboxSource)
            {
                ui.TipBox.hide();
            }

            if (isSelectingTarget())
            {
                Vector3 arrowTo = tablePos;
                // The arrow stays on the table plane.
                arrowTo.y = 0;
                updateArrowWhileSelection(arrowTo);
            }

            // Finished servant previews are pruned here, so tryFinishServantPreviewAnim only sees
            // live previews. The ToArray copy allows removing entries during the loop.
            foreach (int id in _servantPreviewAnimDict.Where(p => p.Value.isFinished()).Select(p => p.Key).ToArray())
            {
                _servantPreviewAnimDict.Remove(id);
            }

            foreach (KeyValuePair<int, SelectionTarget> pair in _selectionTargetDict)
            {
                pair.Value.updateNumberPosition(Time.deltaTime);
            }

            queueAnims();
            updateAnim();

            // A full refresh overrides any per-card dirty marks. Both sets are cleared, so no card
            // is refreshed twice.
            if (_allControlDirty)
            {
                updateAllHighlight();
                _allControlDirty = false;
                _controlDirtyCards.Clear();
            }
            else
            {
                foreach (int cardId in _controlDirtyCards)
                {
                    updateCardHighlight(cardId);
                }

                _controlDirtyCards.Clear();
            }
        }

        /// <summary>
        /// Buff effects update after all Update calls, so they follow card transforms that moved
        /// this frame.
        /// </summary>
        private void LateUpdate()
        {
            updateCardBuffEffects(Time.deltaTime);
        }

        #endregion

        #region Events

        private void onMulliganItemPointerEnterCallback(int index)
        {
            startHoverMulliganItem(ui.StartDialog.getMulliganDialog().getItem(index));
        }

        private void onMulliganItemPointerExitCallback(int index)
        {
            stopHover();
        }

        /// <summary>
        /// Clicking a card toggles it in or out of the swap set. Clicks are ignored once the swap
        /// has been sent.
        /// </summary>
        private void onMulliganItemClickCallback(int index)
        {
            if (!canControl || _mulliganConfirmed)
            {
                return;
            }

            var card = THHPlayer.getInit(player)[index];

            if (_mulliganedCards.Contains(card))
            {
                _mulliganedCards.Remove(card);
            }
            else
            {
                _mulliganedCards.Add(card);
            }

            ui.StartDialog.getMulliganDialog().getItem(index).setMarkVisible(_mulliganedCards.Contains(card));
        }

        private async void onMulliganAcceptCallback()
        {
            if (!canControl)
            {
                return;
            }

            // _mulliganConfirmed is set only after the command finishes. Until then the player can
            // still toggle cards.
            await THHPlayer.cmdInitReplace(player, game, _mulliganedCards.ToArray());
            _mulliganConfirmed = true;
            ui.StartDialog.getMulliganDialog().setWaiting(true);
        }

        private void onOpponentCustomCardsItemPointerEnterCallback(int index)
        {
            startHoverOpponentCustomCardsItem(ui.StartDialog.getOpponentCustomCards().getItem(index));
        }

        private void onOpponentCustomCardsItemPointerExitCallback(int index)
        {
            stopHover();
        }

        private void onRatingItemPointerEnterCallback(int index)
        {
            startHoverRatingCardItem(ui.GameResultDialog.ratingDialog.getItem(index));
        }

        private void onRatingItemPointerExitCallback(int index)
        {
            stopHover();
        }

        /// <summary>
        /// Voting the same way twice withdraws the vote. The index maps straight into
        /// _opponentCustomCards because the rating items were added in that order.
        /// </summary>
        private void onRatingItemVoteCallback(int index, bool vote)
        {
            CardDefine customCard = _opponentCustomCards[index];
            if (_customCardRating.TryGetValue(customCard, out bool originalVote) && vote == originalVote)
            {
                _customCardRating.Remove(customCard);
                ui.GameResultDialog.ratingDialog.getItem(index).cancelRating();
            }
            else
            {
                _customCardRating[customCard] = vote;
                ui.GameResultDialog.ratingDialog.getItem(index).setRating(vote);
            }
        }

        private async void onRatingAcceptCallback()
        {
            await acceptRating();
        }

        /// <summary>
        /// The answer type follows the mode set when the dialog opened: card ids or define
        /// references. The list is cleared after answering, so a second click answers nothing in
        /// that mode.
        /// </summary>
        private void onCardChooseCallback(int index)
        {
            if (!canControl)
            {
                return;
            }

            if (_cardChooseMode == CardChooseMode.Card)
            {
                int cardId = _choosingCards[index];
                game.answers.answer(player.id, new DiscoverResponse
                {
                    cardId = cardId
                });
                _choosingCards = null;
            }
            else if (_cardChooseMode == CardChooseMode.CardDefine)
            {
                DefineReference cardRef = _choosingCardDefineRefs[index];
                game.answers.answer(player.id, new DiscoverResponse
                {
                    cardDefRef = cardRef
                });
                _choosingCardDefineRefs = null;
            }

            _cardChooseMode = CardChooseMode.None;
        }

        private void onCardChooseItemPointerEnterCallback(int index)
        {
            startHoverDiscoverItem(table.Discover.getCard(index));
        }

        private void onCardChooseItemPointerExitCallback(int index)
        {
            stopHover();
        }

        /// <summary>
        /// Only the visibility and the button label change. The pending choice stays open.
        /// </summary>
        private void onDiscoverHideButtonClick()
        {
            table.Discover.isShowing = !table.Discover.isShowing;
            table.Discover.setHideButtonText(
                table.Discover.isShowing
                    ? lang._(TAB_SHOW)
                    : lang._(TAB_HIDE)
            );
        }

        private void onClosePilePanelClickCallback()
        {
            ui.PilePanel.setActive(false);

            _viewingDeckName = null;
            _viewingDeckPlayer = null;
        }

        private void onPilePanelItemPointerEnterCallback(int index)
        {
            startHoverPilePanelItem(ui.PilePanel.getCard(index));
        }

        private void onPilePanelItemPointerExitCallback(int index)
        {
            stopHover();
        }

        /// <summary>
        /// Runs before the engine applies the event. Skin effect animations are added first, so
        /// they queue ahead of the event's own animation.
        /// </summary>
        private void onEventBefore(IEventArg arg)
        {
            checkCardSkinEffectAnimations(game.currentFlow, arg as EventArg);

            TableAnimation anim = createEventAnim(arg);
            if (anim != null)
            {
                addEventAnim(arg, anim);
            }

            setAllCardHighlightDirty();
        }

        /// <summary>
        /// postEvent lets animations that are not yet played capture the state after this event.
        /// </summary>
        private void onEventAfter(IEventArg arg)
        {
            foreach (EventAnimation anim in _animationCache.OfType<EventAnimation>().Where(a => a.eventArg == arg))
            {
                anim.postEvent(this);
            }

            foreach (EventAnimation anim in _animationQueue.OfType<EventAnimation>().Where(a => a.eventArg == arg))
            {
                anim.postEvent(this);
            }

            // Dead-card anchors are cleared as an animation, so they last until the death
            // animations that use them have played.
            if (arg.define is UpdateDeathEventDefine)
            {
                ClearDeadAnchorAnimation anim = new ClearDeadAnchorAnimation();
                addEventAnim(arg, anim);
            }
            else if (arg.define is GameEndEventDefine)
            {
                if (isHomebrewMode())
                {
                    // The rated-card fetch starts as soon as the game ends, so showGameResult
                    // usually finds it already done.
                    if (getAlreadyRatedCardsTask == null)
                    {
                        getAlreadyRatedCardsTask = getAlreadyRatedCardsAsync();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// This destroys every view object and clears all per-match caches. Any new per-match state
        /// must also be reset here, or it will carry into the next game.
        /// </summary>
        private void reset()
        {
            isLocalTurn = false;
            ui.StartDialog.setActive(false);
            ui.StartDialog.clearChoices();
            ui.TurnTipImage.setActive(false);
            table.SelfMaster.setArmor(0);
            table.EnemyMaster.setArmor(0);
            table.SelfGem.setGem(0);
            table.EnemyGem.setGem(0);
            table.SelfGem.setMaxGem(0);
            table.EnemyGem.setMaxGem(0);
            table.SelfItem.setExist(false);
            table.EnemyItem.setExist(false);
            _enemyItemDesc = null;
            _selfItemDesc = null;
            table.SelfField.clear();
            table.EnemyField.clear();
            table.SelfHandList.clear();
            table.EnemyHandList.clear();
            table.AttackArrowImage.setActive(false);
            table.Fatigue.setActive(false);
            table.Discover.setActive(false);
            ui.PilePanel.setActive(false);
            _viewingDeckName = null;
            _viewingDeckPlayer = null;
            ui.CardDisplayer.setVisible(false);
            ui.ErrorTipText.gameObject.SetActive(false);
            ui.TipBox.hide();
            ui.GameResultDialog.hide();
            ui.CardPopUp.initTable(this);
            getAlreadyRatedCardsTask = null;
            alreadyRatedCards.Clear();
            _mulliganedCards.Clear();
            _animationCache.Clear();
            _animationQueue.Clear();
            _descriptors.Clear();

            foreach (KeyValuePair<int, Servant> pair in cardServantDic)
            {
                pair.Value.destroy();
            }

            cardServantDic.Clear();

            cardSecretDic.Clear();

            foreach (KeyValuePair<int, HandItem> pair in cardHandDic)
            {
                pair.Value.destroy();
            }

            cardHandDic.Clear();
            _cardTokenDict.Clear();
            clearDeadCardAnchors();
            clearCardBuffEffects();
            DestroyInvokeCard();
        }

        /// <summary>
        /// Votes on cards already rated before are never sent again. The rest are sent in one
        /// request per card pool, in the form "id:vote,id:vote".
        /// </summary>
        private async Task acceptRating()
        {
            try
            {
                ui.WaitingBlocker.addWaitingTask(WaitingTask.Battle);

                var groups = _customCardRating
                    .Where(p => !alreadyRatedCards.Contains(p.Key))
                    .GroupBy(c => c.Key.cardPoolId);
                foreach (var group in groups)
                {
                    string ratings = string.Join(",", group.Select(p => $"{p.Key.id}:{p.Value}"));
                    await _main.network.rateCardPoolCards(group.Key, ratings);
                }

                GameResultDialog resultDialog = ui.GameResultDialog;
                resultDialog.setButtonGroupVisible(true);
                resultDialog.setRatingDialogVisible(false);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format(CARD_RATING_ERROR, e));

                string title = lang._("错误");
                string content = lang._(CARD_RATING_ERROR, e.Message);
                string[] buttons = { lang._("重试"), lang._("跳过") };
                // "Retry" calls this method again, and there is no limit on retries. "Skip" drops
                // the unsent votes and shows the result buttons.
                _main.ui.dialog.ShowOptions(title, content, buttons, async (int index) =>
                {
                    if (index == 0)
                    {
                        await acceptRating();
                    }
                    else
                    {
                        GameResultDialog resultDialog = ui.GameResultDialog;
                        resultDialog.setButtonGroupVisible(true);
                        resultDialog.setRatingDialogVisible(false);
                    }
                });
            }
            finally
            {
                // This runs when the dialog opens, not when the user picks an option. A retry adds
                // its own blocker.
                ui.WaitingBlocker.removeWaitingTask(WaitingTask.Battle);
            }
        }

        /// <summary>
        /// Makes one network call per custom card, one after another. A rating of 0 means the
        /// player has not rated that card yet.
        /// </summary>
        private async Task getAlreadyRatedCardsAsync()
        {
            alreadyRatedCards.Clear();

            foreach (CardDefine customCard in _opponentCustomCards)
            {
                int rating = await _main.network.getMyCardRating(customCard.cardPoolId, customCard.id);
                if (rating != 0)
                {
                    alreadyRatedCards.Add(customCard);
                }
            }
        }

        #region Partial Callback Functions

        /// <summary>
        /// Card values render as underlined card names. Any other value uses its ToString.
        /// </summary>
        private string getPropStringForFormat(object value)
        {
            if (value is CardDefine define)
            {
                return $"<u>{getCardName(define)}</u>";
            }

            if (value is Card card)
            {
                return getPropStringForFormat(card.define);
            }

            return $"{value}";
        }

        #endregion
    }
}
