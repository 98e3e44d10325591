using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine.Histories;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine.Shared;

namespace TouhouCardEngine
{
    /// <summary>
    /// A running game: its players, its cards, its random numbers, the events it runs (triggers)
    /// and the requests it asks the players (answers).
    /// </summary>
    public class CardEngine
    {
        public CardEngine(int randomSeed = 0)
        {
            _rng = new RNG(randomSeed);
        }

        public Player[] players { get; internal set; } = new Player[0];
        public ITriggerManager triggers { get; } = new TriggerManager();
        public AnswerManager answers { get; } = new AnswerManager();
        /// <summary>
        /// The flow of the action graph running now, or null.
        /// </summary>
        public Flow currentFlow { get; internal set; }
        public ILogger logger { get; set; }

        #region Cards
        /// <summary>
        /// A new card of that define, with the next free id. It is in no pile yet.
        /// </summary>
        public Card createCard(CardDefine define)
        {
            var card = new Card(_nextCardId++, define);
            _cards.Add(card.id, card);
            return card;
        }
        /// <summary>
        /// The card of the game with that id, or null.
        /// </summary>
        public Card getCard(int id)
        {
            _cards.TryGetValue(id, out var card);
            return card;
        }
        /// <summary>
        /// A copy of the card as it is now.
        /// </summary>
        public CardSnapshot snapshotCard(Card card)
        {
            return new CardSnapshot(card);
        }
        /// <summary>
        /// The card as it was just before the event happened.
        /// </summary>
        public CardSnapshot getCardSnapshotBeforeEvent(ICardData card, IEventArg eventArg)
        {
            var source = getCardOf(card);
            if (source == null)
                return null;
            var snapshot = snapshotCard(source);
            triggers.revertChanges(snapshot, triggers.getEventIndexBefore(eventArg));
            return snapshot;
        }
        /// <summary>
        /// The card as it was just after the event happened (as it is now while the event runs).
        /// </summary>
        public CardSnapshot getCardSnapshotAfterEvent(ICardData card, IEventArg eventArg)
        {
            var source = getCardOf(card);
            if (source == null)
                return null;
            var snapshot = snapshotCard(source);
            if (eventArg is EventArg arg && arg.endChangeIndex >= 0)
                triggers.revertChanges(snapshot, arg.endChangeIndex);
            return snapshot;
        }
        static Card getCardOf(ICardData card)
        {
            return card is CardSnapshot snapshot ? snapshot.card : card as Card;
        }
        /// <summary>
        /// The cards in the players' piles, player by player and pile by pile.
        /// </summary>
        internal IEnumerable<Card> getCardsInPiles()
        {
            return players.SelectMany(p => p.getPiles().ToArray()).SelectMany(p => p.ToArray());
        }
        internal void recordChange(CardChange change)
        {
            trigger.recordChange(change);
        }
        /// <summary>
        /// Moves the card into the pile at the position (the end when out of range), recording the
        /// change, then updates its passive effects.
        /// </summary>
        internal async Task moveCard(Card card, Pile to, int position)
        {
            var from = card.pile;
            recordChange(new CardPileChange(card, from, from?.indexOf(card) ?? -1, card.owner));
            from?.removeValue(card);
            card.pile = to;
            if (to != null)
            {
                to.insertValue(position, card);
                card.owner = to.owner;
            }
            await updateCardEffects(card);
        }
        #endregion

