/*
 * Runs effect graphs for the card engine. Each call builds a new Flow whose environment holds the
 * game, card, buff, effect and event, then seeds entry-node outputs from the event or the chosen
 * targets before reading a condition port or running the action's connected input. runInFlow makes
 * that flow the game's currentFlow for one evaluation and restores the previous one afterwards, so
 * nested runs return to the outer flow. Target listing walks every player's Field pile, plus
 * Master piles for characters, and tests each candidate against the next checker's condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine.Interfaces;

namespace TouhouCardEngine
{
    /// <summary>
    /// Runs the action graphs of effects: their conditions, their targets and their actions.
    /// </summary>
    internal static class EffectRunner
    {
        /// <summary>
        /// The event may be null, as target checks pass no event.
        /// </summary>
        public static Flow createFlow(CardEngine game, Card card, Buff buff, Effect effect, EventArg eventArg)
        {
            return new Flow(new FlowEnv(game) { card = card, buff = buff, effect = effect, eventArg = eventArg });
        }
        /// <summary>
        /// Gives the entry node's outputs named after a variable of the event that variable's value,
        /// and its event outputs the event.
        /// </summary>
        internal static void setEntryOutputs(Flow flow, Node entry, EventArg eventArg)
        {
            if (entry == null || eventArg == null)
                return;
            foreach (var output in entry.getOutputPorts<ValueOutput>())
            {
                // A variable whose name matches the output wins; otherwise an output typed as
                // EventArg or one of its base types gets the whole event, except one typed object,
                // which would match anything.
                if (eventArg.hasVar(output.name))
                    flow.setValue(output, eventArg.getVar(output.name));
                else if (output.define?.type != null && output.define.type.IsAssignableFrom(typeof(EventArg)) && output.define.type != typeof(object))
                    flow.setValue(output, eventArg);
            }
        }
        static Node getEntry(Effect effect)
        {
            return (effect as IEntryNodeEffect)?.entryNode;
        }
        static ValueInput getConditionPort(Effect effect)
        {
            // Only generated active and passive effects have a trigger condition; every other
            // effect, auras included, gets null and so counts as met.
            switch (effect)
            {
                case GeneratedActiveEffect active: return active.entryNode?.getTriggerCondtionValuePort();
                case GeneratedPassiveEffect passive: return passive.entryNode?.getTriggerCondtionValuePort();
            }
            return null;
        }
        /// <summary>
        /// A condition input with no connection and no value counts as met.
        /// </summary>
        public static async Task<bool> getCondition(Flow flow, ValueInput port, bool defaultValue = true)
        {
            // A null port also yields defaultValue; otherwise the port is evaluated with this flow
            // current.
            if (port == null || !port.hasValue())
                return defaultValue;
            return await runInFlow(flow, () => flow.getValue<bool>(port));
        }
        static async Task<T> runInFlow<T>(Flow flow, Func<Task<T>> func)
        {
            var game = flow.env.game;
            // The previous flow is restored in finally, even when evaluation throws, so a run
            // nested inside another's action leaves the outer flow current again.
            var last = game.currentFlow;
            game.currentFlow = flow;
            try
            {
                return await func();
            }
            finally
            {
                game.currentFlow = last;
            }
        }
        public static Task<bool> checkCondition(CardEngine game, Card card, Buff buff, Effect effect, EventArg eventArg)
        {
            // Event variables are seeded before the condition is read so the condition graph can
            // use them; no targets are set here.
            var flow = createFlow(game, card, buff, effect, eventArg);
            setEntryOutputs(flow, getEntry(effect), eventArg);
            return getCondition(flow, getConditionPort(effect));
        }
        /// <summary>
        /// Runs the effect's action: an active effect with its targets, a passive one with the event
        /// that triggered it, an aura's update action.
        /// </summary>
        public static Task run(CardEngine game, Card card, Buff buff, Effect effect, EventArg eventArg, Card[] targets)
        {
            // Stays null for an effect of another type or without an entry node, and runAction
            // then does nothing.
            ControlOutput action = null;
            var flow = createFlow(game, card, buff, effect, eventArg);
            switch (effect)
            {
                case GeneratedActiveEffect active when active.entryNode != null:
                    // Target i goes to the output named "target" + i, so two targets fill target0
                    // and target1; a target with no matching port is skipped.
                    for (int i = 0; i < (targets?.Length ?? 0); i++)
                    {
                        var port = active.entryNode.getOutputPort<ValueOutput>(ActiveEntryNode.getTargetPortName(i));
                        if (port != null)
                            flow.setValue(port, targets[i]);
                    }
                    action = active.entryNode.getActionOutputPort();
                    break;
                case GeneratedPassiveEffect passive when passive.entryNode != null:
                    setEntryOutputs(flow, passive.entryNode, eventArg);
                    action = passive.entryNode.getActionOutputPort();
                    break;
                case GeneratedAura aura:
                    action = aura.updateAction;
                    break;
            }
            return runAction(flow, action);
        }
        public static async Task runAction(Flow flow, ControlOutput action)
        {
            var input = action?.getConnectedInputPort();
            if (input == null)
                return;
            // A broken graph of a pool's card is logged and does not stop the game.
            try
            {
                await runInFlow(flow, async () =>
                {
                    await flow.env.game.runActions(flow, input);
                    return true;
                });
            }
            catch (Exception e)
            {
                // The message names the effect, or "graph" when the flow has none, and the card;
                // with a null logger the error goes unreported.
                flow.env.game.logger?.logError($"{flow.env.effect?.ToString() ?? "graph"} of {flow.env.card} failed: {e}");
            }
        }

        #region Targets
        /// <summary>
        /// The cards the active effect's next target checker accepts: cards of its type in the
        /// fields (servants, or characters with the masters) whose target condition holds.
        /// </summary>
        public static Card[] getAvaliableTargets(Effect effect, CardEngine game, Card card, Buff buff, Card[] selected)
        {
            if (!(effect is GeneratedActiveEffect active) || active.entryNode == null)
                return new Card[0];
            selected ??= new Card[0];
            var checkers = active.entryNode.targetCheckerList;
            // The count already chosen indexes the next checker: with one target chosen, checker 1
            // decides, and once every checker is used the result is empty.
            int index = selected.Length;
            if (index >= checkers.Count)
                return new Card[0];
            return getCandidates(game, checkers[index].targetType)
                .Where(c => !selected.Contains(c) && isTargetConditionMet(game, active, card, buff, selected, c))
                .ToArray();
        }
        static IEnumerable<Card> getCandidates(CardEngine game, string targetType)
        {
            // Only the type "Character" widens the search; any other type lists servants on the
            // field only.
            bool characters = targetType == "Character";
            foreach (var player in game.players)
            {
                if (characters)
                {
                    // A player without the pile contributes nothing from it instead of failing.
                    foreach (var master in player.getPile("Master") ?? Enumerable.Empty<Card>())
                        yield return master;
                }
                foreach (var servant in player.getPile("Field") ?? Enumerable.Empty<Card>())
                {
                    if (servant.define.isServant() || characters)
                        yield return servant;
                }
            }
        }
        static bool isTargetConditionMet(CardEngine game, GeneratedActiveEffect effect, Card card, Buff buff, Card[] selected, Card target)
        {
            var entry = effect.entryNode;
            // An empty or missing condition port for the next checker accepts every candidate.
            var port = entry.getTargetConditionPort(selected.Length);
            if (port == null || !port.hasValue())
                return true;
            var flow = createFlow(game, card, buff, effect, null);
            // Earlier picks fill the first slots and the candidate the next, so with two picks it
            // becomes target2 and its condition can compare it with earlier targets.
            for (int i = 0; i <= selected.Length; i++)
            {
                var output = entry.getOutputPort<ValueOutput>(ActiveEntryNode.getTargetPortName(i));
                if (output != null)
                    flow.setValue(output, i < selected.Length ? selected[i] : target);
            }
            // Blocks on the async condition because target listing is synchronous.
            return getCondition(flow, port).GetAwaiter().GetResult();
        }
        #endregion
    }
}
