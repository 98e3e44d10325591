/*
 * Handles player input on the battle table and the UI state it drives. Pointer and drag callbacks
 * on hands, servants, masters, skill, decks and graves check canControl and the current target
 * selection, then show tips and hover displays or turn gestures into engine commands through
 * THHPlayer. Hover state is a set of _hovered fields plus two timers that Update polls to show the
 * card displayer and the token/keyword pop-up. Target selection is a small state machine
 * (selecting card, type, mode, selectable and selected targets) entered by the startSelecting
 * methods and left through cancelTargetSelect, finishTargetSelect or resetUse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Game.Animations;
using Game.BattleTable.UI;
using MukioI18n;
using UI;
using TouhouCardEngine;
using Card = TouhouCardEngine.Card;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
    public partial class BattleTableManager
    {
        #region Callbacks
        /// <summary>
        /// Ignored while input is disabled or a target is being chosen; otherwise any card use in
        /// progress is cleared before the turn-end command goes out, so no half-finished drag or
        /// selection survives into the next turn.
        /// </summary>
        private void onTurnEndClickCallback(TurnEndButton turnEndButton)
        {
            if (!canControl)
            {
                return;
            }

            if (isSelectingTarget())
            {
                return;
            }

            sounds.PlaySE("Button", 1);
            resetUse(true, true);
            THHPlayer.cmdTurnEnd(player, game);
        }

        private void onTurnEndPointerEnterCallback(TurnEndButton turnEndButton)
        {
            if (!canControl)
            {
                return;
            }

            turnEndButton.setHighlighted(true);
        }

        private void onTurnEndPointerExitCallback(TurnEndButton turnEndButton)
        {
            if (!canControl)
            {
                return;
            }

            turnEndButton.setHighlighted(false);
        }

        /// <summary>
        /// Clicking empty table cancels whatever card use or target selection is in progress.
        /// </summary>
        private void onClickNoWhere(BattleTable table, PointerEventData pointer)
        {
            if (!canControl)
            {
                return;
            }

            resetUse(true, true);
        }

        private void onItemPointerEnterCallback(Item item, PointerEventData pointer)
        {
            startHover(item);
        }

        private void onItemPointerExitCallback(Item item, PointerEventData pointer)
        {
            stopHover();
        }

        /// <summary>
        /// A click on a zoomed hand's blocker zooms it back out together with its owner's gem.
        /// </summary>
        private void onHandListBlockerClickCallback(HandList list)
        {
            Gem gem = list == table.SelfHandList
                ? table.SelfGem
                : table.EnemyGem;

            if (list.isZoomIn)
            {
                zoomHand(gem, list, false);
            }
        }

        /// <summary>
        /// Clicking the card currently being used does nothing, and this handler does not check
        /// canControl. Otherwise a click toggles zoom: a zoomed hand zooms out, and a collapsed
        /// hand zooms in only when the clicked card is visible to this player, so hidden hands
        /// cannot be expanded.
        /// </summary>
        private void onHandItemClickCallback(HandItem hand, HandList list, PointerEventData pointer)
        {
            Card handCard = getCard(hand);
            if (usingCard == handCard)
            {
                return;
            }

            Gem gem = list == table.SelfHandList
                ? table.SelfGem
                : table.EnemyGem;

            if (list.isZoomIn)
            {
                // Only a hover on this same item is cleared.
                if (_hoveredHand == hand)
                {
                    stopHover();
                }

                zoomHand(gem, list, false);
            }
            else
            {
                if (canSeeCard(handCard))
                {
                    startHover(hand);
                    zoomHand(gem, list, true);
                }
            }
        }

        /// <summary>
        /// Dragging starts using this card unless another card is already selecting targets;
        /// ignoreAlign lets the item follow the pointer instead of snapping to its slot in the hand
        /// layout.
        /// </summary>
        private void onHandItemBeginDragCallback(HandItem hand, HandList list, PointerEventData pointer)
        {
            if (!canControl)
            {
                return;
            }

            if (!hand.isDraggable)
            {
                return;
            }

            Card card = getCard(hand);
            if (isSelectingTargetForOtherCards(card))
            {
                return;
            }

            usingCard = card;
            hand.ignoreAlign = true;
        }

        /// <summary>
        /// Per-frame drag handling. Over the hand area or below the screen the card just follows
        /// the pointer and any servant gap closes. Elsewhere the card must be playable: servants
        /// open a gap at the field index the pointer x maps to, and targeted spells switch to drag
        /// target selection, after which the card stops following and the arrow shows the aim.
        /// </summary>
        private void onHandItemDragCallback(HandItem hand, HandList list, PointerEventData pointer)
        {
            if (!canControl)
            {
                return;
            }

            if (!hand.isDraggable)
            {
                return;
            }

            Card card = getCard(hand);

            if (isSelectingTargetForOtherCards(card))
            {
                return;
            }

            // Another card became the using card, or the use was reset; this drag is abandoned.
            if (usingCard != card)
            {
                resetUse();
                return;
            }

            bool setPosDirectly = true;

            Vector2 screenPos = pointer.position;
            Vector3 worldPos = ScreenToWorldPosition(screenPos);
            Vector3 tablePos = WorldToTablePosition(worldPos);

            Vector3 handList = table.SelfHandList.transform.InverseTransformPoint(worldPos);
            // screenPos.y < 0 means the pointer has left the bottom of the screen, which counts as
            // being back over the hand.
            if (table.SelfHandList.containsPosition(handList) || screenPos.y < 0)
            {
                if (THHCard.isServant(card))
                {
                    table.SelfField.setPreviewPosition(-1);
                }
            }
            else
            {
                stopHover();
                // Leaving the hand with an unplayable card shows the reason and snaps the card
                // back.
                if (!canCardBeControlled(card, out string info))
                {
                    showErrorTip(info);
                    resetUse();
                    return;
                }

                if (THHCard.isServant(card))
                {
                    int index = calcIndexInField(tablePos.x);
                    table.SelfField.setPreviewPosition(index);
                }
                else if (THHCard.isSpell(card) && THHCard.isNeedTarget(card, game))
                {
                    // startSelectingTargetForSpell returns at once when a selection is already
                    // active, so calling it on every drag frame does not restart the selection.
                    startSelectingTargetForSpell(card, TargetSelectMode.Drag);
                    setPosDirectly = false;
                }
            }

            // Only x and z follow the pointer; the card keeps its own height above the table.
            if (setPosDirectly)
            {
                Vector3 handLocalPos = WorldToTablePosition(hand.transform.position);
                handLocalPos.x = tablePos.x;
                handLocalPos.z = tablePos.z;
                hand.transform.position = TableToWorldPosition(handLocalPos);
            }
        }

        /// <summary>
        /// Drop handling for the own hand only. Dropping over the hand or off the bottom of the
        /// screen cancels; dropping elsewhere plays the card if it is still in the player's hand
        /// and usable.
        /// </summary>
        private void onHandItemEndDragCallback(HandItem hand, HandList list, PointerEventData pointer)
        {
            if (!canControl)
            {
                return;
            }

            if (list != table.SelfHandList)
            {
                return;
            }

            Card card = getCard(hand);
            if (isSelectingTargetForOtherCards(card))
            {
                return;
            }

            // The card may have left the hand during the drag; the use is then abandoned rather
            // than played.
            if (usingCard != card || card.pile != THHPlayer.getHand(player))
            {
                resetUse();
                return;
            }

            Vector2 screenPos = pointer.position;
            Vector3 worldPos = ScreenToWorldPosition(screenPos);
            Vector3 handBasePos = table.SelfHandList.transform.InverseTransformPoint(worldPos);

            // Same hand-area test as during the drag, so a card dropped where it was shown
            // following the hand is returned rather than played.
            if (table.SelfHandList.containsPosition(handBasePos) || screenPos.y < 0)
            {
                resetUse();
            }
            else
            {
                if (!canCardBeControlled(card, out string info))
                {
                    showErrorTip(info);
                    resetUse();
                    return;
                }

                playHand(card, pointer, TargetSelectMode.Drag);
            }
        }

        /// <summary>
        /// Nothing happens for an empty list. A visible card is raised; a collapsed hand shows a
        /// tip with the hand count next to the pointer, while a zoomed hand starts the hover card
        /// display instead.
        /// </summary>
        private void onHandItemPointerEnterCallback(HandItem hand, HandList list, PointerEventData pointer)
        {
            if (list.count <= 0)
            {
                return;
            }

            bool isSelf = list != table.SelfHandList;
            Card card = getCard(hand);
            if (canSeeCard(card))
            {
                hand.startHovered(isSelf);
            }

            // The tip box is bound to this hand item, so only its own exit removes it.
            if (!list.isZoomIn)
            {
                int handCount = list.count;
                showTipBox(lang._(TAB_CARD_NUMBER, handCount), hand.gameObject);
                Vector3 pos = ScreenToTablePosition(pointer.position);
                pos.y = 0;
                setTipboxPosition(pos);
            }
            else
            {
                startHover(hand);
            }
        }

        /// <summary>
        /// Ends every hover effect of the item: the raise, the tip box if this item owns it, and
        /// the card display.
        /// </summary>
        private void onHandItemPointerExitCallback(HandItem hand, HandList list, PointerEventData pointer)
        {
            hand.stopHovered();
            hideTipBoxFromObject(hand.gameObject);
            stopHover();
        }

        private void onMasterClickCallback(Master master, PointerEventData pointer)
        {
        }

        /// <summary>
        /// Click-mode selection is confirmed on pointer-up over a master; drag-mode selection is
        /// confirmed in the end-drag handlers instead.
        /// </summary>
        private void onMasterPointerUpCallback(Master master, PointerEventData pointer)
        {
            if (!canControl)
            {
                return;
            }

            if (!isSelectingTargetMode(TargetSelectMode.Click))
            {
                return;
            }

            Card card = getCard(master);

            tryConfirmTarget(card);
        }

        private void onMasterBeginDragCallback(Master master, PointerEventData pointer)
        {
        }

        /// <summary>
        /// Attack gesture for a master. Once the pointer is farther than masterAttackThreshold from
        /// the master in table space, attack selection starts with every field card the master may
        /// attack; moving back inside the threshold cancels the selection. The attack sound plays
        /// only when attack selection is not already active.
        /// </summary>
        private void onMasterDragCallback(Master master, PointerEventData pointer)
        {
            if (!canControl)
            {
                return;
            }

            Card card = getCard(master);

            if (isSelectingTargetForOtherCards(card))
            {
                return;
            }

            if (!canCardBeControlled(card))
            {
                return;
            }

            Vector2 screenPos = pointer.position;
            Vector3 screenTablePos = ScreenToTablePosition(screenPos);

            if (Vector3.Distance(WorldToTablePosition(master.transform.position), screenTablePos) > masterAttackThreshold)
            {
                Card[] targets = THHGame.findAllCardsInField(game, c =>
                {
                    if (!THHCard.isAttackable(card, game, c, out string s))
                    {
                        return false;
                    }

                    return true;
                });
                if (targetSelectType != TargetSelectType.Attack)
                {
                    playCustomSound(getCardDescriptor(card).define, "OnAttack");
                    startSelectingTargetForAttack(card, targets, TargetSelectMode.Drag);
                }
            }
            else
            {
                // Inside the threshold the selection is cancelled even when it belongs to this
                // card, which lets the player abort by dragging back.
                cancelTargetSelect();
            }
        }

        /// <summary>
        /// Drag release for a master matters only while this card is selecting targets in drag
        /// mode; if the pointer is not over a valid target the selection is cancelled.
        /// </summary>
        private void onMasterEndDragCallback(Master master, PointerEventData pointer)
        {
            if (!canControl)
            {
                return;
            }

            Card card = getCard(master);

            if (!isSelectingTargetForCard(card))
            {
                return;
            }

            if (!canCardBeControlled(card))
            {
                return;
            }

            if (!isSelectingTargetMode(TargetSelectMode.Drag))
            {
                return;
            }

            if (!tryConfirmTargetByPointer(pointer))
            {
                cancelTargetSelect();
            }
        }

        /// <summary>
        /// Clicking the own skill uses it directly when it needs no target; targeted skills are
        /// used by dragging instead.
        /// </summary>
        private void onSkillClickCallback(Skill skill, PointerEventData pointer)
        {
            if (!canControl)
            {
                return;
            }

            if (!isLocalTurn)
            {
                return;
            }

            Card card = THHPlayer.getSkill(player);

            if (isSelectingTargetForOtherCards(card))
            {
                return;
            }

            if (!canCardBeControlled(card, out string info))
            {
                showErrorTip(info);
                return;
            }

            if (!THHCard.isNeedTarget(card, game))
            {
                THHPlayer.cmdUse(player, game, card);
            }
        }

        private void onSkillBeginDragCallback(Skill skill, PointerEventData pointer)
        {
        }

        /// <summary>
        /// Same distance pattern as attacking: beyond skillDragThreshold a targeted skill starts
        /// drag selection, and closer in the selection is cancelled. Untargeted skills do nothing
        /// on drag.
        /// </summary>
        private void onSkillDragCallback(Skill skill, PointerEventData pointer)
        {
            if (!canControl)
            {
                return;
            }

            if (!isLocalTurn)
            {
                return;
            }

            Card card = THHPlayer.getSkill(player);

            if (isSelectingTargetForOtherCards(card))
            {
                return;
            }

            if (!canCardBeControlled(card, out string info))
            {
                showErrorTip(info);
                return;
            }

            Vector3 tablePos = ScreenToTablePosition(pointer.position);
            if (Vector3.Distance(WorldToTablePosition(skill.transform.position), tablePos) > skillDragThreshold)
            {
                if (THHCard.isNeedTarget(card, game))
                {
                    startSelectingTargetForUse(card, TargetSelectMode.Drag);
                }
            }
            else
            {
                cancelTargetSelect();
            }
        }

        private void onSkillEndDragCallback(Skill skill, PointerEventData pointer)
        {
            if (!canControl)
            {
                return;
            }

            // If the local turn ended during the drag, the selection is dropped.
            if (!isLocalTurn)
            {
                cancelTargetSelect();
                return;
            }

            Card card = THHPlayer.getSkill(player);

            if (!isSelectingTargetForCard(card))
            {
                return;
            }

            if (!canCardBeControlled(card, out string info))
            {
                showErrorTip(info);
                cancelTargetSelect();
                return;
            }

            if (!isSelectingTargetMode(TargetSelectMode.Drag))
            {
                return;
            }

            if (!tryConfirmTargetByPointer(pointer))
            {
                cancelTargetSelect();
            }
        }

        private void onSkillPointerExitCallback(Skill skill, PointerEventData pointer)
        {
            hideTipBoxFromObject(skill.gameObject);
        }

        /// <summary>
        /// Fires for both skills, since Awake wires pointer enter and exit for the enemy skill as
        /// well; the tip shows the runtime description of whichever side's skill is hovered.
        /// </summary>
        private void onSkillPointerEnterCallback(Skill skill, PointerEventData pointer)
        {
            Card card;

            if (skill == table.SelfSkill)
            {
                card = THHPlayer.getSkill(player);
            }
            else
            {
                card = THHPlayer.getSkill(THHGame.getOpponent(game, player));
            }

            string tip = getCardDesc(game, card);
            showTipBox(tip, skill.gameObject);
            Vector3 pos = ScreenToTablePosition(pointer.position);
            pos.y = 0;

            setTipboxPosition(pos);
        }

        private void onServantBeginDragCallback(Servant servant, Field field, PointerEventData pointer)
        {
        }

        private void onServantClickCallback(Servant servant, Field field, PointerEventData pointer)
        {
        }

        private void onServantPointerUpCallback(Servant master, Field field, PointerEventData pointer)
        {
            if (!canControl)
            {
                return;
            }

            if (!isSelectingTargetMode(TargetSelectMode.Click))
            {
                return;
            }

            Card card = getCard(master);

            tryConfirmTarget(card);
        }

        private void onServantPointerEnterCallback(Servant servant, Field field, PointerEventData pointer)
        {
            startHover(servant);
        }

        private void onServantPointerExitCallback(Servant servant, Field field, PointerEventData pointer)
        {
            stopHover();
        }

        /// <summary>
        /// Servant counterpart of onMasterDragCallback, using servantAttackThreshold; here the
        /// controllability check runs before the other-card selection check.
        /// </summary>
        private void onServantDragCallback(Servant servant, Field field, PointerEventData pointer)
        {
            if (!canControl)
            {
                return;
            }

            Card card = getCard(servant);

            if (!canCardBeControlled(card))
            {
                return;
            }

            if (isSelectingTargetForOtherCards(card))
            {
                return;
            }

            Vector2 screenPos = pointer.position;
            Vector3 screenTablePos = ScreenToTablePosition(screenPos);

            if (Vector3.Distance(WorldToTablePosition(servant.transform.position), screenTablePos) > servantAttackThreshold)
            {
                Card[] targets = THHGame.findAllCardsInField(game, c =>
                {
                    if (!THHCard.isAttackable(card, game, c, out string s))
                    {
                        return false;
                    }

                    return true;
                });
                if (targetSelectType != TargetSelectType.Attack)
                {
                    playCustomSound(getCardDescriptor(card).define, "OnAttack");
                    startSelectingTargetForAttack(card, targets, TargetSelectMode.Drag);
                }
            }
            else
            {
                cancelTargetSelect();
            }
        }

        private void onServantEndDragCallback(Servant servant, Field field, PointerEventData pointer)
        {
            if (!canControl)
            {
                return;
            }

            Card card = getCard(servant);

            if (!isSelectingTargetForCard(card))
            {
                return;
            }

            if (!canCardBeControlled(card))
            {
                return;
            }

            if (!isSelectingTargetMode(TargetSelectMode.Drag))
            {
                return;
            }

            if (!tryConfirmTargetByPointer(pointer))
            {
                cancelTargetSelect();
            }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// A deck click opens the pile panel: the own deck always, the opponent's only with
        /// canSeeAllCards, and neither during target selection.
        /// </summary>
        private void onDeckClickCallback(Deck deck, PointerEventData pointer)
        {
            if (isSelectingTarget())
            {
                return;
            }

            Player deckPlayer = deck == table.SelfDeck
                ? player
                : THHGame.getOpponent(game, player);

            // The opponent's deck stays closed unless every card may be seen.
            if (deckPlayer != player && !canSeeAllCards)
            {
                return;
            }

            bool isSelf = deckPlayer == player;
            string title = lang._(isSelf
                ? TAB_YOUR_BOX
                : TAB_OPPO_DECK);
            viewDeckPanel(title, deckPlayer, "Deck");
        }

        private void onDeckPointerEnterCallback(Deck deck, PointerEventData pointer)
        {
            showDeckTipbox(deck, pointer);
        }

        private void onDeckPointerExitCallback(Deck deck, PointerEventData pointer)
        {
            hideTipBoxFromObject(deck.gameObject);
        }

        /// <summary>
        /// Same rules as the deck click, showing the grave pile instead.
        /// </summary>
        private void onGraveClickCallback(Deck grave, PointerEventData pointer)
        {
            if (isSelectingTarget())
            {
                return;
            }

            Player deckPlayer = grave == table.SelfGrave
                ? player
                : THHGame.getOpponent(game, player);

            if (deckPlayer != player && !canSeeAllCards)
            {
                return;
            }

            bool isSelf = deckPlayer == player;
            string title = lang._(isSelf
                ? TAB_YOUR_GRAVEYARD
                : TAB_OPPO_GRAVEYARD);

            viewDeckPanel(title, deckPlayer, "Grave");
        }

        private void onGravePointerEnterCallback(Deck deck, PointerEventData pointer)
        {
            showDeckTipbox(deck, pointer);
        }

        private void onGravePointerExitCallback(Deck deck, PointerEventData pointer)
        {
            hideTipBoxFromObject(deck.gameObject);
        }

        /// <summary>
        /// Head items (secrets) share the hover path with servants and items.
        /// </summary>
        private void onHeadItemPointerEnterCallback(Secret headItem, HeadSlots headSlots)
        {
            startHover(headItem);
        }

        private void onHeadItemPointerExitCallback(Secret headItem, HeadSlots headSlots)
        {
            stopHover();
        }

        #endregion

        #region Hover

        /// <summary>
        /// World-space distance, converted to table units when deciding which way a hover display
        /// is pushed.
        /// </summary>
        [SerializeField] private float _verticalExtents = 2.4f;
        /// <summary>
        /// _tipTimer hides the error tip after its 2-unit duration; the other two delay the hover
        /// card display by 0.25 and the token/keyword pop-up by 0.5.
        /// </summary>
        [SerializeField] private BJSYGameCore.Timer _tipTimer = new BJSYGameCore.Timer { duration = 2 };
        [SerializeField] private BJSYGameCore.Timer _showCardTimer = new BJSYGameCore.Timer { duration = 0.25f };
        [SerializeField] private BJSYGameCore.Timer _popupCardTimer = new BJSYGameCore.Timer { duration = 0.5f };

        /// <summary>
        /// Every hover start restarts both timers; Update shows the displays once they expire.
        /// </summary>
        private void startHoverTimer()
        {
            _showCardTimer.start();
            _popupCardTimer.start();
        }

        private void startHover(Secret headItem)
        {
            startHoverTimer();
            _hoveredHeadItem = headItem;
        }

        private void startHover(Servant servant)
        {
            startHoverTimer();
            _hoveredServant = servant;
        }

        private void startHover(Item item)
        {
            startHoverTimer();
            _hoveredItem = item;
        }

        private void startHover(HandItem hand)
        {
            startHoverTimer();
            _hoveredHand = hand;
        }

        private void startHoverPilePanelItem(TableCard card)
        {
            startHoverTimer();
            _hoveredPileCard = card;
        }

        private void startHoverDiscoverItem(TableCard card)
        {
            startHoverTimer();
            _hoveredDiscoverCard = card;
        }

        private void startHoverMulliganItem(CardUIItem card)
        {
            startHoverTimer();
            _hoveredMulliganItem = card;
        }

        private void startHoverOpponentCustomCardsItem(CardUIItem card)
        {
            startHoverTimer();
            _hoveredOpponentCustomCardsItem = card;
        }

        private void startHoverRatingCardItem(RatingCardItem card)
        {
            startHoverTimer();
            _hoveredRatingCardItem = card;
        }

        /// <summary>
        /// Clears every hover target at once, so a new hover replaces rather than stacks, then
        /// resets both timers and hides both displays.
        /// </summary>
        private void stopHover()
        {
            _hoveredServant = null;
            _hoveredItem = null;
            _hoveredHeadItem = null;
            _hoveredHand = null;
            _hoveredPileCard = null;
            _hoveredDiscoverCard = null;
            _hoveredMulliganItem = null;
            _hoveredOpponentCustomCardsItem = null;
            _hoveredRatingCardItem = null;

            clearCardDisplayerData();
            clearPopUpData();
        }

        /// <summary>
        /// Turns an object's position into the table position for its hover display. With
        /// autoOffset, an object whose z is farther from the centre than centre z minus the
        /// vertical extent is pushed 250 units in z toward the centre; any other is pushed 250
        /// units in x toward the centre.
        /// </summary>
        private Vector3 getTransformHoveringPosition(Transform transform, bool autoOffset = true)
        {
            Vector3 worldPos = transform.position;
            Vector3 tablePos = WorldToTablePosition(worldPos);
            if (autoOffset)
            {
                Vector3 center = WorldToTablePosition(table.CenterDisplayTransform.position);
                // Example: centre z 300 and an extent converting to 50 give a limit of 250; an
                // object at z 20 has |20 - 300| = 280 > 250, so it moves to z 270.
                if (Mathf.Abs(tablePos.z - center.z) > center.z - WorldToTableDistance(_verticalExtents))
                {
                    tablePos.z += tablePos.z < center.z
                        ? 250
                        : -250;
                }
                else
                {
                    tablePos.x += tablePos.x < center.x
                        ? 250
                        : -250;
                }
            }

            return tablePos;
        }

        /// <summary>
        /// async void. The displayer takes the target's x and y while keeping its own z in its
        /// parent's space, is filled from the descriptor, and then awaits buff rows before the card
        /// counts as displayed.
        /// </summary>
        private async void showCardDisplayer(Vector3 targetPosition, CardDescriptor desc)
        {
            Vector3 localPos = ui.CardDisplayerObj.transform.parent.InverseTransformPoint(targetPosition);
            Vector3 displayerPos = ui.CardDisplayerObj.transform.localPosition;
            displayerPos.x = localPos.x;
            displayerPos.y = localPos.y;
            ui.CardDisplayerObj.transform.localPosition = displayerPos;
            ui.CardDisplayer.setVisible(true);
            setCardDesc(ui.CardDisplayer.card, desc);
            ui.CardDisplayer.card.setFaceup(true, true);
            // Innate buffs are left out of the displayed list.
            var buffs = desc.getBuffs()
                .Where(b => !(b.define is IInnateBuffDefine));
            var buffViewData = await getCardBuffViewDatas(buffs);
            ui.CardDisplayer.setBuffs(buffViewData);
            ui.CardDisplayer.limitCanvasHeight();
            _isDisplayingCard = true;
        }

        private void hideCardDisplayer()
        {
            ui.CardDisplayer.setVisible(false);
            _isDisplayingCard = false;
        }

        private void clearCardDisplayerData()
        {
            _showCardTimer.reset();
            hideCardDisplayer();
        }

        /// <summary>
        /// Only servants, items and head items give a position here. Inactive objects return false,
        /// so displays never appear for hidden UI.
        /// </summary>
        private bool tryGetHoveringPosition(out Vector3 position)
        {
            Transform transform = null;
            if (_hoveredServant != null)
            {
                transform = _hoveredServant.transform;
            }
            else if (_hoveredItem != null)
            {
                transform = _hoveredItem.transform;
            }
            else if (_hoveredHeadItem != null)
            {
                Card secretCard = getCardBySecret(_hoveredHeadItem);

                // A non-trap head item always counts; a trap only when this player can see it.
                if (!THHCard.isTrap(secretCard, game) || canSeeCard(secretCard))
                {
                    transform = _hoveredHeadItem.transform;
                }
            }

            if (transform && transform.gameObject.activeInHierarchy)
            {
                position = getTransformHoveringPosition(transform);
                return true;
            }

            position = Vector3.zero;
            return false;
        }

        /// <summary>
        /// Same priority as tryGetHoveringPosition: servant, then item, then a visible head item.
        /// </summary>
        private Card getHoveringCard()
        {
            if (_hoveredServant != null)
            {
                return getCard(_hoveredServant);
            }

            if (_hoveredItem != null)
            {
                return getCardByItem(_hoveredItem);
            }

            if (_hoveredHeadItem != null)
            {
                Card secretCard = getCardBySecret(_hoveredHeadItem);
                if (!THHCard.isTrap(secretCard, game) || canSeeCard(secretCard))
                {
                    return secretCard;
                }
            }

            return null;
        }

        private void setCardPopUpPosition(Vector3 targetPosition)
        {
            Vector3 worldPos = TableToWorldPosition(targetPosition);
            ui.CardPopUp.setPosition(worldPos);
        }

        /// <summary>
        /// async void; the pop-up may finish showing after the hover has moved on, and Update then
        /// hides it once no hover position remains.
        /// </summary>
        private async void showCardPopUp(Vector3 targetPosition, CardDefine tokenDefine, string[] keywords)
        {
            Vector3 worldPos = TableToWorldPosition(targetPosition);
            CardSkinData skin = getCardSkin(tokenDefine).Item2;
            await ui.CardPopUp.show(worldPos, tokenDefine, skin, cardManager, table.Camera, keywords);
        }

        private void hideCardPopUp()
        {
            ui.CardPopUp.hide();
            _isPopingUpCard = false;
        }

        private void clearPopUpData()
        {
            _popupCardTimer.reset();
            hideCardPopUp();
        }

        /// <summary>
        /// Extends tryGetHoveringPosition with hand, pile-panel, discover, mulligan, opponent
        /// custom-card and rating items, in that priority; these extra sources use their own
        /// position without the edge offset.
        /// </summary>
        private bool tryGetPopupHoveringPosition(out Vector3 position)
        {
            if (tryGetHoveringPosition(out position))
            {
                return true;
            }

            Transform transform = null;
            if (_hoveredHand != null)
            {
                transform = _hoveredHand.card.positionLerp.transform;
            }
            else if (_hoveredPileCard != null)
            {
                transform = _hoveredPileCard.transform;
            }
            else if (_hoveredDiscoverCard != null)
            {
                transform = _hoveredDiscoverCard.transform;
            }
            else if (_hoveredMulliganItem != null)
            {
                transform = _hoveredMulliganItem.transform;
            }
            else if (_hoveredOpponentCustomCardsItem != null)
            {
                transform = _hoveredOpponentCustomCardsItem.transform;
            }
            else if (_hoveredRatingCardItem != null)
            {
                transform = _hoveredRatingCardItem.transform;
            }

            if (transform && transform.gameObject.activeInHierarchy)
            {
                position = getTransformHoveringPosition(transform, false);
                return true;
            }

            position = Vector3.zero;
            return false;
        }

        /// <summary>
        /// Maps the hovered UI item back to an engine card. Pile-panel and discover items are found
        /// by their index in the panel, which must line up with the id list or choice array they
        /// were built from.
        /// </summary>
        private Card getPopupHoveringCard()
        {
            var card = getHoveringCard();
            if (card != null)
            {
                return card;
            }

            if (_hoveredHand != null)
            {
                return getCard(_hoveredHand);
            }

            if (_hoveredPileCard != null)
            {
                int index = ui.PilePanel.indexOf(_hoveredPileCard);
                // getDeckCardIds repeats the ordering used to fill the panel, so index i refers to
                // the same card while the pile is unchanged.
                int cardId = getDeckCardIds(_viewingDeckPlayer, _viewingDeckName).ElementAt(index);
                return game.getCard(cardId);
            }

            if (_hoveredDiscoverCard != null && _cardChooseMode == CardChooseMode.Card)
            {
                int index = table.Discover.indexOf(_hoveredDiscoverCard);
                int cardId = _choosingCards.ElementAt(index);
                return game.getCard(cardId);
            }

            // Mulligan items are indexed in the player's initial-card order, the same order
            // showStartDialog used to add them.
            MulliganCardItem mulliganItem = _hoveredMulliganItem as MulliganCardItem;
            if (mulliganItem != null)
            {
                int mulliganCardIndex = ui.StartDialog.getMulliganDialog().indexOf(mulliganItem);
                return(THHPlayer.getInit(player)[mulliganCardIndex]);
            }

            return null;
        }

        /// <summary>
        /// Returns the first token of the hovered card's define, or null. The define comes from the
        /// engine card, a define-mode discover choice, or the opponent custom-card list in the
        /// start or rating dialog, where item index equals array index.
        /// </summary>
        private CardDefine getPopupHoveringCardToken()
        {
            Card card = getPopupHoveringCard();

            CardDefine define = null;
            if (card != null)
            {
                define = card.define;
            }
            else if (_hoveredDiscoverCard != null && _cardChooseMode == CardChooseMode.CardDefine)
            {
                int index = table.Discover.indexOf(_hoveredDiscoverCard);
                DefineReference defRef = _choosingCardDefineRefs.ElementAt(index);
                define = game.getDefine(defRef);
            }
            else if (_hoveredOpponentCustomCardsItem != null)
            {
                int index = ui.StartDialog.getOpponentCustomCards().indexOf(_hoveredOpponentCustomCardsItem);
                define = _opponentCustomCards[index];
            }
            else if (_hoveredRatingCardItem != null)
            {
                int index = ui.GameResultDialog.ratingDialog.indexOf(_hoveredRatingCardItem);
                define = _opponentCustomCards[index];
            }

            if (define == null)
            {
                return null;
            }

            var tokens = getCardTokens(define);
            if (tokens == null)
            {
                return null;
            }

            return tokens.FirstOrDefault();
        }

        /// <summary>
        /// Keywords come only from an engine card or a define-mode discover choice; every other
        /// hover source gives null.
        /// </summary>
        private string[] getPopupHoveringCardKeywords()
        {
            Card card = getPopupHoveringCard();

            string[] keywords = null;
            if (card != null)
            {
                keywords = getCardDefineReferedKeywords(card.define);
            }
            else if (_hoveredDiscoverCard != null && _cardChooseMode == CardChooseMode.CardDefine)
            {
                int index = table.Discover.indexOf(_hoveredDiscoverCard);
                DefineReference defRef = _choosingCardDefineRefs.ElementAt(index);
                CardDefine define = game.getDefine(defRef);
                keywords = getCardDefineReferedKeywords(define);
            }

            return keywords;
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Buff list limits: at most 15 rows, names cut to 10 characters and descriptions to 32
        /// before the ellipsis template is applied.
        /// </summary>
        [SerializeField] private int _maxBuffDisplayCount = 15;
        [SerializeField] private int _maxBuffNameLength = 10;
        [SerializeField] private int _maxBuffDescLength = 32;

        /// <summary>
        /// Field insertion index for a drop at table x: one past the last servant whose x is left
        /// of it. Example: servants at x -100, 0 and 100 with x = 30 give 2; an empty field gives
        /// 0.
        /// </summary>
        private int calcIndexInField(float x)
        {
            int index = 0;
            Field field = table.SelfField;
            if (field.Count > 0)
            {
                for (int i = 0; i < field.Count; i++)
                {
                    var servant = field[i];
                    if (WorldToTablePosition(servant.transform.position).x < x)
                    {
                        index = i + 1;
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Collapses runs of consecutive buffs with the same define reference into one row with a
        /// count, so the same buff separated by another stays as two rows. Example: A, A, B, A
        /// gives rows A×2, B, A.
        /// </summary>
        private async Task<CardBuffListItemViewData[]> getCardBuffViewDatas(IEnumerable<Buff> buffs)
        {
            var buffCountList = new List<(DefineReference defRef, int count)>();
            DefineReference lastDef = null;
            foreach (Buff buff in buffs)
            {
                var defRef = buff.define.getDefineRef();
                if (lastDef == defRef && buffCountList.Count > 0)
                {
                    var lastItem = buffCountList[buffCountList.Count - 1];
                    // The tuple is a value copy, so it must be written back after incrementing.
                    lastItem.count++;
                    buffCountList[buffCountList.Count - 1] = lastItem;
                }
                else
                {
                    lastDef = defRef;
                    buffCountList.Add((defRef, 1));
                }
            }

            int count = Mathf.Min(buffCountList.Count, _maxBuffDisplayCount);
            CardBuffListItemViewData[] viewDatas = new CardBuffListItemViewData[count];
            for (int i = 0; i < viewDatas.Length; i++)
            {
                var pair = buffCountList[i];
                DefineReference animRef = pair.defRef;
                int buffCount = pair.count;
                var buffDef = game.getBuffDefine(animRef);

                Sprite sprite;
                string name;
                string desc;
                if (buffDef == null)
                {
                    sprite = cardManager.getDefaultSprite();
                    name = lang._("未知增益") ?? string.Empty;
                    desc = lang._("不知道这是干什么的……") ?? string.Empty;
                }
                else
                {
                    getCardPoolReference(buffDef.cardPoolId);
                    sprite = await loadBuffImage(buffDef);
                    name = getBuffName(buffDef) ?? string.Empty;
                    desc = getBuffDescription(buffDef) ?? string.Empty;
                }

                // Truncation runs before the count is added, so the ×n suffix is never cut off.
                if (name.Length > _maxBuffNameLength)
                {
                    name = lang._("{0}...", name.Substring(0, _maxBuffNameLength));
                }

                if (desc.Length > _maxBuffDescLength)
                {
                    desc = lang._("{0}...", desc.Substring(0, _maxBuffDescLength));
                }

                // Only rows that merged more than one buff get the count template.
                if (buffCount > 1)
                {
                    name = lang._(CARD_BUFF_LIST_MULTIPLE_TEMPLATE, name, buffCount);
                }

                var data = new CardBuffListItemViewData
                {
                    sprite = sprite,
                    name = name,
                    desc = desc
                };
                viewDatas[i] = data;
            }

            return viewDatas;
        }

        #endregion

        #region Deck and Grave

        /// <summary>
        /// Id lists mirror the engine's decks and graves per side. They feed the tip counts and the
        /// pile panel, and change only through the add and remove methods.
        /// </summary>
        private List<int> _selfDeckList = new List<int>();
        private List<int> _enemyDeckList = new List<int>();
        private List<int> _selfGraveList = new List<int>();
        private List<int> _enemyGraveList = new List<int>();
        /// <summary>
        /// Card id mapped to the table card shown while that card travels between places;
        /// tryGetMovingCard prunes destroyed entries.
        /// </summary>
        private Dictionary<int, TableCard> _movingCardDic = new Dictionary<int, TableCard>();

        /// <summary>
        /// Clears the lists first, so calling this again rebuilds them rather than appending
        /// duplicates.
        /// </summary>
        private void initDecksAndGraves()
        {
            _selfDeckList.Clear();
            _enemyDeckList.Clear();
            _selfGraveList.Clear();
            _enemyGraveList.Clear();
            foreach (Player playerItem in game.players)
            {
                foreach (Card card in THHPlayer.getDeck(playerItem))
                {
                    addCardToDeck(playerItem, card.id);
                }

                foreach (Card card in THHPlayer.getGrave(playerItem))
                {
                    addCardToGrave(playerItem, card.id);
                }
            }
        }

        private void showDeckTipbox(Deck deck, PointerEventData pointer)
        {
            showDeckTipbox(deck);
            Vector3 pos = ScreenToTablePosition(pointer.position);
            pos.y = 0;
            setTipboxPosition(pos);
        }

        /// <summary>
        /// Decks and graves share the Deck type; object identity decides the side and the pile.
        /// Empty graves and decks use their own texts, and the empty-deck text differs by side.
        /// </summary>
        private void showDeckTipbox(Deck deck)
        {
            bool isSelf = deck == table.SelfDeck || deck == table.SelfGrave;
            string tip;
            if (deck == table.SelfGrave || deck == table.EnemyGrave)
            {
                var list = isSelf
                    ? _selfGraveList
                    : _enemyGraveList;
                tip = list.Count > 0
                    ? lang._(TAB_GRAVEYARD_HAS, list.Count)
                    : lang._(TAB_GRAVEYARD_NULL);
            }
            else
            {
                var list = isSelf
                    ? _selfDeckList
                    : _enemyDeckList;
                tip = list.Count > 0
                    ? lang._(TAB_BOX_HAS, list.Count)
                    : lang._(isSelf
                        ? TAB_YOUR_NO_HAVE_CARD
                        : TAB_OPPONENT_OUT_OF_CARDS);
            }

            showTipBox(tip, deck.gameObject);
        }

        /// <summary>
        /// Refreshes the tip text when the tip currently shown belongs to a deck or grave, so the
        /// counts update while the pointer stays on it.
        /// </summary>
        private void updateDeckTipbox()
        {
            if (_tipboxSource == table.SelfDeck.gameObject)
            {
                showDeckTipbox(table.SelfDeck);
            }
            else if (_tipboxSource == table.EnemyDeck.gameObject)
            {
                showDeckTipbox(table.EnemyDeck);
            }
            else if (_tipboxSource == table.SelfGrave.gameObject)
            {
                showDeckTipbox(table.SelfGrave);
            }
            else if (_tipboxSource == table.EnemyGrave.gameObject)
            {
                showDeckTipbox(table.EnemyGrave);
            }
        }

        /// <summary>
        /// Remembers which player and pile are open so updateDeckPanel can rebuild the panel when
        /// that pile changes.
        /// </summary>
        private void viewDeckPanel(string title, Player player, string pileName)
        {
            ui.PilePanel.setActive(true);
            ui.PilePanel.setTitleText(title);
            _viewingDeckPlayer = player;
            _viewingDeckName = pileName;
            var ids = getDeckCardIds(player, pileName);
            viewDeckPanelCards(ids);
        }

        /// <summary>
        /// Rebuilds every item from scratch, in the order of the given ids.
        /// </summary>
        private void viewDeckPanelCards(IEnumerable<int> idList)
        {
            ui.PilePanel.clearCards();
            foreach (Card card in idList.Select(id => game.getCard(id)))
            {
                PilePanelItem item = ui.PilePanel.addCard();
                CardDescriptor desc = getCardDescriptor(card);
                if (desc == null)
                {
                    // A card without a descriptor gets one from a snapshot reverted with history
                    // index 0.
                    var snapshot = game.snapshotCard(card);
                    game.triggers.revertChanges(snapshot, 0);
                    desc = updateCardDescriptor(snapshot);
                }

                setCardDesc(item.card, desc);
                item.card.setFaceup(true, true);
            }
        }

        private void updateDeckPanel(Deck deckUI)
        {
            Player p = player;
            string pileName = "Deck";
            if (deckUI == table.EnemyDeck || deckUI == table.EnemyGrave)
            {
                p = THHGame.getOpponent(game, player);
            }

            if (deckUI == table.SelfGrave || deckUI == table.EnemyGrave)
            {
                pileName = "Grave";
            }

            updateDeckPanel(p, pileName);
        }

        private void updateDeckPanel(Player player, string pileName)
        {
            if (_viewingDeckPlayer == player && _viewingDeckName == pileName)
            {
                var ids = getDeckCardIds(player, pileName);
                viewDeckPanelCards(ids);
            }
        }

        /// <summary>
        /// Graves keep arrival order; decks are sorted by cost unless canSeeAllCards is set, which
        /// keeps list order.
        /// </summary>
        private bool shouldDeckOrderByCost(string pileName)
        {
            return pileName != "Grave" && !canSeeAllCards;
        }

        private IEnumerable<int> getDeckCardIds(Player player, string pileName)
        {
            bool orderCost = shouldDeckOrderByCost(pileName);

            return getDeckCardIds(player, pileName, orderCost);
        }

        /// <summary>
        /// Ordering is by cost, then pool id, then define id. The sequence is lazy, so it is
        /// evaluated again each time it is enumerated, looking cards up on every key.
        /// </summary>
        private IEnumerable<int> getDeckCardIds(Player player, string pileName, bool orderByCost)
        {
            IEnumerable<int> list = player == this.player
                ? (pileName == "Grave"
                    ? _selfGraveList
                    : _selfDeckList)
                : (pileName == "Grave"
                    ? _enemyGraveList
                    : _enemyDeckList);
            if (orderByCost)
            {
                list = list
                    .OrderBy(c => CardDefineHelper.getCost(game.getCard(c).define))
                    .ThenBy(c => game.getCard(c).define.cardPoolId)
                    .ThenBy(c => game.getCard(c).define.id);
            }

            return list;
        }

        #endregion

        #region Card Control

        /// <summary>
        /// Global input switch read by most handlers.
        /// </summary>
        private bool canControl = true;
        /// <summary>
        /// Custom cards this player rated before, filled by getAlreadyRatedCardsAsync and left out
        /// of a submission.
        /// </summary>
        private List<CardDefine> alreadyRatedCards = new List<CardDefine>();
        /// <summary>
        /// Current vote per custom card; voting the same value again removes the entry.
        /// </summary>
        private Dictionary<CardDefine, bool> _customCardRating = new Dictionary<CardDefine, bool>();

        /// <summary>
        /// The gem and the hand list change together so the gem's expanded state always matches the
        /// hand zoom.
        /// </summary>
        private void zoomHand(Gem gem, HandList handList, bool expand)
        {
            gem.setExpand(expand);
            if (expand)
            {
                handList.zoomIn();
            }
            else
            {
                handList.zoomOut();
            }
        }

        private void hideAllHands()
        {
            zoomHand(table.SelfGem, table.SelfHandList, false);
            zoomHand(table.EnemyGem, table.EnemyHandList, false);
        }

        /// <summary>
        /// Recomputes _requesting from the queue, then refreshes highlights for both masters and
        /// skills, every servant on the table, and the turn-end button.
        /// </summary>
        private void updateAllHighlight()
        {
            _requesting = _animationQueue.Any(a => a is RequestAnimation);
            foreach (Player p in game.players)
            {
                updateCardHighlight(THHPlayer.getMaster(p));
                updateCardHighlight(THHPlayer.getSkill(p));
            }

            foreach (int cardId in cardServantDic.Keys.ToArray())
            {
                Card card = game.getCard(cardId);
                updateCardHighlight(card);
            }

            // The turn-end button is usable only on the player's own local turn while no request
            // animation is queued.
            table.TurnEndButton.setInteractable(
                THHGame.getCurrentPlayer(game) == player
                && !_requesting
                && isLocalTurn);
        }

        private bool canCardBeControlled(Card card)
        {
            return canCardBeControlled(card, out _);
        }

        /// <summary>
        /// Decides whether the local player may act with a card now. Base rule: it is the player's
        /// card, it is the player's turn locally, and no request animation is pending. Then by
        /// pile: hand cards and the skill must be usable, with info receiving the reason, and field
        /// servants and the master must be able to attack; any other case is false.
        /// </summary>
        private bool canCardBeControlled(Card card, out string info)
        {
            info = string.Empty;
            if (card == null)
            {
                return false;
            }

            CardDescriptor desc = getCardDescriptor(card);

            if (desc == null)
            {
                return false;
            }

            bool basicAvaliable = desc.getOwner() == player
                                  && THHGame.getCurrentPlayer(game) == player
                                  && isLocalTurn && !_requesting;

            string pname = card.pile?.name;

            switch (pname)
            {
                case "Hand":
                {
                    bool usable = THHCard.isUsable(card, game, player, out info);
                    return basicAvaliable && usable;
                }
                // The when clauses make a pile name count only for the matching kind of card; for
                // example a non-servant in Field falls to default and cannot be controlled.
                case "Skill" when desc.isSkill():
                {
                    bool usable = THHCard.isUsable(card, game, player, out info);
                    return basicAvaliable && usable;
                }
                case "Field" when THHCard.isServant(card):
                case "Master" when THHCard.isMaster(card):
                {
                    bool usable = THHCard.canAttack(card, game);
                    return basicAvaliable && usable;
                }
                default:
                    return false;
            }
        }

        /// <summary>
        /// A card highlights when it can act and is not the card being used, or when it is a
        /// selectable target of the current selection; target also switches masters and servants to
        /// their target look.
        /// </summary>
        private void updateCardHighlight(Card card)
        {
            if (card == null)
            {
                return;
            }

            CardDescriptor desc = getCardDescriptor(card);
            if (desc == null)
            {
                return;
            }

            // The card being dragged or aimed is not highlighted as available.
            bool near = canCardBeControlled(card) && usingCard != card;

            bool target = isSelectingTarget() && _selectableTargets.Contains(card);

            bool highlight = near || target;

            if (tryGetMaster(desc.id, out Master master))
            {
                master.setHighlight(highlight, target);
            }
            else if (tryGetSkill(desc.id, out Skill skill))
            {
                skill.setHighlight(highlight);
            }
            else if (tryGetServant(desc.id, out Servant servant))
            {
                servant.setHighlight(highlight, target);
            }
        }

        private void updateCardHighlight(int cardId)
        {
            Card card = game.getCard(cardId);
            updateCardHighlight(card);
        }

        public bool isLocalTurn { get; set; }

        public Card usingCard { get; set; }

        #endregion

        #region Target Select

        [TranslateMsg]
        private const string TAB_THIS_INVALIDATION = "这不是一个有效的目标！";

        /// <summary>
        /// Field index for a servant played with a battlecry target; set by addServantPreviewAnim
        /// and sent with the use command.
        /// </summary>
        [SerializeField] private int _servantUsingPosition = -1;
        /// <summary>
        /// Table-space distances the pointer must move from a master or servant before a drag turns
        /// into attack selection.
        /// </summary>
        [SerializeField] private float _servantAttackThreshold = 0.7f;
        [SerializeField] private float _masterAttackThreshold = 0.7f;
        [SerializeField] private float _cardHeight = 3f;
        /// <summary>
        /// Table-space offset at which the pick-order marker is placed above a chosen target.
        /// </summary>
        [SerializeField] private Vector3 _selectionTargetOffset = new Vector3(0, 500, 0);

        public float cardHeight => _cardHeight;

        public float servantAttackThreshold => _servantAttackThreshold;

        public float masterAttackThreshold => _masterAttackThreshold;

        public Card targetSelectingCard { get; set; }

        public TargetSelectType targetSelectType { get; set; }

        public TargetSelectMode targetSelectMode { get; set; }

        /// <summary>
        /// Cards that may still be chosen, and those already chosen in pick order; the pick order
        /// gives each marker its number.
        /// </summary>
        private List<Card> _selectableTargets = new List<Card>();
        private List<Card> _selectedTargets = new List<Card>();

        /// <summary>
        /// Effects that still need targets, narrowed after each pick.
        /// </summary>
        private List<BuffEffectPair> _selectingBuffEffects = new List<BuffEffectPair>();

        private Dictionary<int, SelectionTarget> _selectionTargetDict = new Dictionary<int, SelectionTarget>();

        /// <summary>
        /// Cancelling a battlecry selection also returns the previewed servant to the hand before
        /// the selection state is cleared.
        /// </summary>
        public void cancelTargetSelect()
        {
            if (isSelectingTargetForServantBattlecry())
            {
                tryCancelServantPreviewAnim(targetSelectingCard);
            }
            finishTargetSelect();
        }

        /// <summary>
        /// Clears every part of the selection state and returns the mode to Click as the default
        /// for the next selection, then refreshes highlights and hides the arrow and markers.
        /// </summary>
        public void finishTargetSelect()
        {
            targetSelectingCard = null;
            _servantUsingPosition = 0;

            targetSelectType = TargetSelectType.None;
            targetSelectMode = TargetSelectMode.Click;

            _selectableTargets.Clear();
            _selectedTargets.Clear();

            _selectingBuffEffects.Clear();

            hideAllSelectionTargets();

            updateAllHighlight();
            hideArrow();
        }

        /// <summary>
        /// Resets the card being used: optionally its hand item, then the selection (finished, or
        /// cancelled, which also undoes a servant preview), then optionally the field gap and the
        /// preview registry. Callers that have just sent a use command pass false for
        /// resetHandItem.
        /// </summary>
        public void resetUse(bool resetHandItem = true, bool resetServantPreview = true, bool finishSelectTarget = false)
        {
            if (resetHandItem)
            {
                resetHand(usingCard);
            }

            if (finishSelectTarget)
            {
                finishTargetSelect();
            }
            else
            {
                cancelTargetSelect();
            }

            if (resetServantPreview)
            {
                table.SelfField.setPreviewPosition(-1);
                _servantPreviewAnimDict.Clear();
            }

            usingCard = null;
        }

        /// <summary>
        /// Each startSelecting method does nothing while any selection is active, so the first
        /// selection stands until it ends.
        /// </summary>
        private void startSelectingTargetForSpell(Card card, TargetSelectMode mode)
        {
            if (isSelectingTarget())
            {
                return;
            }

            if (tryGetHand(card, out HandItem hand))
            {
                hand.setSpellReady(true);
            }

            // Targets come from the card's full-target active effects, which are kept so they can
            // be narrowed after each pick.
            var effects = THHCard.getFullTargetActiveEffects(card, game);

            _selectingBuffEffects.Clear();
            _selectingBuffEffects.AddRange(effects);

            Card[] targets = THHCard.getAvaliableTargets(card, game, _selectingBuffEffects);

            enterTargetSelectMode(TargetSelectType.Use, mode, card, targets);
        }

        /// <summary>
        /// Also previews the servant at the chosen field index; cancelTargetSelect undoes that
        /// preview.
        /// </summary>
        private void startSelectingTargetForServantBattlecry(Card card, int index, Vector3 tablePos, TargetSelectMode mode)
        {
            if (isSelectingTarget())
            {
                return;
            }

            var effects = THHCard.getFullTargetActiveEffects(card, game);

            _selectingBuffEffects.Clear();
            _selectingBuffEffects.AddRange(effects);

            Card[] targets = THHCard.getAvaliableTargets(card, game, _selectingBuffEffects);

            enterTargetSelectMode(TargetSelectType.ServantBattlecry, mode, card, targets);
            addServantPreviewAnim(card, index, tablePos);
        }

        private void startSelectingTargetForUse(Card card, TargetSelectMode mode)
        {
            if (isSelectingTarget())
            {
                return;
            }

            var effects = THHCard.getFullTargetActiveEffects(card, game);

            _selectingBuffEffects.Clear();
            _selectingBuffEffects.AddRange(effects);

            Card[] targets = THHCard.getAvaliableTargets(card, game, _selectingBuffEffects);

            enterTargetSelectMode(TargetSelectType.Use, mode, card, targets);
        }

        private void startSelectingTargetForAttack(Card card, Card[] targets, TargetSelectMode mode)
        {
            if (isSelectingTarget())
            {
                return;
            }

            enterTargetSelectMode(TargetSelectType.Attack, mode, card, targets);
        }

        /// <summary>
        /// Entering selection also collapses both hands.
        /// </summary>
        private void enterTargetSelectMode(TargetSelectType type, TargetSelectMode mode, Card card, Card[] targets)
        {
            targetSelectingCard = card;
            targetSelectType = type;
            targetSelectMode = mode;
            setSelectableTargets(targets);
            _selectedTargets.Clear();
            updateAllHighlight();
            hideAllHands();
        }

        private void setSelectableTargets(Card[] targets)
        {
            _selectableTargets.Clear();
            _selectableTargets.AddRange(targets);
        }

        private bool tryConfirmTargetByPointer(PointerEventData pointer)
        {
            if (!isOnTargetCard(pointer, out Card target))
            {
                return false;
            }

            return tryConfirmTarget(target);
        }

        /// <summary>
        /// Use and battlecry share the multi-target flow, while attack takes a single target. With
        /// no selection active this returns false.
        /// </summary>
        private bool tryConfirmTarget(Card target)
        {
            switch (targetSelectType)
            {
                case TargetSelectType.Use:
                case TargetSelectType.ServantBattlecry:
                    return tryConfirmTargetForUse(target);
                case TargetSelectType.Attack:
                    return tryConfirmTargetForAttack(target);
            }

            return false;
        }

        /// <summary>
        /// Validates the target against the remaining effects and the targets chosen so far. If
        /// effects still need targets after adding it, selection continues in Click mode with a new
        /// target set and a numbered marker on the pick; once none remain, the use command goes out
        /// with all targets in pick order and the field index.
        /// </summary>
        private bool tryConfirmTargetForUse(Card target)
        {
            if (target == null)
            {
                return false;
            }

            // Counted before adding, so the first pick's marker shows 1.
            int selectedBefore = _selectedTargets.Count;
            Card selectingCard = targetSelectingCard;
            var effectsBefore = _selectingBuffEffects;

            Card[] alreadyTargets = _selectedTargets.ToArray();
            if (!THHCard.isValidTargetForEffects(selectingCard, game, effectsBefore, target, out string error, alreadyTargets))
            {
                showErrorTip(error);
                return false;
            }

            _selectedTargets.Add(target);
            alreadyTargets = _selectedTargets.ToArray();
            // An effect drops out once its targets are satisfied by the picks so far.
            var effectsAfter = THHCard.filterTargetEffects(selectingCard, game, effectsBefore, alreadyTargets);
            if (effectsAfter.Count() > 0)
            {
                _selectingBuffEffects.Clear();
                _selectingBuffEffects.AddRange(effectsAfter);

                targetSelectMode = TargetSelectMode.Click;
                Card[] targets = THHCard.getAvaliableTargets(selectingCard, game, effectsAfter, alreadyTargets);
                setSelectableTargets(targets);
                updateAllHighlight();
                displaySelectionTarget(target, selectedBefore);
            }
            else
            {
                // finishTargetSelect is chosen rather than cancel, so the servant preview is not
                // undone after the command.
                THHPlayer.cmdUse(player, game, selectingCard, _servantUsingPosition, _selectedTargets.ToArray());
                resetUse(false, true, true);
            }

            return true;
        }

        /// <summary>
        /// An invalid attack target shows the reason and keeps the selection open.
        /// </summary>
        private bool tryConfirmTargetForAttack(Card target)
        {
            if (target == null)
            {
                return false;
            }

            Card selectingCard = targetSelectingCard;
            if (!THHCard.isAttackable(selectingCard, game, target, out string error))
            {
                showErrorTip(error);
                return false;
            }

            THHPlayer.cmdAttack(player, game, selectingCard, target);

            resetUse(true, true, true);

            return true;
        }

        /// <summary>
        /// Routes a dropped hand card by kind; a card that is none of servant, item or spell does
        /// nothing.
        /// </summary>
        private void playHand(Card card, PointerEventData pointer, TargetSelectMode mode)
        {
            if (THHCard.isServant(card))
            {
                playServantHand(card, pointer);
            }
            else if (THHCard.isItem(card))
            {
                playItemHand(card);
            }
            else if (THHCard.isSpell(card))
            {
                playSpellHand(card, pointer, mode);
            }
        }

        /// <summary>
        /// The drop x picks the field index. A servant with targeted active effects enters
        /// battlecry selection in Click mode; otherwise it is played straight to that index.
        /// </summary>
        private void playServantHand(Card card, PointerEventData pointer)
        {
            Vector2 screenPos = pointer.position;
            Vector3 worldPos = ScreenToWorldPosition(screenPos);
            Vector3 tablePos = WorldToTablePosition(worldPos);
            int indexInField = calcIndexInField(tablePos.x);
            table.SelfField.setPreviewPosition(-1);

            if (THHCard.hasFullTargetActiveEffect(card, game))
            {
                startSelectingTargetForServantBattlecry(card, indexInField, tablePos, TargetSelectMode.Click);
            }
            else
            {
                THHPlayer.cmdUse(player, game, card, indexInField);
                resetUse(false, true);
            }
        }

        private void playItemHand(Card card)
        {
            if (THHCard.hasFullTargetActiveEffect(card, game))
            {
                startSelectingTargetForUse(card, TargetSelectMode.Click);
            }
            else
            {
                THHPlayer.cmdUse(player, game, card);
                resetUse(false, true);
            }
        }

        /// <summary>
        /// A targeted spell already entered selection during the drag, so in drag mode the drop
        /// itself confirms the target, and a failed confirmation resets the use. A spell without
        /// targets is cast at once.
        /// </summary>
        private void playSpellHand(Card card, PointerEventData pointer, TargetSelectMode mode)
        {
            if (THHCard.isNeedTarget(card, game))
            {
                if (isSelectingTargetMode(mode))
                {
                    bool confirmed = tryConfirmTargetByPointer(pointer);
                    if (!confirmed && mode == TargetSelectMode.Drag)
                    {
                        resetUse();
                    }
                }
            }
            else
            {
                THHPlayer.cmdUse(player, game, card);
                resetUse(false, true);
            }
        }

        private bool isSelectingTarget()
        {
            return targetSelectType != TargetSelectType.None;
        }

        private bool isSelectingTargetForUse()
        {
            return targetSelectType == TargetSelectType.Use;
        }

        private bool isSelectingTargetForServantBattlecry()
        {
            return targetSelectType == TargetSelectType.ServantBattlecry;
        }

        private bool isSelectingTargetForOtherCards(Card card)
        {
            return isSelectingTarget() && !isSelectingTargetForCard(card);
        }

        private bool isSelectingTargetForCard(Card card)
        {
            return targetSelectingCard == card;
        }

        private bool isSelectingTargetMode(TargetSelectMode mode)
        {
            return targetSelectMode == mode;
        }

        /// <summary>
        /// Replaces any earlier preview of the card, records the field index for the later command,
        /// and queues a hand-to-field animation registered under the card id.
        /// </summary>
        private HandToFieldAnim addServantPreviewAnim(Card card, int index, Vector3 pos)
        {
            tryCancelServantPreviewAnim(card);
            _servantUsingPosition = index;
            HandToFieldAnim anim = new HandToFieldAnim(
                getCardDescriptor(card),
                pos,
                THHPlayer.getHand(player),
                THHPlayer.getField(player),
                index,
                canSeeCard(card));
            addAnim(anim);
            _servantPreviewAnimDict.Add(card.id, anim);
            return anim;
        }

        /// <summary>
        /// Undoes a battlecry preview for a card still in the hand: stops its preview animation,
        /// then shows it in the hand again at its pile index, by releasing the hand item, animating
        /// a field servant back, or creating a new hand item. Cards no longer in the hand are left
        /// alone.
        /// </summary>
        private bool tryCancelServantPreviewAnim(Card card)
        {
            if (card == null)
            {
                return false;
            }

            if (card.pile != THHPlayer.getHand(player))
            {
                return false;
            }

            tryFinishServantPreviewAnim(card.id);
            int index = card.pile.indexOf(card);
            if (tryGetHand(card, out HandItem hand))
            {
                hand.ignoreAlign = false;
            }
            else if (tryGetServant(card, out Servant servant))
            {
                updateCardDescriptor(card);
                addAnim(new FieldToHandAnim(
                    card.id,
                    THHPlayer.getField(player),
                    THHPlayer.getHand(player),
                    index
                ));
            }
            else
            {
                createHand(getCardDescriptor(card), index);
            }

            return true;
        }

        /// <summary>
        /// A preview that has started but not finished is force-finished before it leaves the
        /// animation lists and the registry.
        /// </summary>
        private bool tryFinishServantPreviewAnim(int cardId)
        {
            if (!_servantPreviewAnimDict.TryGetValue(cardId, out HandToFieldAnim anim))
            {
                return false;
            }

            if (anim.isStarted() && !anim.isFinished())
            {
                anim.forceFinish(this);
            }

            removeAnim(anim);
            _servantPreviewAnimDict.Remove(cardId);
            return true;
        }

        #endregion

        #region Arrow

        /// <summary>
        /// The arrow starts at the own master by default. A spell moves it only if the card maps to
        /// a master; other cards start at their moving-card copy if one exists, else wherever
        /// getCardTransform places them.
        /// </summary>
        private void updateArrowWhileSelection(Vector3 position)
        {
            Transform source = table.SelfMaster.transform;
            Card card = targetSelectingCard;
            if (card != null)
            {
                if (THHCard.isSpell(card))
                {
                    if (tryGetMaster(card, out Master master))
                    {
                        source = master.transform;
                    }
                }
                else if (tryGetMovingCard(card, out TableCard movingCard))
                {
                    source = movingCard.transform;
                }
                else
                {
                    Transform cardTransform = getCardTransform(card);
                    if (cardTransform != null)
                    {
                        source = cardTransform;
                    }
                }
            }

            // The start is raised 10 world units before conversion to table space.
            Vector3 pos = WorldToTablePosition(source.position + Vector3.up * 10);
            displayArrow(source, pos, position);
        }

        private void displayArrow(Transform source, Vector3 from, Vector3 to)
        {
            table.AttackArrowImage.setActive(true);
            table.AttackArrowImage.connect(this, from, to);
        }

        private void hideArrow()
        {
            table.AttackArrowImage.setActive(false);
        }

        #endregion

        #region Targets

        /// <summary>
        /// Creates one marker per target card on its first pick, parented to that card's master or
        /// servant so it follows it; each later pick of the same card adds another number. Numbers
        /// are 1-based pick positions.
        /// </summary>
        private void displaySelectionTarget(Card card, int targetIndex)
        {
            if (!_selectionTargetDict.TryGetValue(card.id, out var target))
            {
                Transform attachTransform = null;

                if (tryGetMaster(card, out Master master))
                {
                    attachTransform = master.transform;
                }
                else if (tryGetServant(card, out Servant servant))
                {
                    attachTransform = servant.transform;
                }

                Vector3 tablePos = WorldToTablePosition(attachTransform.position) + _selectionTargetOffset;
                target = Instantiate(table.SelectionTargetTemplate, TableToWorldPosition(tablePos), Quaternion.identity, attachTransform)
                    .GetComponent<SelectionTarget>();
                _selectionTargetDict.Add(card.id, target);
            }

            target.addNumber(targetIndex + 1);
        }

        /// <summary>
        /// Markers are destroyed together with the selection; finishTargetSelect calls this.
        /// </summary>
        private void hideAllSelectionTargets()
        {
            foreach (KeyValuePair<int, SelectionTarget> pair in _selectionTargetDict)
            {
                Destroy(pair.Value.gameObject);
            }

            _selectionTargetDict.Clear();
        }

        #endregion

        #region Misc

        /// <summary>
        /// Resolves the raycast hit under the pointer to a servant first, then a master, by
        /// searching parent objects; anything else is no target.
        /// </summary>
        private bool isOnTargetCard(PointerEventData pointer, out Card card)
        {
            if (pointer.pointerCurrentRaycast.gameObject != null)
            {
                Servant servant = pointer.pointerCurrentRaycast.gameObject.GetComponentInParent<Servant>();
                if (servant != null)
                {
                    card = getCard(servant);
                    return card != null;
                }

                Master master = pointer.pointerCurrentRaycast.gameObject.GetComponentInParent<Master>();
                if (master != null)
                {
                    card = getCard(master);
                    return card != null;
                }
            }

            card = null;
            return false;
        }

        #endregion
    }
}