        #region Defines
        /// <summary>
        /// Adds card pools' defines to the game, where getDefine and getBuffDefine find them.
        /// </summary>
        public void addDefines(IEnumerable<CardDefine> cardDefines, IEnumerable<BuffDefine> buffDefines = null)
        {
            foreach (var define in cardDefines ?? Enumerable.Empty<CardDefine>())
                _defines[(define.cardPoolId, define.id)] = define;
            foreach (var define in buffDefines ?? Enumerable.Empty<BuffDefine>())
                _buffDefines[(define.cardPoolId, define.id)] = define;
        }
        /// <summary>
        /// The card define the reference names, among the card pools of the game.
        /// </summary>
        public CardDefine getDefine(DefineReference defineRef)
        {
            return defineRef == null ? null : getDefine(defineRef.cardPoolId, defineRef.defineId);
        }
        /// <summary>
        /// Throws an UnknowDefineException when the game's card pools have no such define.
        /// </summary>
        public CardDefine getDefine(long cardPoolId, int defineId)
        {
            if (!_defines.TryGetValue((cardPoolId, defineId), out var define))
                throw new UnknowDefineException($"no card define {defineId} in card pool {cardPoolId}");
            return define;
        }
        /// <summary>
        /// Every card define of the card pools of the game.
        /// </summary>
        public CardDefine[] getDefines()
        {
            return _defines.Values.ToArray();
        }
        public BuffDefine getBuffDefine(DefineReference defineRef)
        {
            if (defineRef == null)
                return null;
            _buffDefines.TryGetValue((defineRef.cardPoolId, defineRef.defineId), out var define);
            return define;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The game's property value, or null when it is not set.
        /// </summary>
        public object getProp(string propName)
        {
            if (propName != null && _props.TryGetValue(propName, out var value))
                return value;
            return null;
        }
        public void setProp(string propName, object value)
        {
            _props[propName] = value;
        }
        #endregion

        #region Events
        /// <summary>
        /// Runs an event of the built-in define T with the variables: the triggers before it, its
        /// action unless it is canceled, the triggers after it.
        /// </summary>
        internal Task<EventArg> doEvent<T>(Func<EventArg, Task> action, params (string name, object value)[] vars) where T : EventDefine, new()
        {
            return doEvent(EventHelper.getDefine<T>(), action, vars);
        }
        internal Task<EventArg> doEvent(EventDefine define, Func<EventArg, Task> action, params (string name, object value)[] vars)
        {
            return doEvent(createEvent(define, vars), action);
        }
        /// <summary>
        /// An event not run yet, to run with doEvent.
        /// </summary>
        internal EventArg createEvent<T>(params (string name, object value)[] vars) where T : EventDefine, new()
        {
            return createEvent(EventHelper.getDefine<T>(), vars);
        }
        internal EventArg createEvent(EventDefine define, params (string name, object value)[] vars)
        {
            var eventArg = new EventArg() { define = define, flowNodeId = currentFlow?.currentNode?.id ?? 0 };
            foreach (var (name, value) in vars)
                eventArg.setVar(name, value);
            return eventArg;
        }
        internal Task<EventArg> doEvent(EventArg eventArg, Func<EventArg, Task> action)
        {
            return trigger.doEvent(eventArg, action, runTriggers);
        }
        /// <summary>
        /// Uses a card's event effect when its event happens (the game's rules may set it);
        /// EffectTriggerEventDefine.doEventIfValid when null.
        /// </summary>
        internal Func<CardEngine, Card, Buff, Effect, EventArg, Card[], Task<EventArg>> eventEffectRunner { get; set; }
        /// <summary>
        /// Calls the action at that trigger time of every event, before the cards' effects.
        /// </summary>
        internal void addTrigger(EventTriggerTime time, Func<EventArg, Task> action)
        {
            _triggers.Add((time, action));
        }
        async Task runTriggers(EventArg eventArg, EventTriggerTimeType type)
        {
            var reference = eventArg.define.getReference();
            foreach (var (time, action) in _triggers.ToArray())
            {
                if (time.type == type && (time.defineRef == reference || time.defineRef == EventReference.ANY))
                    await action(eventArg);
            }
            // The event effects of the cards in piles their effects name.
            foreach (var card in getCardsInPiles().ToArray())
            {
                foreach (var pair in card.getEffectPairs(this).ToArray())
                {
                    if (eventArg.isCanceled && type == EventTriggerTimeType.before)
                        return;
                    if (!(pair.effect is GeneratedEventEffect effect) || effect.eventEntry == null)
                        continue;
                    var time = effect.eventEntry.triggerTime;
                    if (time == null || time.type != type || (time.defineRef != reference && time.defineRef != EventReference.ANY))
                        continue;
                    if (!isEffectInPile(effect, card) || (pair.buff != null && pair.buff.card != card))
                        continue;
                    await (eventEffectRunner ?? EffectTriggerEventDefine.doEventIfValid)(this, card, pair.buff, effect, eventArg, null);
                }
            }
            if (type == EventTriggerTimeType.after && eventArg.parent == null)
                await updateAuras();
        }
        #endregion

        #region Effects
        /// <summary>
        /// Whether the card's pile is one the passive effect or aura works in.
        /// </summary>
        internal static bool isEffectInPile(Effect effect, Card card)
        {
            object piles = null;
            if (effect is GeneratedPassiveEffect passive)
                piles = passive.entryNode?.getPiles();
            else if (effect is GeneratedAura aura)
                piles = aura.auraEntry?.getInputDefaultValue("piles");
            return card.pile != null && isPileInNames(card.pile.name, piles);
        }
        internal static bool isPileInNames(string pileName, object names)
        {
            return names is IEnumerable<string> list && list.Any(n => n == pileName || n == "BUILTIN_ANY");
        }
        /// <summary>
        /// Activates the card's passive effects and auras that work in its pile now and deactivates
        /// those that don't, each through an effect activation event.
        /// </summary>
        internal async Task updateCardEffects(Card card)
        {
            var pairs = card.pile == null ? new BuffEffectPair[0] :
                card.getEffectPairs(this).Where(p => (p.effect is GeneratedPassiveEffect || p.effect is GeneratedAura) && isEffectInPile(p.effect, card)).ToArray();
            foreach (var old in card.activeEffects.ToArray())
            {
                if (!pairs.Any(p => p.buff == old.buff && p.effect == old.effect))
                    await setEffectActive(card, old, false);
            }
            foreach (var pair in pairs)
            {
                if (!card.activeEffects.Any(p => p.buff == pair.buff && p.effect == pair.effect))
                    await setEffectActive(card, pair, true);
            }
        }
        Task<EventArg> setEffectActive(Card card, BuffEffectPair pair, bool enable)
        {
            if (enable)
                card.activeEffects.Add(pair);
            else
                card.activeEffects.RemoveAll(p => p.buff == pair.buff && p.effect == pair.effect);
            return doEvent<EffectActivationEventDefine>(async arg =>
            {
                var flow = EffectRunner.createFlow(this, card, pair.buff, pair.effect, arg);
                if (pair.effect is GeneratedPassiveEffect passive)
                    await EffectRunner.runAction(flow, enable ? passive.onEnableAction : passive.onDisableAction);
                else if (pair.effect is GeneratedAura)
                    await updateAuras();
            }, (EffectActivationEventDefine.VAR_CARD, card), (EffectActivationEventDefine.VAR_BUFF, pair.buff),
            (EffectActivationEventDefine.VAR_EFFECT, pair.effect), (EffectActivationEventDefine.VAR_ENABLE, enable));
        }
        /// <summary>
        /// Gives each active aura's buff to the cards in the aura's ranges that meet its condition,
        /// and takes it from the others.
        /// </summary>
        internal async Task updateAuras()
        {
            if (_updatingAuras)
                return;
            _updatingAuras = true;
            try
            {
                foreach (var card in _cards.Values.ToArray())
                {
                    foreach (var pair in card.activeEffects.Where(p => p.effect is GeneratedAura).ToArray())
                        await updateAura(card, pair.buff, (GeneratedAura)pair.effect, true);
                }
                // Auras no longer active take their buffs back.
                foreach (var kv in _auraBuffs.ToArray())
                {
                    if (!kv.Key.card.activeEffects.Any(p => p.buff == kv.Key.buff && p.effect == kv.Key.aura))
                        await updateAura(kv.Key.card, kv.Key.buff, kv.Key.aura, false);
                }
            }
            finally
            {
                _updatingAuras = false;
            }
        }
        async Task updateAura(Card card, Buff buff, GeneratedAura aura, bool active)
        {
            var key = (card, buff, aura);
            if (!_auraBuffs.TryGetValue(key, out var given))
                _auraBuffs[key] = given = new Dictionary<Card, Buff>();
            var affected = new List<Card>();
            BuffDefine buffDefine = null;
            if (active && aura.auraEntry != null)
            {
                var flow = EffectRunner.createFlow(this, card, buff, aura, null);
                if (aura.getAuraBuffDefine != null && aura.getAuraBuffDefine.hasValue())
                    buffDefine = await flow.getValue<BuffDefine>(aura.getAuraBuffDefine);
                var ranges = aura.auraEntry.getInputDefaultValue("ranges");
                foreach (var target in getCardsInPiles().Where(c => isPileInNames(c.pile.name, ranges)))
                {
                    var targetFlow = EffectRunner.createFlow(this, card, buff, aura, null);
                    foreach (var output in aura.auraEntry.getOutputPorts<ValueOutput>().Where(o => o.define?.type == typeof(Card)))
                        targetFlow.setValue(output, target);
                    if (await EffectRunner.getCondition(targetFlow, aura.affectCondition))
                        affected.Add(target);
                }
            }
            foreach (var target in given.Keys.ToArray())
            {
                if (!affected.Contains(target) || given[target].define != buffDefine)
                {
                    var old = given[target];
                    given.Remove(target);
                    if (target.removeBuffValue(this, old))
                        await updateCardEffects(target);
                }
            }
            if (buffDefine == null)
                return;
            foreach (var target in affected.Where(t => !given.ContainsKey(t)))
            {
                var newBuff = new Buff(nextBuffId(), buffDefine);
                given[target] = newBuff;
                target.addBuffValue(this, newBuff);
                await updateCardEffects(target);
            }
            if (!active)
                _auraBuffs.Remove(key);
            else
                await EffectRunner.run(this, card, buff, aura, null, null);
        }
        internal int nextBuffId() => _nextBuffId++;
        #endregion

        #region Actions
        /// <summary>
        /// Runs the actions connected to the input: the input's node, then the node its control
        /// output leads to, and so on, until a node gives no output or the flow's scope is
        /// terminated.
        /// </summary>
        public async Task runActions(Flow flow, ControlInput input)
        {
            var lastFlow = currentFlow;
            currentFlow = flow;
            try
            {
                while (input != null && !flow.isTerminated)
                {
                    var output = await runNode(flow, input.node);
                    input = output?.getConnectedInputPort();
                }
            }
            finally
            {
                currentFlow = lastFlow;
            }
        }
        /// <summary>
        /// Evaluates the node of the output port and returns the port's value. A value already
        /// set in the flow's scopes is used as it is; a node that is not run by the control flow
        /// (it has no enter port) is run to compute it.
        /// </summary>
        public async Task<T> getValue<T>(Flow flow, ValueOutput output)
        {
            if (output == null)
                return (T)flow.convertTo(null, typeof(T));
            if (!flow.scope.tryGetValue(output, out var value) &&
                output.node is ActionNode node && node.getEnterPort() == null)
            {
                await runNode(flow, node);
                flow.scope.tryGetValue(output, out value);
            }
            return (T)flow.convertTo(value, typeof(T));
        }
        /// <summary>
        /// Runs what is connected to the port in the given scope and returns the flow holding the
        /// values it produced.
        /// </summary>
        public Flow checkControlInput(Flow flow, FlowScope scope, IPort port)
        {
            var result = new Flow(flow, flow.env, scope);
            Task task = port switch
            {
                ControlInput input => runActions(result, input),
                ControlOutput output => runActions(result, output.getConnectedInputPort()),
                ValueOutput output => getValue<object>(result, output),
                ValueInput input => result.getValue<object>(input),
                _ => Task.CompletedTask,
            };
            task.GetAwaiter().GetResult();
            return result;
        }
        /// <summary>
        /// Runs the define of an action node and returns the control output the flow goes on from.
        /// A node whose define is unknown does nothing and lets the flow go on.
        /// </summary>
        private async Task<ControlOutput> runNode(Flow flow, Node node)
        {
            if (!(node is ActionNode actionNode))
                return null;
            if (actionNode.define == null)
                return actionNode.getExitPort();
            var lastNode = flow.currentNode;
            flow.currentNode = actionNode;
            try
            {
                return await actionNode.define.run(flow, actionNode);
            }
            finally
            {
                flow.currentNode = lastNode;
            }
        }
        #endregion

        /// <summary>
        /// A random number from min to max, both included.
        /// </summary>
        public int randomInt(int min, int max)
        {
            return _rng.next(min, max);
        }

        TriggerManager trigger => (TriggerManager)triggers;
        private readonly RNG _rng;
        private int _nextCardId = 1;
        private int _nextBuffId = 1;
        private bool _updatingAuras;
        private readonly Dictionary<int, Card> _cards = new Dictionary<int, Card>();
        private readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        private readonly Dictionary<(long, int), CardDefine> _defines = new Dictionary<(long, int), CardDefine>();
        private readonly Dictionary<(long, int), BuffDefine> _buffDefines = new Dictionary<(long, int), BuffDefine>();
        private readonly List<(EventTriggerTime time, Func<EventArg, Task> action)> _triggers = new List<(EventTriggerTime, Func<EventArg, Task>)>();
        private readonly Dictionary<(Card card, Buff buff, GeneratedAura aura), Dictionary<Card, Buff>> _auraBuffs = new Dictionary<(Card, Buff, GeneratedAura), Dictionary<Card, Buff>>();
    }
}
