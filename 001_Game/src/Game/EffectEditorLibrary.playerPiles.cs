/*
 * Exposes player, pile and buff operations as static action nodes for the effect editor, each
 * tagged with a numeric key, a category and a display name. Nodes that only read state return 0,
 * false or null when a needed player, pile, card or buff is null. Nodes that change state await a
 * THHPlayer, THHCard or THHBuff call and publish the event it returns through setOutParam under
 * the port name "outEvent". When an input is missing, most of them write null to that port so
 * downstream nodes do not read a stale value. Both faith duel nodes run a reveal duel whose
 * per-card filter is evaluated by the flow with each candidate bound as the element, then copy the
 * chosen cards and win flag out of the duel result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
    public static partial class EffectEditorLibrary
    {
        //玩家
        #region 灵力
        [ObsoletedKeyMethod(101015, "玩家", "获取灵力上限")]//已过时
        [return: ActionNodeParam("值")]
        public static int getMaxGem(CardEngine game, [ActionNodeParam("玩家")] Player player)
        {
            // A null player yields 0 without reaching THHPlayer.
            if (player == null) return 0;
            return THHPlayer.getMaxGem(player);
        }

        [ObsoletedKeyMethod(201001, "玩家", "设置当前灵力值")]//已过时
        [EventNode(typeof(SetGemEventDefine))]
        public static async Task setGem(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("玩家")] Player player, [ActionNodeParam("数量")] int count, [ActionNodeParam("设置灵力值事件", false, false, true)][NodeParamEventType(typeof(SetGemEventDefine))] EventArg outEvent)
        {
            // The outEvent port is still cleared before returning, so a node wired after this one
            // reads null rather than a value left from an earlier run; the other event nodes below
            // repeat this pattern.
            if (player == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            // What gets published is the event awaited from setGem; the incoming outEvent argument
            // is overwritten and only declares the output port.
            outEvent = await THHPlayer.setGem(player, game, count);
            setOutParam(flow, node, "outEvent", outEvent);
        }

        [ObsoletedKeyMethod(201008, "玩家", "增加当前灵力值")]//已过时
        [EventNode(typeof(SetGemEventDefine))]
        public static async Task addGem(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("玩家")] Player player, [ActionNodeParam("数量")] int count, [ActionNodeParam("设置灵力值事件", false, false, true)][NodeParamEventType(typeof(SetGemEventDefine))] EventArg outEvent)
        {
            if (player == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            // Adds by reading the current gem and setting the sum. For example, gem 3 with count 2
            // sets 5, and a negative count lowers it. No bound is applied here, only whatever
            // THHPlayer.setGem itself applies.
            outEvent = await THHPlayer.setGem(player, game, THHPlayer.getGem(player) + count);
            setOutParam(flow, node, "outEvent", outEvent);
        }

        [ObsoletedKeyMethod(201009, "玩家", "设置灵力上限")]//已过时
        [EventNode(typeof(SetMaxGemEventDefine))]
        public static async Task setMaxGem(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("玩家")] Player player, [ActionNodeParam("数量")] int count, [ActionNodeParam("设置最大灵力值事件", false, false, true)][NodeParamEventType(typeof(SetMaxGemEventDefine))] EventArg outEvent)
        {
            if (player == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            // Sets the maximum directly to count and publishes the resulting SetMaxGem event.
            outEvent = await THHPlayer.setMaxGem(player, game, count);
            setOutParam(flow, node, "outEvent", outEvent);
        }

        [ObsoletedKeyMethod(201010, "玩家", "增加灵力上限")]//已过时
        [EventNode(typeof(SetMaxGemEventDefine))]
        public static async Task addMaxGem(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("玩家")] Player player, [ActionNodeParam("数量")] int count, [ActionNodeParam("设置最大灵力值事件", false, false, true)][NodeParamEventType(typeof(SetMaxGemEventDefine))] EventArg outEvent)
        {
            if (player == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            // Uses the same read-then-set pattern on the maximum, so a maximum of 6 with count -1
            // sets 5.
            outEvent = await THHPlayer.setMaxGem(player, game, THHPlayer.getMaxGem(player) + count);
            setOutParam(flow, node, "outEvent", outEvent);
        }
        #endregion

        #region 信仰对决
        /// <summary>
        /// Older overload under the same name. It takes a ControlInput filter, runs synchronously
        /// and exposes no event port.
        /// </summary>
        [THHActionMethod(201011, "玩家", "信仰对决（过时）", "信仰对决")]//旧版
        [Obsolete]
        [return: ActionNodeParam("是否胜利")]
        public static bool faithduel(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("玩家")] Player player, [ActionNodeParam("筛选条件")] ControlInput filter, [ActionNodeParam("筛选卡牌", false, false, true)] Card element,
            [ActionNodeParam("己方卡牌", false, false, true)] Card selfCard, [ActionNodeParam("对方卡牌", false, false, true)] Card opponentCard) //输入节点元素
        {
            if (player == null) return false;
            // Waits on the duel task through Result because this overload is synchronous. The
            // filter lambda evaluates the condition once per candidate card with that card bound
            // as the element.
            var rst = THHPlayer.revealDuel(player, game, card => flow.getValue<bool>(filter, env => env.setElement(element, card))).Result;
            // Output ports are written directly with flow.setValue on the node's ValueOutput ports
            // instead of through setOutParam.
            flow.setValue(node.getOutputPort<ValueOutput>("selfCard"), rst.getVar<Card>(EDITOR_PARAM_NAME_FAITHDUEL_SELF_CARD));
            flow.setValue(node.getOutputPort<ValueOutput>("opponentCard"), rst.getVar<Card>(EDITOR_PARAM_NAME_FAITHDUEL_OPPONENT_CARD));
            return rst.getVar<bool>(EDITOR_PARAM_NAME_FAITHDUEL_WIN);
        }

        [EventNode(typeof(RevealDuelEventDefine))]
        [THHActionMethod(201012, "玩家", "信仰对决")]//新版
        [return: ActionNodeParam("是否胜利")]
        public static async Task<bool> faithduel(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("玩家")] Player player, [ActionNodeParam("筛选条件")] NodeValueRef<bool> filter, [ActionNodeParam("筛选卡牌", false, false, true)] Card element, //输入节点元素
            [ActionNodeParam("己方卡牌", false, false, true)] Card selfCard, [ActionNodeParam("对方卡牌", false, false, true)] Card opponentCard, [ActionNodeParam("信仰对决事件", false, false, true)][NodeParamEventType(typeof(RevealDuelEventDefine))] EventArg outEvent)
        {
            // All three output ports are cleared so none keep earlier values, and a missing player
            // counts as a loss.
            if (player == null)
            {
                setOutParam(flow, node, "selfCard", null);
                setOutParam(flow, node, "opponentCard", null);
                setOutParam(flow, node, "outEvent", null);
                return false;
            }
            // The filter is a NodeValueRef<bool> loaded asynchronously for each candidate, with
            // that card set as the element the filter graph reads.
            outEvent = await THHPlayer.revealDuel(player, game, card => flow.loadValue(filter, env => env.setElement(element, card)));
            setOutParam(flow, node, "selfCard", outEvent.getVar<Card>(EDITOR_PARAM_NAME_FAITHDUEL_SELF_CARD));
            setOutParam(flow, node, "opponentCard", outEvent.getVar<Card>(EDITOR_PARAM_NAME_FAITHDUEL_OPPONENT_CARD));
            setOutParam(flow, node, "outEvent", outEvent);
            // The win flag and both cards come from the same event's variables, so they describe a
            // single duel.
            return outEvent.getVar<bool>(EDITOR_PARAM_NAME_FAITHDUEL_WIN);
        }
        #endregion

        #region 获取玩家
        [THHActionMethod(101020, "玩家", "获取所有玩家")]//新版
        [return: ActionNodeParam("玩家")]
        public static Player[] getAllPlayers(CardEngine game)
        {
            // Players come back in the order getSortedPlayers gives; isOffensivePlayer treats the
            // first of that order as the player who goes first.
            return THHGame.getSortedPlayers(game);
        }
        #endregion

        #region 牌堆
        [ObsoletedKeyMethod(101001, "玩家", "获取牌堆（过时）", "GetPile")]//旧版
        [Obsolete]
        [return: ActionNodeParam("牌堆")]
        public static Pile getPileObsolete([ActionNodeParam("玩家")] Player player, [ActionNodeParam("牌堆名")] string pileName)
        {
            // There is no null check here, so a null player throws, unlike the newer getPile
            // below.
            return player.getPile(pileName);
        }

        [THHActionMethod(101017, "玩家", "获取牌堆")]//新版
        [return: ActionNodeParam("牌堆")]
        public static Pile getPile([ActionNodeParam("玩家")] Player player, [ActionNodeParam("牌堆名")] PileName pileName)
        {
            // A missing player or pile name returns null instead of throwing.
            if (player == null || pileName == null) return null;
            return player.getPile(pileName);
        }
        #endregion

        [ObsoletedKeyMethod(-10, "玩家", "获取目标")]//已过时
        [Obsolete]
        [return: ActionNodeParam("目标卡牌")]
        public static Card getTarget(EventArg eventArg, [ActionNodeParam("目标名")] string targetName)
        {
            // Only "Target" is handled, returning the first card of the event's target array. Any
            // other name throws NotImplementedException, and an empty array throws at index 0.
            if (targetName == "Target") return eventArg.getVar<Card[]>("目标卡牌")[0];
            else throw new NotImplementedException();
        }

        [THHActionMethod(101018, "玩家", "获取玩家的当前回合数")]
        [return: ActionNodeParam("回合数")]
        public static int getPlayerTurnCount([ActionNodeParam("玩家")] Player player)
        {
            if (player == null) return 0;
            // A null player reports turn count 0.
            return THHPlayer.getTurnCount(player);
        }

        [THHActionMethod(101019, "玩家", "玩家是否是先手")]
        [return: ActionNodeParam("真值")]
        public static bool isOffensivePlayer(CardEngine game, [ActionNodeParam("玩家")] Player player)
        {
            if (game == null || player == null) return false;
            // With no players, FirstOrDefault gives null, which never equals the non-null player
            // checked above, so the result is false.
            return THHGame.getSortedPlayers(game).FirstOrDefault() == player;
        }

        #region 疲劳
        [THHActionMethod(101021, "玩家", "获取疲劳层数")]
        [return: ActionNodeParam("疲劳层数")]
        public static int getFatigue([ActionNodeParam("玩家")] Player player)
        {
            if (player == null) return 0;
            return THHPlayer.getFatigue(player);
        }

        [THHActionMethod(201013, "玩家", "设置疲劳层数")]
        public static void setFatigue(CardEngine game, [ActionNodeParam("玩家")] Player player, [ActionNodeParam("数量")] int value)
        {
            if (game == null || player == null) return;
            // Writes the value through THHPlayer.setFatigue and gives no event back to the graph.
            THHPlayer.setFatigue(player, game, value);
        }

        [THHActionMethod(201014, "玩家", "增加疲劳层数")]
        public static void addFatigue(CardEngine game, [ActionNodeParam("玩家")] Player player, [ActionNodeParam("数量")] int value)
        {
            if (game == null || player == null) return;
            // Read-then-set, so fatigue 2 with value 1 becomes 3, and a negative value reduces it.
            THHPlayer.setFatigue(player, game, THHPlayer.getFatigue(player) + value);
        }

        [THHActionMethod(201015, "玩家", "受到疲劳伤害")]
        public static async Task takeFatigueDamage(Flow flow, ActionNode node, CardEngine game, [ActionNodeParam("玩家")] Player player, [ActionNodeParam("疲劳事件", false, false, true)][NodeParamEventType(typeof(FatigueEventDefine))] EventArg outEvent)
        {
            // Both the game and the player are required; either being null clears the port and
            // skips the damage.
            if (game == null || player == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            // Delegates the fatigue damage to THHPlayer.fatigue and publishes its event.
            outEvent = await THHPlayer.fatigue(player, game);
            setOutParam(flow, node, "outEvent", outEvent);
        }
        #endregion
        //牌堆
        #region 牌堆
        [ObsoletedKeyMethod(105002, "牌堆", "获取牌堆中的牌")]//已过时
        [return: ActionNodeParam("卡牌")]
        public static Card[] getCardsInPile([ActionNodeParam("牌堆")] Pile pile)
        {
            // Relies on a conversion from Pile to Card[]; a null pile is passed straight to it.
            return (Card[])pile;
        }

        [ObsoletedKeyMethod(-6, "牌堆", "获取牌库中满足条件的卡牌")]//已过时
        [Obsolete]
        [return: ActionNodeParam("卡牌")]
        public static async Task<Card[]> getCardsInDeckWithCondition(CardEngine game, Card card, Flow flow, ActionNode node, [ActionNodeParam("条件")] ControlInput condition)
        {
            // Walks card.owner.deck in order and keeps each card whose condition loads true, so
            // the result keeps deck order. A null card or owner throws.
            List<Card> rst = new List<Card>();
            foreach (Card c in card.owner.deck)
            {
                // env.setElement(c) binds the current deck card before the condition is loaded, so
                // the condition graph sees each card in turn.
                if (await flow.loadValue(condition, env => env.setElement(c)))
                {
                    rst.Add(c);
                }
            }
            return rst.ToArray();
        }

        [ObsoletedKeyMethod(-7, "牌堆", "过滤满足条件的卡牌")]//已过时
        [Obsolete]
        [return: ActionNodeParam("卡牌")]
        public static async Task<Card[]> getCardsWithCondition(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("卡牌")] Card[] cards, [ActionNodeParam("条件")] ControlInput condition, [ActionNodeParam("被过滤的卡牌", false, false, true)] Card filteringCard)
        {
            List<Card> rst = new List<Card>();
            // A null input gives an empty array rather than null.
            if (cards == null) return rst.ToArray();
            foreach (Card c in cards)
            {
                if (await flow.loadValue(condition, env => env.setElement(c)))
                {
                    rst.Add(c);
                }
            }
            return rst.ToArray();
        }

        [ObsoletedKeyMethod(-5, "牌堆", "获取卡牌数量")]//已过时
        [Obsolete]
        [return: ActionNodeParam("数量")]
        public static int getCardsCount([ActionNodeParam("卡牌")] Card[] cards)
        {
            // A null array counts as zero cards.
            if (cards == null)
            {
                return 0;
            }
            else
            {
                return cards.Length;
            }
        }

        [Obsolete]
        [ObsoletedKeyMethod(105001, "牌堆", "卡牌所在牌堆判断（过时）")]//已过时
        [return: ActionNodeParam("值")]
        public static bool checkCardPileObsolete([ActionNodeParam("卡牌")] Card card, [ActionNodeParam("牌堆")] string pileName)
        {
            // A null card or a card without a pile makes the left side null, so the result is true
            // only when pileName is also null.
            return card?.pile?.name == pileName;
        }

        [THHActionMethod(105005, "牌堆", "卡牌所在牌堆判断")]//新版
        [return: ActionNodeParam("值")]
        public static bool checkCardPile([ActionNodeParam("卡牌")] Card card, [ActionNodeParam("牌堆名")] PileName pileName)
        {
            // The null-conditional chain again yields null for a missing card or pile before the
            // comparison with the PileName.
            return card?.pile?.name == pileName;
        }

        [ObsoletedKeyMethod(-13, "牌堆", "玩家牌堆是否发生改变")]//已过时
        [Obsolete]
        [return: ActionNodeParam("是否已改变")]
        public static bool isPlayerPileChanged(EventArg moveCardEvent, [ActionNodeParam("玩家")] Player player, [ActionNodeParam("牌堆名")] string pileName)
        {
            var fromPile = moveCardEvent.getVar<Pile>(EDITOR_PARAM_NAME_FROM_PILE);
            var toPile = moveCardEvent.getVar<Pile>(EDITOR_PARAM_NAME_TO_PILE);
            // True if either end of the move is the given player's pile with this name. && binds
            // tighter than ||, so each side is one owner-and-name pair. A missing from pile
            // throws.
            return fromPile.owner == player && fromPile.name == pileName || toPile.owner == player && toPile.name == pileName;
        }

        [THHActionMethod(105003, "牌堆", "获取牌堆名")]
        [return: ActionNodeParam("牌堆名")]
        public static string getPileName([ActionNodeParam("牌堆")] Pile pile)
        {
            // A null pile gives a null name.
            if (pile == null) return null;
            return pile.name;
        }

        [THHActionMethod(105004, "牌堆", "获取牌堆所属玩家")]
        [return: ActionNodeParam("玩家")]
        public static Player getOwnerOfPile(CardEngine game, [ActionNodeParam("牌堆")] Pile pile)
        {
            // A null pile gives a null owner; the game parameter is not used.
            if (pile == null) return null;
            return pile.owner;
        }
        #endregion
        //增益
        #region 增益
        [ObsoletedKeyMethod(106001, "增益", "该增益")]//已过时
        [return: ActionNodeParam("增益")]
        public static Buff thisBuff(Buff buff)
        {
            // Identity node that hands its buff input straight back as output.
            return buff;
        }

        [ObsoletedKeyMethod(206001, "增益", "添加增益")]//已过时
        [EventNode(typeof(MassAddBuffEventDefine))]
        [return: ActionNodeParam("增益")]
        public static async Task<Buff[]> addBuff(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("卡牌")] Card[] cards, [ActionNodeParam("增益定义")] BuffDefine buffDefine, [ActionNodeParam("群体添加增益事件", false, false, true)][NodeParamEventType(typeof(MassAddBuffEventDefine))] EventArg outEvent)
        {
            // Null cards or a null define clears the port and returns an empty array, not null.
            if (cards == null || buffDefine == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return Array.Empty<Buff>();
            }
            // All cards get the buff through one mass event, and the created buffs are read back
            // from that event's "增益" variable.
            outEvent = await THHCard.addBuffs(cards, game, buffDefine);
            setOutParam(flow, node, "outEvent", outEvent);
            return outEvent.getVar<Buff[]>("增益");
        }

        [ObsoletedKeyMethod(206002, "增益", "移除增益")]//已过时
        [EventNode(typeof(RemoveBuffEventDefine))]
        [return: ActionNodeParam("增益是否移除")]
        public static async Task<bool> removeBuff(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("卡牌")] Card card, [ActionNodeParam("增益")] Buff buff, [ActionNodeParam("移除增益事件", false, false, true)][NodeParamEventType(typeof(RemoveBuffEventDefine))]  EventArg outEvent)
        {
            if (card == null || buff == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return false;
            }
            outEvent = await THHCard.removeBuff(card, game, buff);
            setOutParam(flow, node, "outEvent", outEvent);
            // If removeBuff returns null, the port gets null and the result is false through the
            // null-conditional and ??.
            return outEvent?.getVar<bool>("是否成功") ?? false;
        }

        [ObsoletedKeyMethod(106003, "增益", "是否具有增益")]//已过时
        [return: ActionNodeParam("值")]
        public static bool hasBuff([ActionNodeParam("卡牌")] Card card, [ActionNodeParam("增益定义")] BuffDefine buffDefine)
        {
            if (card == null || buffDefine == null)
            {
                return false;
            }
            return card.hasBuff(buffDefine);
        }

        [ObsoletedKeyMethod(206003, "增益", "设置增益属性")]//已过时
        [EventNode(typeof(BuffPropertyChangeEventDefine))]
        public static async Task setBuffProp(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("增益")] Buff[] buffs, [ActionNodeParam("属性名称")] string propName, [ActionNodeParam("值")] object value, [ActionNodeParam("增益属性更改事件", false, false, true)][NodeParamEventType(typeof(BuffPropertyChangeEventDefine))] EventArg[] outEvent)
        {
            // Only a null array is rejected here; propName and value are passed through unchecked.
            if (buffs == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            List<EventArg> outEvents = new List<EventArg>();
            // Null entries are skipped, so the event array can be shorter than buffs, with events
            // kept in buff order.
            for (int i = 0; i < buffs.Length; i++)
            {
                if (buffs[i] != null)
                {
                    // Each property change is awaited before the next buff is handled, so the
                    // events fire one after another.
                    outEvents.Add(await THHBuff.setProp(buffs[i], game, propName, value));
                }
            }
            outEvent = outEvents.ToArray();
            setOutParam(flow, node, "outEvent", outEvent);
        }

        [ObsoletedKeyMethod(106004, "增益", "获取增益属性")]//已过时
        [return: ActionNodeParam("值")]
        public static object getBuffProp([ActionNodeParam("增益")] Buff buff, [ActionNodeParam("属性名称")] string propName)
        {
            if (buff == null)
            {
                return null;
            }
            // A null buff yields null, which is indistinguishable from a property whose value is
            // null.
            return buff.getProp(propName);
        }

        [THHActionMethod(106005, "增益", "获取单个增益的定义")]
        [return: ActionNodeParam("增益定义")]
        public static BuffDefine getDefineOfBuff(CardEngine game, [ActionNodeParam("增益")] Buff buff)
        {
            if (buff == null) return null;
            // A null buff yields a null define.
            return buff.define;
        }

        [THHActionMethod(106006, "增益", "获取卡牌上的所有增益")]
        [return: ActionNodeParam("增益")]
        public static Buff[] getAllBuffsOnCard([ActionNodeParam("卡牌")] Card card)
        {
            // A null card yields null rather than an empty array.
            if (card == null) return null;
            return card.getBuffs();
        }

        [EventNode(typeof(ChangeBuffPropVisibilityEventDefine))]
        [THHActionMethod(206004, "增益", "设置增益属性可见性")]
        [return: ActionNodeParam("增益")]
        public static async Task setBuffPropVisibility(Flow flow, ActionNode node, CardEngine game, [ActionNodeParam("增益")] Buff[] buffs, [ActionNodeParam("属性名称")] string propName, [ActionNodeParam("玩家")] Player player, [ActionNodeParam("可见")] bool visible, [ActionNodeParam("增益属性可见性更改事件", false, false, true)][NodeParamEventType(typeof(ChangeBuffPropVisibilityEventDefine))] EventArg[] outEvent)
        {
            // The buffs, the player and the property name are all required; a missing one clears
            // the port.
            if (buffs == null || player == null || propName == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            List<EventArg> outEvents = new List<EventArg>();
            foreach (var buff in buffs)
            {
                if (buff != null)
                {
                    // The buff API stores invisibility, so the flag is inverted: visible true
                    // calls setPropInvisibleTo with false.
                    outEvents.Add(await buff.setPropInvisibleTo(game, propName, player, !visible));
                }
            }
            outEvent = outEvents.ToArray();
            setOutParam(flow, node, "outEvent", outEvent);
        }

        [THHActionMethod(106007, "增益", "增益属性是否可见")]
        [return: ActionNodeParam("可见")]
        public static bool isBuffPropVisibleTo([ActionNodeParam("增益")] Buff buff, [ActionNodeParam("属性名称")] string propName, [ActionNodeParam("玩家")] Player player)
        {
            if (buff == null || player == null || propName == null)
            {
                return false;
            }
            // Negates isPropInvisibleTo so the result reads as visibility. Missing inputs above
            // return false, meaning not visible.
            return !buff.isPropInvisibleTo(propName, player);
        }
        #endregion
    }
}
