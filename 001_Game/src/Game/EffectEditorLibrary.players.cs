/*
 * Provides action nodes for a graph-based effect editor: branches, counted and conditional loops
 * with break and continue, temporary variables, ending the game, pile management, card moves and
 * player queries. Most query nodes check for null input and then hand off to
 * TouhouHeartstone.THHGame, THHPlayer or THHCard helpers. Loops and the break and continue nodes
 * cooperate through an integer loop state kept as a scope variable on each iteration's FlowScope:
 * 0 for none, 1 while running, 2 after a break and 3 after a continue. Nodes that raise events
 * publish the resulting EventArg on the node's "outEvent" output port through setOutParam, and
 * several of them write null when they skip the action.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;

namespace Game
{
    public static partial class EffectEditorLibrary
    {
        /// <summary>
        /// Stores the loop state on this scope only, so each iteration scope carries its own state
        /// and nested loops do not overwrite each other's.
        /// </summary>
        private static void setScopeLoopState(FlowScope scope, int state)
        {
            scope.setScopeVariable(SCOPE_VARIABLE_LOOP_STATE, state);
        }

        /// <summary>
        /// Returns 0 when the variable is missing or is not an int, so scopes that were never
        /// marked as loop iterations read as "not a loop" and are skipped by the upward search in
        /// breakLoop and continueLoop.
        /// </summary>
        private static int getScopeLoopState(FlowScope scope)
        {
            if (scope.tryGetScopeVariable(SCOPE_VARIABLE_LOOP_STATE, out var value) && value is int state)
            {
                return state;
            }
            return 0;
        }

        /// <summary>
        /// State 1 marks a running iteration that can still be broken or continued. It is set right
        /// after EnterScope, before the body runs.
        /// </summary>
        private static void setScopeLooping(FlowScope scope)
        {
            setScopeLoopState(scope, 1);
        }

        /// <summary>
        /// Is true only for state 1. An iteration that has already been broken (2) or continued (3)
        /// no longer counts as looping.
        /// </summary>
        private static bool isScopeLooping(FlowScope scope)
        {
            return getScopeLoopState(scope) == 1;
        }

        /// <summary>
        /// Looks up the output port by name on the node and writes the value into the flow, so
        /// downstream nodes read it from the port. Assigning to a method parameter such as outEvent
        /// is not enough for them to see it.
        /// </summary>
        private static void setOutParam(Flow flow, ActionNode node, string name, object value)
        {
            flow.setValue(node.getOutputPort<ValueOutput>(name), value);
        }

        [ObsoletedKeyMethod(212004, "其他", "设置临时变量")]
        public static void setTempVariable(
            Flow flow,
            [ActionNodeParam("变量名")]string variableName,
            [ActionNodeParam("值")]object value)
        {
            // A null name makes the node do nothing instead of passing null to the flow's variable
            // store.
            if (variableName == null)
            {
                return;
            }
            flow.setFlowVariable(variableName, value);

        }


        [ObsoletedKeyMethod(112007, "其他", "获取临时变量")]
        public static object getTempVariable(
            Flow flow,
            [ActionNodeParam("变量名")] string variableName)
        {
            // Mirrors setTempVariable: a null name yields null without querying the flow.
            if (variableName == null)
            {
                return null;
            }
            return flow.getFlowVariable(variableName);
        }

        [ObsoletedKeyMethod(212001, "其他", "分支动作")]
        public static async Task branchAction(
            CardEngine game,
            Flow flow,
            [ActionNodeParam("真值")]bool isTrue,
            [ActionNodeParam("动作", false, false, true)]ControlInput thenAction,
            [ActionNodeParam("否则动作", false, false, true)]ControlInput elseAction)
        {
            // Only the chosen branch is run. If that branch has no connected action, nothing
            // happens and no scope is entered.
            var action = isTrue ? thenAction : elseAction;

            if (action == null)
            {
                return;
            }

            // The branch body runs in its own scope, which is exited afterwards. The scope is not
            // marked as a loop, so a break inside a branch searches past it to the enclosing loop.
            flow.EnterScope();
            await game.runActions(flow, action);
            flow.ExitScope();
        }

        [ObsoletedKeyMethod(212002, "其他", "重复动作")]
        public static async Task forAction(
            CardEngine game,
            Flow flow,
            ActionNode node,
            [ActionNodeParam("数量")]int count,
            [ActionNodeParam("动作", false, false, true)]ControlInput action,
            [ActionNodeParam("重复次数", false, false, true)]int repeatTime)
        {
            if (action == null)
            {
                return;
            }

            // The repeatTime parameter is never read. The node's "repeatTime" output port is what
            // exposes the current iteration number to the body.
            var repeatTimePort = node.getOutputPort<ValueOutput>("repeatTime");

            // The counter is 1-based and inclusive: count = 3 publishes 1, 2 and 3 on the port. A
            // count of 0 or less runs the body zero times.
            for (int i = 1; i <= count; ++i)
            {
                var scope = flow.EnterScope();
                setScopeLooping(scope);
                flow.setValue(repeatTimePort, i);
                await game.runActions(flow, action);
                // The state must be read before ExitScope, because it is stored on the iteration
                // scope being left. A value of 3 (continue) is treated like a normal iteration
                // end, and the loop goes on.
                int state = getScopeLoopState(scope);
                flow.ExitScope();
                
                if (state == 2)
                {
                    break;
                }
            }
        }

        [System.Obsolete]
        [THHActionMethod(212003, "其他", "重复动作直到（过时）", "重复动作直到")]
        public static async Task doUntilAction(
            CardEngine game,
            Flow flow,
            ActionNode node,
            [ActionNodeParam("结束条件")]ControlInput condition,
            [ActionNodeParam("最多重复次数")]int maxRepeatTime,
            [ActionNodeParam("动作", false, false, true)]ControlInput action,
            [ActionNodeParam("重复次数", false, false, true)]int repeatTime)
        {
            if (action == null)
            {
                return;
            }

            // The body reads the 1-based iteration number from the "repeatTime" port, as in
            // forAction.
            var repeatTimePort = node.getOutputPort<ValueOutput>("repeatTime");
            var resultPort = node.getOutputPort<ValueOutput>("result");
            int i = 1;
            // Because this is a do-while, the body always runs at least once, even when
            // maxRepeatTime is 0 or negative. For example, with maxRepeatTime = 0 the body runs
            // with i = 1, i becomes 2, and 2 <= 0 ends the loop.
            do
            {
                var scope = flow.EnterScope();
                setScopeLooping(scope);
                flow.setValue(repeatTimePort, i);

                await game.runActions(flow, action);
                int state = getScopeLoopState(scope);
                
                flow.ExitScope();
                // A break skips the end-condition check entirely. A continue (state 3) still falls
                // through to it.
                if (state == 2)
                {
                    break;
                }
                
                // The condition is evaluated only after the iteration scope has been exited, in
                // the parent of the flow's current scope.
                var conditionExecuteResult = game.checkControlInput(flow, flow.scope.parentScope, condition);
                game.checkControlInput(flow, flow.scope, resultPort);
                // Without a connected condition the loop can only stop through break or by
                // reaching maxRepeatTime.
                if (condition != null)
                {
                    bool result = conditionExecuteResult.getValue<bool>(condition.output);
                    
                    if (result)
                    {
                        break;
                    }
                }

                i++;

            }
            while (i <= maxRepeatTime);
        }

        [THHActionMethod(212005, "其他", "重复动作直到")]
        public static async Task doUntilAction(
            CardEngine game,
            Flow flow,
            ActionNode node,
            [ActionNodeParam("结束条件")]NodeValueRef<bool> condition,
            [ActionNodeParam("最多重复次数")]int maxRepeatTime,
            [ActionNodeParam("动作", false, false, true)]ControlInput action,
            [ActionNodeParam("重复次数", false, false, true)]int repeatTime)
        {
            if (action == null)
            {
                return;
            }

            // Unlike the older overload, the condition arrives as a NodeValueRef<bool> and is read
            // through its value property, with no control-input evaluation step.
            var repeatTimePort = node.getOutputPort<ValueOutput>("repeatTime");
            int i = 1;
            // As in the older overload, this do-while runs the body at least once, regardless of
            // maxRepeatTime.
            do
            {
                var scope = flow.EnterScope();
                setScopeLooping(scope);
                flow.setValue(repeatTimePort, i);

                await game.runActions(flow, action);
                int state = getScopeLoopState(scope);
                
                flow.ExitScope();
                if (state == 2)
                {
                    break;
                }
                
                
                // The condition is checked after each iteration that did not break, including
                // iterations ended by continue. A true value stops the loop before i is
                // incremented.
                if (condition.value)
                {
                    break;
                }
                

                i++;

            }
            while (i <= maxRepeatTime);
        }

        [ObsoletedKeyMethod(112008, "其他", "X到Y之间的随机整数")]
        [return: ActionNodeParam("值")]
        public static int randomInt(
            CardEngine game,
            [ActionNodeParam("整数X")]int countX,
            [ActionNodeParam("整数Y")]int countY)
        {
            // Hands the bounds unchanged to the engine's random generator. Any ordering or
            // inclusivity of X and Y is decided there.
            return game.randomInt(countX, countY);
        }

        [THHActionMethod(112009, "其他", "是否不存在")]
        [return: ActionNodeParam("不存在")]
        public static bool isNotExists(
            [ActionNodeParam("值")]object value)
        {
            // Only a null reference counts as not existing. Values such as 0, false or an empty
            // array count as existing.
            return value == null;
        }

        [THHActionMethod(212006, "其他", "停止重复动作")]
        public static void breakLoop(Flow flow)
        {
            // Walks outward from the innermost scope to the nearest scope whose loop state is
            // non-zero, that is, the current iteration of the innermost running loop. Plain branch
            // scopes in between have state 0 and are passed over.
            var scope = flow.currentScope;
            while (scope != null)
            {
                if (getScopeLoopState(scope) > 0)
                {
                    break;
                }
                scope = scope.parentScope;
            }
            
            // Does nothing outside any loop, or when the nearest iteration has already been broken
            // or continued. The search stops at that scope, so a second break in the same
            // iteration does not reach an outer loop.
            if (scope == null || !isScopeLooping(scope))
            {
                return;
            }
            // The state must be written before terminate so the loop can see 2 after the body
            // returns and leave the loop instead of starting the next iteration.
            setScopeLoopState(scope, 2);
            scope.terminate();
        }

        [THHActionMethod(212007, "其他", "跳过重复动作")]
        public static void continueLoop(Flow flow)
        {
            // Uses the same upward search as breakLoop to find the nearest loop iteration scope.
            var scope = flow.currentScope;
            while (scope != null)
            {
                if (getScopeLoopState(scope) > 0)
                {
                    break;
                }
                scope = scope.parentScope;
            }
            
            if (scope == null || !isScopeLooping(scope))
            {
                return;
            }
            // State 3 ends only the current iteration: the loop sees a value other than 2 and
            // proceeds to its next step. In doUntilAction that still includes the end-condition
            // check.
            setScopeLoopState(scope, 3);
            scope.terminate();
        }
        
        
        [THHActionMethod(112010, "其他", "根据条件选择值")]
        public static object chooseIf(
            CardEngine game,
            [ActionNodeParam("条件")]bool isTrue,
            [ActionNodeParam("成立值")]object value,
            [ActionNodeParam("否则值")]object elseValue)
        {
            // Both values arrive as already-evaluated parameters, so this picks between them and
            // does not skip evaluating the unused one.
            return isTrue ? value : elseValue;
        }


        [EventNode(typeof(TouhouHeartstone.GameEndEventDefine))]
        [THHActionMethod(200001, "游戏", "使玩家获胜")]
        public static async Task makePlayersWin(
            CardEngine game,
            Flow flow,
            ActionNode node,
            [ActionNodeParam("玩家")]Player[] players,
            [ActionNodeParam("游戏结束事件", false, false, true)][NodeParamEventType(typeof(TouhouHeartstone.GameEndEventDefine))]EventArg outEvent)
        {
            // A null player array becomes an empty array, so gameEnd is called with no winners
            // rather than with null.
            outEvent = await TouhouHeartstone.THHGame.gameEnd(game, players ?? Array.Empty<Player>());

            setOutParam(flow, node, "outEvent", outEvent);
        }

        [EventNode(typeof(TouhouHeartstone.GameEndEventDefine))]
        [THHActionMethod(200002, "游戏", "使玩家失败")]
        public static async Task makePlayersLose(
            CardEngine game,
            Flow flow,
            ActionNode node,
            [ActionNodeParam("玩家")]Player[] losers,
            [ActionNodeParam("游戏结束事件", false, false, true)][NodeParamEventType(typeof(TouhouHeartstone.GameEndEventDefine))]EventArg outEvent)
        {
            // Winners are all sorted players minus the losers. For example, with sorted players
            // [A, B] and losers [A], the winners are [B]. Null losers make every player a winner.
            // Except also removes duplicates.
            Player[] winnerPlayers = losers == null ? TouhouHeartstone.THHGame.getSortedPlayers(game)
                : TouhouHeartstone.THHGame.getSortedPlayers(game).Except(losers).ToArray();
            outEvent = await TouhouHeartstone.THHGame.gameEnd(game, winnerPlayers);

            setOutParam(flow, node, "outEvent", outEvent);
        }
        
        [THHActionMethod(200004, "游戏", "创建牌堆")]
        [return: ActionNodeParam("牌堆")]
        public static Pile createPile(
            CardEngine game,
            [ActionNodeParam("玩家")] Player player,
            [ActionNodeParam("牌堆名")] string pileName,
            [ActionNodeParam("容量")] int capacity)
        {
            // Returns null without creating anything when the owner or name is missing.
            if (player == null || pileName == null)
            {
                return null;
            }
            
            // An existing pile with the same name is returned as is, and the requested capacity is
            // ignored in that case. Calling this node twice therefore never adds a second pile
            // with that name.
            var pile = player.getPile(pileName);
            if (pile != null)
            {
                return pile;
            }

            var newPile = new Pile(pileName, capacity);
            player.addPile(game, newPile);

            return newPile;
        }

        [THHActionMethod(200005, "游戏", "删除牌堆")]
        [return: ActionNodeParam("成功删除")]
        public static bool removePile(
            CardEngine game,
            [ActionNodeParam("玩家")] Player player,
            [ActionNodeParam("牌堆")] Pile pile)
        {
            // Reports false for missing input. Otherwise the result comes from the player helper.
            if (player == null || pile == null)
            {
                return false;
            }

            return TouhouHeartstone.THHPlayer.removePlayerPile(player, game, pile);
        }

        [EventNode(typeof(TouhouHeartstone.MoveCardEventDefine))]
        [THHActionMethod(200006, "游戏", "从牌堆将卡牌移动到目标牌堆")]
        [return: ActionNodeParam("成功移动")]
        public static async Task<bool> moveCardFromPileToPile(
            CardEngine game,
            Flow flow,
            ActionNode node,
            [ActionNodeParam("卡牌")]Card card,
            [ActionNodeParam("源牌堆")]Pile fromPile,
            [ActionNodeParam("目标牌堆")]Pile toPile,
            [ActionNodeParam("卡牌移动事件", false, false, true)][NodeParamEventType(typeof(TouhouHeartstone.MoveCardEventDefine))]EventArg outEvent, 
            [ActionNodeParam("位置")]int position = -1)
        {
            // A null card still clears the "outEvent" port, so downstream nodes do not see an
            // event left from an earlier run.
            if (card == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return false;
            }
            // position defaults to -1 and is forwarded unchanged, so its meaning is set by the
            // card helper.
            outEvent = await TouhouHeartstone.THHCard.moveCardFromPileToPile(card, game, fromPile, toPile, position);
            setOutParam(flow, node, "outEvent", outEvent);
            // Success is read from the event's "是否成功" variable. A null event reports false.
            return outEvent?.getVar<bool>("是否成功") ?? false;
        }
        
        [ObsoletedKeyMethod(101002, "玩家", "获取玩家属性")]
        [return: ActionNodeParam("值")]
        public static object getPlayerProp(
            [ActionNodeParam("玩家")] Player player,
            [ActionNodeParam("属性名称")] string propName)
        {
            // A null player yields null instead of reading a property.
            return player?.getProp(propName);
        }
        
        [ObsoletedKeyMethod(201002, "玩家", "设置玩家属性")]
        public static void setPlayerProp(
            CardEngine game,
            [ActionNodeParam("玩家")] Player player,
            [ActionNodeParam("属性名称")] string propName,
            [ActionNodeParam("值")] object value)
        {
            // A null player skips the write. The game is passed along with the property change.
            player?.setProp(game, propName, value);
        }
        
        [ObsoletedKeyMethod(101003, "玩家", "获取玩家对手")]
        [return: ActionNodeParam("对手玩家")]
        public static Player getPlayerOpponent(
            CardEngine game, 
            [ActionNodeParam("玩家")] Player player)
        {
            if (player == null)
            {
                return null;
            }
            
            // The opponent is resolved by the game helper from the given player.
            return TouhouHeartstone.THHGame.getOpponent(game, player);
        }
        
        [ObsoletedKeyMethod(101004, "玩家", "获取玩家英雄", "GetMaster")]
        [return: ActionNodeParam("卡牌")]
        public static Card getMaster([ActionNodeParam("玩家")] Player player)
        {
            if (player == null)
            {
                return null;
            }
            return TouhouHeartstone.THHPlayer.getMaster(player);
        }
        
        [ObsoletedKeyMethod(101005, "玩家", "获取当前回合的玩家")]
        [return: ActionNodeParam("玩家")]
        public static Player getCurrentPlayer(
            CardEngine game)
        {
            return TouhouHeartstone.THHGame.getCurrentPlayer(game);
        }

        /// <summary>
        /// Turns alternate, starting from the first of the sorted players. Odd turns belong to that
        /// player and even turns to their opponent. For example, turn 4 gives 4 % 2 = 0, which
        /// selects the opponent.
        /// </summary>
        [THHActionMethod(101022, "玩家", "获取某个回合的玩家")]
        [return: ActionNodeParam("玩家")]
        public static Player getPlayerOfTurn(
            CardEngine game, [ActionNodeParam("回合数")] int turnCount)
        {
            // Turn numbers start at 1, so 0 and negative turns have no player.
            if (turnCount <= 0)
            {
                return null;
            }
            // With no players at all, FirstOrDefault gives null and the node returns null.
            var firstPlayer = TouhouHeartstone.THHGame.getSortedPlayers(game).FirstOrDefault();
            if (firstPlayer == null)
            {
                return null;
            }
            if (turnCount % 2 != 1)
            {
                return TouhouHeartstone.THHGame.getOpponent(game, firstPlayer);
            }
            return firstPlayer;
        }

        [ObsoletedKeyMethod(101006, "玩家", "获取玩家的手牌")]
        [return: ActionNodeParam("卡牌")]
        public static Card[] getHandCards([ActionNodeParam("玩家")] Player player)
        {
            // A null player yields an empty array rather than null, so nodes that iterate over the
            // result need no null check. The other card-list getters below follow the same rule.
            if (player == null)
            {
                return Array.Empty<Card>();
            }
            return TouhouHeartstone.THHPlayer.getHand(player);
        }
        
        [ObsoletedKeyMethod(101007, "玩家", "获取玩家的墓地卡牌")]
        [return: ActionNodeParam("卡牌")]
        public static Card[] getPlayerGraveCards([ActionNodeParam("玩家")] Player player)
        {
            if (player == null)
            {
                return Array.Empty<Card>();
            }
            return TouhouHeartstone.THHPlayer.getGrave(player);
        }
        
        [ObsoletedKeyMethod(101008, "玩家", "获取玩家牌库中的卡牌")]
        [return: ActionNodeParam("卡牌")]
        public static Card[] getPlayerDeckCards([ActionNodeParam("玩家")] Player player)
        {
            if (player == null)
            {
                return Array.Empty<Card>();
            }
            return TouhouHeartstone.THHPlayer.getDeck(player);
        }
        
        [EventNode(typeof(TouhouHeartstone.DrawEventDefine), typeof(TouhouHeartstone.BurnEventDefine))]
        [ObsoletedKeyMethod(201003, "玩家", "抽目标卡牌")]
        public static Task drawTargetCard(
            CardEngine game,
            [ActionNodeParam("卡牌")]Card targetCard,
            [ActionNodeParam("抽牌事件")][NodeParamEventType(typeof(TouhouHeartstone.DrawEventDefine))]out EventArg outEventDraw,
            [ActionNodeParam("爆牌事件")][NodeParamEventType(typeof(TouhouHeartstone.BurnEventDefine))]out EventArg outEventBurn)
        {
            // Both out events must be assigned on every path. A null card completes immediately
            // with both events null.
            if (targetCard == null)
            {
                outEventDraw = null;
                outEventBurn = null;
                return Task.CompletedTask;
            }
            // The card is drawn by its own owner, not by a player chosen in the node.
            return TouhouHeartstone.THHPlayer.draw(targetCard.owner, game, targetCard, out outEventDraw, out outEventBurn);
        }

        [Obsolete]
        [ObsoletedKeyMethod(201004, "玩家", "从一定数量的卡牌中选择一张")]
        [return: ActionNodeParam("卡牌")]
        public static Task<Card> selectOneFromManyCardsRuleObsolete(
            CardEngine game,
            Card card,
            [ActionNodeParam("卡牌")] Card[] cards,
            [ActionNodeParam("数量")] int count)
        {
            if (cards == null)
            {
                return null;
            }

            // The asking player is taken from card.owner, so card must be non-null when cards is
            // given.
            return TouhouHeartstone.THHGame.askSelect(
                game,
                card.owner,
                cards,
                count);
        }
        
        [Obsolete]
        [ObsoletedKeyMethod(201005, "玩家", "从一定数量的卡牌定义中选择一张")]
        [return: ActionNodeParam("卡牌定义")]
        public static Task<CardDefine> selectOneFromManyDefinesRuleObsolete(
            CardEngine game,
            Card card,
            [ActionNodeParam("卡牌定义")] CardDefine[] defines,
            [ActionNodeParam("数量")] int count)
        {
            if (defines == null)
            {
                return null;
            }

            // As in the card overload, the player who chooses is card's owner.
            return TouhouHeartstone.THHGame.askSelect(
                game,
                card.owner,
                defines,
                count);
        }

        [THHActionMethod(201016, "玩家", "从一定数量的卡牌中选择一张")]
        [return: ActionNodeParam("卡牌")]
        public static async Task<Card> selectOneFromManyCards(
            CardEngine game, 
            [ActionNodeParam("玩家")] Player player,
            [ActionNodeParam("卡牌")] Card[] cards,
            [ActionNodeParam("数量")] int count)
        {
            // A null card list returns null without raising the select event. An empty array is
            // still passed on to the event.
            if (cards == null)
            {
                return null;
            }

            // The selection goes through the select-card event, and the chosen card is read from
            // its "所选卡牌" variable. No event data gives null.
            var eventData = await TouhouHeartstone.SelectCardEventDefine.doEvent(game, player, cards, count);

            if (eventData == null)
            {
                return null;
            }
            return eventData.getVar<Card>("所选卡牌");
        }
        
        [THHActionMethod(201017, "玩家", "从一定数量的卡牌定义中选择一张")]
        [return: ActionNodeParam("卡牌定义")]
        public static async Task<CardDefine> selectOneFromManyDefines(
            CardEngine game,
            [ActionNodeParam("玩家")] Player player,
            [ActionNodeParam("卡牌定义")] CardDefine[] defines,
            [ActionNodeParam("数量")] int count)
        {
            if (defines == null)
            {
                return null;
            }

            // The definition variant reads the same "所选卡牌" variable name from its own event data.
            var eventData = await TouhouHeartstone.SelectCardDefineEventDefine.doEvent(game, player, defines, count);
            if (eventData == null)
            {
                return null;
            }
            return eventData.getVar<CardDefine>("所选卡牌");
        }
        
        [ObsoletedKeyMethod(101016, "玩家", "获取法术伤害", "GetSpellDamage")]
        [return: ActionNodeParam("伤害")]
        public static int getSpellDamage(
            CardEngine game,
            [ActionNodeParam("玩家")] Player player,
            [ActionNodeParam("基础伤害")] int baseDamage,
            [ActionNodeParam("法术牌")] Card spellCard)
        {
            // A null player yields 0, not baseDamage.
            if (player == null)
            {
                return 0;
            }
            // The spell card is passed along with the base damage, so the player helper can use
            // both when computing the value.
            return TouhouHeartstone.THHPlayer.getSpellDamage(player, game, baseDamage, spellCard);
        }

        [ObsoletedKeyMethod(101009, "玩家", "获取玩家延迟区")]
        [return: ActionNodeParam("卡牌")]
        public static Card[] getHead(
            CardEngine game,
            [ActionNodeParam("玩家")] Player player)
        {
            if (player == null)
            {
                return Array.Empty<Card>();
            }
            return TouhouHeartstone.THHPlayer.getHead(player);
        }
        
        [ObsoletedKeyMethod(101010, "玩家", "获取玩家技能")]
        [return: ActionNodeParam("卡牌")]
        public static Card getSkill(
            CardEngine game,
            [ActionNodeParam("玩家")] Player player)
        {
            if (player == null)
            {
                return null;
            }
            return TouhouHeartstone.THHPlayer.getSkill(player);
        }
        
        [EventNode(typeof(SetCardPropEventDefine))]
        [ObsoletedKeyMethod(201006, "玩家", "复原技能")]
        public static async Task resetSkill(
            CardEngine game,
            Flow flow,
            ActionNode node,
            [ActionNodeParam("玩家")] Player player,
            [ActionNodeParam("卡牌属性更改事件", false, false, true)][NodeParamEventType(typeof(SetCardPropEventDefine))]EventArg outEvent)
        {
            // The skill is reset only when it is currently marked used. A missing player or an
            // unused skill writes null to the port and raises no event.
            if (player == null || !TouhouHeartstone.THHCard.isUsed(TouhouHeartstone.THHPlayer.getSkill(player), game))
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }

            // Clearing the used flag produces the card-property change event, which becomes the
            // node's output.
            outEvent = await TouhouHeartstone.THHCard.setUsed(TouhouHeartstone.THHPlayer.getSkill(player), game, false);

            setOutParam(flow, node, "outEvent", outEvent);
        }

        [ObsoletedKeyMethod(101011, "玩家", "获取玩家道具")]
        [return: ActionNodeParam("卡牌")]
        public static Card getItem(
            CardEngine game,
            [ActionNodeParam("玩家")] Player player)
        {
            if (player == null)
            {
                return null;
            }
            return TouhouHeartstone.THHPlayer.getItem(player);
        }

        [ObsoletedKeyMethod(101012, "玩家", "玩家是否装备道具")]
        [return: ActionNodeParam("值")]
        public static bool playerHasItem(
            [ActionNodeParam("玩家")] Player player)
        {
            // Short-circuits on a null player, so getItem is never called with null.
            return player != null && TouhouHeartstone.THHPlayer.getItem(player) != null;
        }
        
        [EventNode(typeof(SetCardPropEventDefine))]
        [ObsoletedKeyMethod(201007, "玩家", "摧毁道具")]
        public static async Task destroyItem(
            CardEngine game,
            Flow flow,
            ActionNode node,
            [ActionNodeParam("玩家")] Player player,
            [ActionNodeParam("卡牌属性更改事件", false, false, true)][NodeParamEventType(typeof(SetCardPropEventDefine))]EventArg outEvent)
        {
            // Without a player or an equipped item, the port is set to null and nothing is
            // destroyed.
            if (player == null || TouhouHeartstone.THHPlayer.getItem(player) == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }

            // The item card is destroyed through the card kill helper, and the event it returns is
            // published.
            outEvent = await TouhouHeartstone.THHCard.kill(TouhouHeartstone.THHPlayer.getItem(player), game);

            setOutParam(flow, node, "outEvent", outEvent);
        } 
        
        [ObsoletedKeyMethod(101013, "玩家", "获取玩家暂存区")]
        [return: ActionNodeParam("卡牌")]
        public static Card[] getWarp(
            CardEngine game,
            [ActionNodeParam("玩家")] Player player)
        {
            if (player == null)
            {
                return Array.Empty<Card>();
            }
            // As with the other zone getters, a null player gets an empty array and a real player
            // gets the helper's result.
            return TouhouHeartstone.THHPlayer.getWarp(player);
        }
        
        [ObsoletedKeyMethod(101014, "玩家", "获取当前灵力值")]
        [return: ActionNodeParam("值")]
        public static int getGem(
            CardEngine game,
            [ActionNodeParam("玩家")] Player player)
        {
            if (player == null)
            {
                return 0;
            }
            // A null player reads as 0, the same as having no gems.
            return TouhouHeartstone.THHPlayer.getGem(player);
        }
    }
}
