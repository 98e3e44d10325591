/*
 * Animates a card moving between piles (deck, grave, hand, field, head, item or none) in three
 * phases. startUpdate plays the opening part when the event begins. logicUpdate plays the move
 * when the event resolves and then registers the card in a target deck or grave. canceledUpdate
 * plays a reverse move when the event is canceled. Each phase resolves the card snapshot, reads a
 * start position and height from the source pile, and picks a CardMoveAnim subclass by destination
 * name, keeping it in _moveAnim so a later phase starts from the card's current position. Moves
 * sharing a root event are grouped, and a shared break duration sets how long each move blocks the
 * next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using UnityEngine;
using TouhouHeartstone;
using TouhouCardEngine.Shared;

namespace Game.BattleTable
{
    class MoveCardAnim : EventAnimation<MoveCardEventDefine>
    {
        /// <summary>
        /// Lower bound on the break duration, so even in large groups each move blocks the next for
        /// at least this long.
        /// </summary>
        const float _minBreakDuration = 0.05f;

        /// <summary>
        /// How long this move blocks later moves in its group; it starts at 2 and is lowered by
        /// evaluateBreakDurations to the group's share.
        /// </summary>
        float _breakDuration = 2;
        /// <summary>
        /// Set once a group evaluation has assigned this animation's break duration, so it is not
        /// assigned again.
        /// </summary>
        bool _breakDurationEvaluated;
        /// <summary>
        /// Id of the moved card, used by getGroupedAnimations to keep one move per card in a group;
        /// set in init and refreshed in each phase.
        /// </summary>
        int _movingCardId;

        /// <summary>
        /// The move animation currently driving the card, kept across phases so logicUpdate can
        /// reuse the one built in startUpdate and a new one can start from its current position.
        /// </summary>
        CardMoveAnim _moveAnim;
        /// <summary>
        /// Marks that this animation claimed the group's single OnEnter sound.
        /// </summary>
        bool _enterFieldSoundPlayed;

        /// <summary>
        /// Start position in table space and card height at the source; the height is -1 for the
        /// hand list fallback and 0 for the center fallback.
        /// </summary>
        struct CardMoveInfo
        {
            public Vector3 startPos;
            public float cardHeight;

            public CardMoveInfo(Vector3 startPos, float cardHeight)
            {
                this.startPos = startPos;
                this.cardHeight = cardHeight;
            }
        }

        struct EventData
        {
            public bool startVisible;
            public CardDescriptor card;
            public Pile from;
            public Pile to;
            public int position;
        }

        public override void init(BattleTableManager table)
        {
            base.init(table);
            // Read in init so grouping can compare card ids before any phase has run.
            _movingCardId = startData.getVar<Card>("卡牌").id;
        }

        public override IEnumerator startUpdate(BattleTableManager table)
        {
            // Break durations are fixed when the first move of a group starts, before any move
            // blocks another.
            evaluateBreakDurations(table);

            var snapshotCard = table.getEventCardSnapshot(startData, "卡牌");
            if (snapshotCard == null)
                yield break; //空气牌没有必要移动
            Pile fromPile = startData.getVar<Pile>("源牌堆");
            Pile toPile = startData.getVar<Pile>("目标牌堆");
            int position = startData.getVar<int>("位置");
            bool cardVisible = table.canSeeCard(snapshotCard.id);
            var cardDescriptor = table.updateCardDescriptor(snapshotCard);
            var eventData = new EventData()
            {
                startVisible = cardVisible,
                card = cardDescriptor,
                from = fromPile,
                to = toPile,
                position = position
            };
            var moveInfo = getCardMoveInfo(table, cardDescriptor.id, fromPile);
            _movingCardId = cardDescriptor.id;
            yield return moveToAnimStart(table, eventData, moveInfo);
        }

        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            var snapshotCard = table.getEventCardSnapshot(eventArg, "卡牌");
            if (snapshotCard == null)
                yield break; //空气牌没有必要移动

            Pile fromPile = eventArg.getVar<Pile>("源牌堆");
            Pile toPile = eventArg.getVar<Pile>("目标牌堆");
            int position = eventArg.getVar<int>("位置");
            bool cardVisible = table.canSeeCard(snapshotCard.id);
            var cardDescriptor = table.updateCardDescriptor(snapshotCard);
            var eventData = new EventData()
            {
                startVisible = cardVisible,
                card = cardDescriptor,
                from = fromPile,
                to = toPile,
                position = position
            };
            var moveInfo = getCardMoveInfo(table, snapshotCard.id, fromPile);
            _movingCardId = snapshotCard.id;
            yield return moveToAnim(table, eventData, moveInfo);

            // Only deck and grave destinations are added to the table's bookkeeping, and only
            // after the move animation has run.
            if (toPile?.name == "Deck" || toPile?.name == "Grave")
                table.addCardToDeckOrGrave(toPile, snapshotCard.id);
        }

        public override IEnumerator canceledUpdate(BattleTableManager table)
        {
            var snapshotCard = table.getEventCardSnapshot(eventArg, "卡牌");

            if (snapshotCard == null)
                yield break; //空气牌没有必要移动

            if (cardIsMovedAfterStart(this, snapshotCard.id)) //若该卡之后还需移动，则也无需进行取消时的动画
                yield break;

            Pile fromPile = eventArg.getVar<Pile>("源牌堆");
            Pile toPile = eventArg.getVar<Pile>("目标牌堆");
            bool cardVisible = table.canSeeCard(snapshotCard);
            var cardDescriptor = table.updateCardDescriptor(snapshotCard);
            var eventData = new EventData()
            {
                startVisible = cardVisible,
                card = cardDescriptor,
                from = toPile, //来源与去处都调换，表示事件被取消
                to = fromPile,
                position = snapshotCard.position
            };
            // Start info is read from the original target pile, matching the swapped from above.
            var moveInfo = getCardMoveInfo(table, snapshotCard.id, toPile);
            _movingCardId = snapshotCard.id;
            yield return moveCanceledAnim(table, eventData, moveInfo);
        }

        public override IEnumerable<TableAnimation> getGroupedAnimations(IEnumerable<TableAnimation> following)
        {
            // This event's parents, up to and including the nearest effect trigger, define which
            // later moves share its root.
            var allParents = getAllParents(eventArg);
            var groupedCards = new List<int>() { _movingCardId };
            // Takes following animations while each passes. A move of a card not yet in the group
            // joins if any event in its parent chain, up to its first effect trigger, is among
            // this event's parents. An instant animation joins. Anything else, or a second move of
            // the same card, ends the group. For example, moves of cards 3 and 5 under the same
            // parent join, and a later move of card 3 ends the group.
            return following.TakeWhile(anim =>
            {
                if (anim is MoveCardAnim moveCardAnim)
                {
                    if (groupedCards.Contains(moveCardAnim._movingCardId))
                        return false;

                    for (var arg = moveCardAnim.eventArg; arg != null; arg = arg.parent)
                    {
                        if (allParents.Contains(arg))
                        {
                            groupedCards.Add(moveCardAnim._movingCardId);
                            return true;
                        }
                        else if (arg.define is EffectTriggerEventDefine)
                            break; //EffectTrigger被认为会影响后续事件，因此EffectTrigger后不认为根事件相同
                    }
                    return false;
                }
                else if (AnimationHelper.isInstantAnimation(anim)) //虽然不同根事件的动画加入同个分组是可以的，但是会导致一并等待其他动画，故瞬时动画还是应该单独播放
                    return true;
                return false;
            });
        }

        public override bool blockAnimInGroup(TableAnimation other)
        {
            if (other is MoveCardAnim)
            {
                // While this move has run less than its break duration, other moves in the group
                // wait; after that they may start while it is still finishing.
                if (_time < _breakDuration)
                    return true;
            }
            else if (AnimationHelper.isInstantAnimation(other)) //瞬时动画都需要等待移卡动画完成后才进行
                return true;

            return base.blockAnimInGroup(other);
        }

        public static bool cardIsMovedAfterStart(EventAnimation anim, int cardId)
        {
            // True when any animation inserted into anim holds an uncanceled move of the same card
            // id.
            return anim.insertedAnims.Any(g => g.OfType<MoveCardAnim>().Any(a =>
            {
                if (!a.eventArg.isCanceled)
                {
                    var card = a.eventArg.getVar<Card>("卡牌");
                    if (card == null)
                        return false;
                    return card.id == cardId;
                }
                return false;
            }));
        }

        /// <summary>
        /// Opening phase: builds a fresh move animation by destination and runs its start part.
        /// </summary>
        IEnumerator moveToAnimStart(BattleTableManager table, EventData data, CardMoveInfo info)
        {
            var card = data.card;
            var from = data.from;
            var to = data.to;
            bool visible = data.startVisible;
            var toName = to?.name;

            if (shouldNotPlayAnim(from, to))
                yield break;

            Vector3 startPos = info.startPos;
            if (_moveAnim != null) //若先前已有卡牌动画，则声明动画的起始位置为当前卡牌动画的实时位置。这样效果就像卡牌从实时位置开始播放动画
                startPos = _moveAnim.getCurrentPosition(table);

            CardMoveAnim moveAnim;
            switch (toName)
            {
                case "Deck":
                case "Grave":
                    moveAnim = new MoveToDeckAnim(card, startPos, from, to, info.cardHeight, visible);
                    break;
                case "Hand":
                    moveAnim = new MoveToHandAnim(card, startPos, from, to, data.position, visible);
                    break;
                case "Field":
                    bool enterFieldSoundPlayed = group.OfType<MoveCardAnim>().Any(a => a._enterFieldSoundPlayed); //OnEnter音效要求每组只能播放一次
                    // Only the first move in the group whose card has a custom OnEnter sound
                    // claims the flag; MoveToFieldAnim receives whether a claim already existed
                    // before this move.
                    if (!enterFieldSoundPlayed && table.cardHasCustomSound(card.define, "OnEnter"))
                        _enterFieldSoundPlayed = true;
                    moveAnim = new MoveToFieldAnim(card, startPos, from, to, data.position, info.cardHeight, visible, enterFieldSoundPlayed);
                    break;
                case "Head":
                    moveAnim = new MoveToHeadAnim(card, startPos, from, to, data.position, visible);
                    break;
                case "Item":
                    moveAnim = new MoveToItemAnim(card, startPos, from, to, visible);
                    break;
                default:
                    moveAnim = new MoveToNullAnim(card, startPos, from, to, visible);
                    break;
            }
            if (moveAnim != null)
            {
                _moveAnim = moveAnim;
                yield return _moveAnim.startUpdate(table, _deltaTime);
            }
        }

        /// <summary>
        /// Resolving phase: reuses the move built in startUpdate when it is already the type the
        /// destination needs, and builds a new one only otherwise. For example, a move to the hand
        /// whose start phase built a MoveToHandAnim continues that animation instead of restarting
        /// it.
        /// </summary>
        IEnumerator moveToAnim(BattleTableManager table, EventData data, CardMoveInfo info)
        {
            var card = data.card;
            var from = data.from;
            var to = data.to;
            bool visible = data.startVisible;
            var toName = to?.name;
            Vector3 startPos = info.startPos;
            if (_moveAnim != null) //若先前已有卡牌动画，则声明动画的起始位置为当前卡牌动画的实时位置。这样效果就像卡牌从实时位置开始播放动画
                startPos = _moveAnim.getCurrentPosition(table);

            if (shouldNotPlayAnim(from, to))
                yield break;

            CardMoveAnim moveAnim = null;
            switch (toName)
            {
                case "Deck":
                case "Grave":
                    if (!(_moveAnim is MoveToDeckAnim))
                        moveAnim = new MoveToDeckAnim(card, startPos, from, to, info.cardHeight, visible);
                    break;
                case "Hand":
                    if (!(_moveAnim is MoveToHandAnim))
                        moveAnim = new MoveToHandAnim(card, startPos, from, to, data.position, visible);
                    break;
                case "Field":
                    if (!(_moveAnim is MoveToFieldAnim))
                        moveAnim = new MoveToFieldAnim(card, startPos, from, to, data.position, info.cardHeight, visible, true);
                    break;
                case "Head":
                    if (!(_moveAnim is MoveToHeadAnim))
                        moveAnim = new MoveToHeadAnim(card, startPos, from, to, data.position, visible);
                    break;
                case "Item":
                    if (!(_moveAnim is MoveToItemAnim))
                        moveAnim = new MoveToItemAnim(card, startPos, from, to, visible);
                    break;
                default:
                    if (!(_moveAnim is MoveToNullAnim))
                        moveAnim = new MoveToNullAnim(card, startPos, from, to, visible);
                    break;
            }
            if (moveAnim != null)
                _moveAnim = moveAnim;
            // Runs the kept _moveAnim even when none was built here, as long as an earlier phase
            // left one.
            if (_moveAnim != null)
                yield return _moveAnim.logicUpdate(table, _deltaTime);
        }

        /// <summary>
        /// Canceled phase: always builds a new move to the swapped destination and runs its start
        /// and logic parts one after the other.
        /// </summary>
        IEnumerator moveCanceledAnim(BattleTableManager table, EventData data, CardMoveInfo info)
        {
            var card = data.card;
            var from = data.from;
            var to = data.to;
            bool visible = data.startVisible;
            var toName = to?.name;
            if (shouldNotPlayAnim(from, to))
                yield break;

            Vector3 startPos = info.startPos;
            if (_moveAnim != null) //若先前已有卡牌动画，则声明动画的起始位置为当前卡牌动画的实时位置。这样效果就像卡牌从实时位置开始播放动画
                startPos = _moveAnim.getCurrentPosition(table);

            CardMoveAnim moveAnim;
            switch (toName)
            {
                case "Deck":
                case "Grave":
                    moveAnim = new MoveToDeckAnim(card, startPos, from, to, info.cardHeight, visible);
                    break;
                case "Hand":
                    moveAnim = new MoveToHandAnim(card, startPos, from, to, data.position, visible);
                    break;
                case "Field":
                    moveAnim = new MoveToFieldAnim(card, startPos, from, to, data.position, info.cardHeight, visible, true);
                    break;
                case "Head":
                    moveAnim = new MoveToHeadAnim(card, startPos, from, to, data.position, visible);
                    break;
                case "Item":
                    moveAnim = new MoveToItemAnim(card, startPos, from, to, visible);
                    break;
                default:
                    moveAnim = new MoveToNullAnim(card, startPos, from, to, visible);
                    break;
            }
            if (moveAnim != null)
            {
                _moveAnim = moveAnim;
                yield return _moveAnim.startUpdate(table, _deltaTime);
                yield return _moveAnim.logicUpdate(table, _deltaTime);
            }
        }

        /// <summary>
        /// Splits a budget of 1 evenly across every move animation in this group and all later
        /// playing groups, with each share never below _minBreakDuration. Each animation keeps the
        /// smaller of its current value and the share. For example, 4 moves give 0.25 each, and 40
        /// moves give 0.025, which is raised to 0.05.
        /// </summary>
        void evaluateBreakDurations(BattleTableManager table)
        {
            // Skips when this animation already holds the minimum, or when an earlier group's pass
            // has already evaluated it.
            if (_breakDuration <= _minBreakDuration)
                return;
            if (_breakDurationEvaluated)
                return;

            var groups = table.getAllPlayingAnimationGroups();
            // If group is not in the array, IndexOf gives -1 and every playing group is included.
            int index = Array.IndexOf(groups, group);
            var all = groups.Where((g, i) => i >= index).SelectMany(g => g.OfType<MoveCardAnim>()).ToArray();
            float breakTime = getBreakTimeByCount(all.Length);
            foreach (var anim in all)
            {
                anim._breakDurationEvaluated = true; //此处评价后，播放到此处才再评价，此时评价方式已定均分法规则，评价时都是传1（后续动画一定不影响既定的barkTime）
                anim._breakDuration = Mathf.Min(anim._breakDuration, breakTime);
            }
        }

        /// <summary>
        /// Float division, so a count of 0 yields infinity rather than an exception.
        /// </summary>
        float getBreakTimeByCount(int count)
        {
            return Mathf.Max(_minBreakDuration, 1.0f / count);
        }

        /// <summary>
        /// Converts a table unit's world position into table space; the height is the unit's height
        /// times the z of its table-space lossy scale.
        /// </summary>
        CardMoveInfo getTableUnitMoveInfo(BattleTableManager table, TableUnit unit)
        {
            var lossySc = table.WorldToTableScale(unit.transform.lossyScale);
            float height = unit.getHeight() * lossySc.z;
            var pos = unit.transform.position;
            return new CardMoveInfo(table.WorldToTablePosition(pos), height);
        }

        /// <summary>
        /// Start position and height by source pile. Deck and grave use the deck's hover point,
        /// while hand, field, item and head use the matching table unit if one is found. A hand
        /// card with no unit falls back to the owner's hand list with height -1. Anything else,
        /// including a null pile or an unfound unit, starts at the center display with height 0.
        /// </summary>
        CardMoveInfo getCardMoveInfo(BattleTableManager table, int cardId, Pile from)
        {
            switch (from?.name)
            {
                case "Deck":
                case "Grave":
                    Deck deck = table.getDeckUI(from);
                    var midTrans = deck.HoverTransform;
                    var pos = table.WorldToTablePosition(midTrans.position);
                    var lossySc = table.WorldToTableScale(midTrans.lossyScale);
                    float height = deck.getCardHeight() * lossySc.z;
                    return new CardMoveInfo(pos, height);
                case "Hand":
                    if (table.tryGetHand(cardId, out var hand)) //此情况较少见，因为卡牌是先进入手牌再加入到牌堆中，但是鉴于一些玩家自定义动画的场景还是需要支持的
                        return getTableUnitMoveInfo(table, hand);
                    else if (table.tryGetServant(cardId, out var servant))
                        return getTableUnitMoveInfo(table, servant);
                    Vector3 realPos = (from.owner == table.player) ? table.table.SelfHandList.transform.position : table.table.EnemyHandList.transform.position;
                    return new CardMoveInfo(table.WorldToTablePosition(realPos), -1);
                case "Field":
                    if (table.tryGetServant(cardId, out var serv))
                        return getTableUnitMoveInfo(table, serv);
                    break;
                case "Item":
                    if (table.tryGetItem(cardId, out var itm))
                        return getTableUnitMoveInfo(table, itm);
                    break;
                case "Head":
                    if (table.tryGetSecret(cardId, out var sec))
                        return getTableUnitMoveInfo(table, sec);
                    break;
            }
            return new CardMoveInfo(table.WorldToTablePosition(table.table.CenterDisplayTransform.position), 0);
        }

        /// <summary>
        /// Suppresses only moves into the grave: from field or item under a death event, from head
        /// under a secret trigger, from hand under a discard, or from the pile named Warp under any
        /// parent. All other moves play.
        /// </summary>
        bool shouldNotPlayAnim(Pile from, Pile to)
        {
            var fromName = from?.name;
            if (to?.name == "Grave")
            {
                var parentDef = eventArg.parent?.define;
                //若从战场、战术区进入墓地且父事件是死亡事件，则不播放动画。（战场、战术区知是实体牌堆，卡片body的播放效果也很难体现该操作特殊的意义，最好交给父事件或动画层去演出）
                //注意：此处用源牌堆可能会漏掉一些被其他方式放逐的牌，使这些牌堆不会播放效果（例如效果顶掉战场上的一个随从、然后其进入墓地，此时它会不播放效果而直接进入墓地）
                if (fromName == "Field" || fromName == "Item")
                {
                    if (parentDef is DeathEventDefine)
                        return true;
                }
                if (fromName == "Head" && parentDef is SecretTriggerEventDefine)
                    return true;
                if (fromName == "Hand" && parentDef is DiscardEventDefine)
                    return true;
                if (fromName == "Warp")
                    return true;
            }
            return false;

        }

        /// <summary>
        /// Collects the event and its ancestors, stopping after the first effect trigger, which is
        /// included.
        /// </summary>
        IEventArg[] getAllParents(IEventArg arg)
        {
            List<IEventArg> args = new List<IEventArg>();
            for (var e = arg; e != null; e = e.parent)
            {
                args.Add(e);
                if (e.define is EffectTriggerEventDefine)
                    break; //EffectTrigger被认为会影响后续事件，因此EffectTrigger后不认为跟事件相同
            }
            return args.ToArray();
        }
    }
}
