/*
 * Helpers for effect-graph nodes that loop or filter: each runs graph actions or evaluates a
 * condition through CardEngine with a Flow, writing the current counter or element into a node
 * output port so the condition or actions can read it. Every evaluation is wrapped in
 * flow.EnterScope and flow.ExitScope, which must stay paired. A condition is read from the first
 * value output of its ControlInput's node, and a missing condition means every run continues or
 * every item is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;

namespace Game
{
    public static partial class EffectEditorLibrary
    {
        /// <summary>
        /// Runs action at least once when maxRepeatTime is positive and does nothing otherwise;
        /// repeatTime is 1-based. With maxRepeatTime 3 and a condition that never yields true, the
        /// action runs with repeatTime 1, 2 and 3; if the condition is true after the first run, it
        /// runs only once.
        /// </summary>
        public static async Task repeatActions(ControlInput action, int maxRepeatTime, ActionNode node, ControlInput condition, Flow flow, CardEngine game)
        {
            if (action != null && maxRepeatTime > 0)
            {
                int currentRepeatTime = 0;
                bool stopped = false;
                var repeatTime = node.getOutputPort<ValueOutput>("repeatTime");
                var conditionChecker = condition?.node.getOutputPorts<ValueOutput>().FirstOrDefault();
                do
                {
                    currentRepeatTime += 1;
                    stopped = false;
                    flow.EnterScope();
                    // Set inside the scope just entered and before the actions, so both they and
                    // the condition read the current count.
                    flow.setValue(repeatTime, currentRepeatTime);
                    await game.runActions(flow, action);
                    if (conditionChecker != null)
                    {
                        bool val = await game.getValue<bool>(flow, conditionChecker);
                        if (val)
                        {
                            stopped = true;
                        }
                    }
                    flow.ExitScope();
                }
                while (currentRepeatTime < maxRepeatTime && !stopped);
            }
        }


        /// <summary>
        /// Unlike the overload above, the repeat count is set before the scope is entered, the
        /// actions run in a scope marked as looping, and the condition is evaluated in a second,
        /// separate scope after the first is exited.
        /// </summary>
        public static async Task repeatActions(ControlInput action, int maxRepeatTime, ActionNode node, Flow flow, CardEngine game, NodeValueRef<bool> condition)
        {
            if (action != null && maxRepeatTime > 0)
            {
                int currentRepeatTime = 0;
                bool stopped = false;
                var repeatTime = node.getOutputPort<ValueOutput>("repeatTime");
                do
                {
                    currentRepeatTime += 1;
                    stopped = false;
                    flow.setValue(repeatTime, currentRepeatTime);
                    var scope = flow.EnterScope();
                    setScopeLooping(scope);
                    await game.runActions(flow, action);
                    // Read before ExitScope because the state belongs to this scope; a value of 2
                    // ends the loop once the condition has still been evaluated, even if runs
                    // remain.
                    int loopState = getScopeLoopState(scope);
                    flow.ExitScope();

                    flow.EnterScope();
                    if (condition.outputPort != null)
                    {
                        bool val = await condition.getValue(flow);
                        if (val)
                        {
                            stopped = true;
                        }
                    }
                    flow.ExitScope();
                    if (loopState == 2)
                        break;
                }
                while (currentRepeatTime < maxRepeatTime && !stopped);
            }
        }


        /// <summary>
        /// Walks the deck of card's owner and keeps each entry for which the condition is true,
        /// evaluated once per position; with no condition the whole deck is returned in order.
        /// </summary>
        public static async Task<Card[]> filterCards(Card card, ControlInput condition, Flow flow, CardEngine game)
        {
            var package = THHPlayer.getDeck(card.owner);
            var handCards = new List<Card>();
            var elementOutput = condition?.node.getOutputPorts<ValueOutput>().FirstOrDefault();
            for (int i = 0; i < package.count; i++)
            {
                bool add = true;
                if (elementOutput != null)
                {
                    flow.EnterScope();
                    add = await game.getValue<bool>(flow, elementOutput);
                    flow.ExitScope();
                }
                if (add)
                    handCards.Add(package[i]);
            }
            return handCards.ToArray();
        }


        /// <summary>
        /// Null cards give an empty array. Each card is written to the filteringCard port inside
        /// the scope before the condition reads it, and kept cards stay in input order.
        /// </summary>
        public static async Task<Card[]> filterCards(Card[] cards, ControlInput condition, ActionNode node, Flow flow, CardEngine game)
        {
            if (cards == null)
                return Array.Empty<Card>();
            var resultCards = new List<Card>();
            var elementOutput = condition?.node.getOutputPorts<ValueOutput>().FirstOrDefault();
            var eleInConditionOut = node.getOutputPort<ValueOutput>("filteringCard");
            for (int i = 0; i < cards.Length; i++)
            {
                bool add = true;
                if (elementOutput != null)
                {
                    flow.EnterScope();
                    flow.setValue(eleInConditionOut, cards[i]);
                    add = await game.getValue<bool>(flow, elementOutput);
                    flow.ExitScope();
                }
                if (add)
                    resultCards.Add(cards[i]);
            }
            return resultCards.ToArray();
        }


        /// <summary>
        /// The current item goes to the element port before the scope is entered, and only items
        /// passing the condition are returned, in input order; a null array gives an empty one.
        /// </summary>
        public static async Task<object[]> filterObjects(object[] array, ActionNode node, ControlInput condition, Flow flow, CardEngine game)
        {
            if (array == null)
                return Array.Empty<object>();
            var resultCards = new List<object>();
            var outinElement = node.getOutputPort<ValueOutput>("element");
            var elementOutput = condition?.node.getOutputPorts<ValueOutput>().FirstOrDefault();
            var discardCards = new List<object>();
            for (int i = 0; i < array.Length; i++)
            {
                object currentObj = array.GetValue(i);
                flow.setValue(outinElement, currentObj);
                bool add = true;
                if (elementOutput != null)
                {
                    flow.EnterScope();
                    add = await game.getValue<bool>(flow, elementOutput);
                    flow.ExitScope();
                }
                if (add)
                    resultCards.Add(currentObj);
                else
                    discardCards.Add(currentObj);
            }
            return resultCards.ToArray();
        }
    }
}
