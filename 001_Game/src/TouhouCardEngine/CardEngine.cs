using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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
            throw new NotImplementedException();
        }
        /// <summary>
        /// The card as it was just after the event happened.
        /// </summary>
        public CardSnapshot getCardSnapshotAfterEvent(ICardData card, IEventArg eventArg)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Defines
        /// <summary>
        /// The card define the reference names, among the card pools of the game.
        /// </summary>
        public CardDefine getDefine(DefineReference defineRef)
        {
            throw new NotImplementedException();
        }
        public CardDefine getDefine(long cardPoolId, int defineId)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Every card define of the card pools of the game.
        /// </summary>
        public CardDefine[] getDefines()
        {
            throw new NotImplementedException();
        }
        public BuffDefine getBuffDefine(DefineReference defineRef)
        {
            throw new NotImplementedException();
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

        private readonly RNG _rng;
        private int _nextCardId = 1;
        private readonly Dictionary<int, Card> _cards = new Dictionary<int, Card>();
        private readonly Dictionary<string, object> _props = new Dictionary<string, object>();
    }
}
