/*
 * Round-trips card pools through two successive CardPoolScene instances that share one temporary
 * folder: the first scene builds a pool, wires action graphs and saves it, and the second loads it
 * back and inspects the result. Graphs are compared through describe, which flattens nodes and
 * connections into sorted text, so storage order is ignored while ids, positions, defaults and
 * wiring must survive. The innate flag lives in each CardManager, so setInnate has to be applied
 * in every scene before saving or loading, and it decides whether the file is JSON or binary. The
 * two migration tests save nodes in an outdated shape and check that loading repairs them without
 * leaving invalid connections.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Controllers;
using Game;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using Xunit;

namespace Tests.CardPools
{
    /// <summary>
    /// A pool saved by the card manager and read back by its loader holds the same defines and
    /// graphs; the loader's migration swaps an old arrangement action keeping its connections.
    /// </summary>
    public class CardPoolFileTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder, and both
        /// scenes of a test use it so the second reads what the first wrote.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "cardpools-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // An IOException during cleanup is ignored, so a folder that cannot be removed does
            // not fail a passing test; other exception types still propagate.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// The nodes (kind, id, define, position, default values) and connections of a graph as text.
        /// </summary>
        private static string[] describe(ActionGraph graph)
        {
            // Each node line holds its runtime type name, id, the define reference for action
            // nodes (blank for others), position and every default value as
            // name[paramIndex]=value, so a loaded graph matches only if all of these survive.
            var nodes = graph.nodes.Select(n => $"{n.GetType().Name} {n.id} {(n as ActionNode)?.defineRef} {n.posX},{n.posY} " +
                string.Join(";", n.inputDefaultValues.Select(v => $"{v.name}[{v.paramIndex}]={v.value}")));
            // Connections are keyed by node ids and port names; the parameter index is printed
            // only when the destination is a ValueInput, so links into different elements of one
            // param port stay distinct.
            var connections = graph.connections.Select(c => $"{c.source.node.id}.{c.source.name} -> {c.destination.node.id}.{c.destination.name}[{(c.destination as ValueInput)?.paramIndex}]");
            // Sorting makes the comparison independent of the order in which nodes and connections
            // are stored or loaded.
            return nodes.Concat(connections).OrderBy(s => s).ToArray();
        }

        /// <summary>
        /// Creates a pool with a card whose active effect runs the given action after its entry, and
        /// returns the pool's id and the effect's graph.
        /// </summary>
        private static (CardPoolInfo info, CardPool pool, ActionGraph graph, ActionNode node) createPoolWithCardEffect(CardManager card, ActionDefine action)
        {
            card.createCardPool(out CardPoolInfo info, out CardPool pool);
            card.createCard(card.getLocalCardPoolReference(info.cardPoolId), out var define, out var skin);
            var effectGraph = new ActionGraph();
            // The id is given explicitly, so it appears in the describe output and must be kept by
            // a save and load.
            var entry = new ActiveEntryNode(1);
            entry.setInputDefaultValue("condition", true);
            effectGraph.addNode(entry);
            effectGraph.DefineNodes(card.getLocalNodeDefiner());
            var effect = new GeneratedActiveEffect(effectGraph);
            // The effect points back at its card's define; the load test checks that this
            // reference still carries the same define id.
            effect.cardDefineRef = define.getDefineRef();
            define.setEffects(new Effect[] { effect });
            card.addCard(info.cardPoolId, define);
            card.addCardSkin(info.cardPoolId, skin);
            // The node is placed at (300, 20) in effect.graph, which the tuple returns, so callers
            // add their further nodes to the same graph.
            var node = effect.graph.createActionNode(action, 300, 20);
            // The action runs after the entry node's action output, so every test starts from a
            // graph with a connected entry.
            effect.graph.connect(effect.entryNode.getActionOutputPort(), node.getEnterPort());
            return (info, pool, effect.graph, node);
        }

        /// <summary>
        /// Makes the pool one of the scene's innate (standard) pools, which are saved as JSON.
        /// </summary>
        private static void setInnate(CardManager card, long id)
        {
            // Reflection replaces the private array with a one-element array, so any other
            // standard pools this scene had are dropped for the rest of the scene.
            typeof(CardManager).GetField("_standardCardPoolsId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(card, new[] { id });
        }

        /// <summary>
        /// Runs once for the binary form and once for the JSON form, so both must round-trip the
        /// same graphs.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task SavedPoolLoadsBackTheSame(bool innate)
        {
            long id;
            string[] cardGraph, actionGraph;
            using (var scene = new CardPoolScene(_dir))
            {
                var card = scene.card;
                var setVariable = card.getActionDefine(CardManager.builtinCardPoolReference, 212004);
                var (info, pool, graph, node) = createPoolWithCardEffect(card, setVariable);
                id = info.cardPoolId;
                if (innate)
                    setInnate(card, id);
                // The first value input gets the string default "x", which describe must still
                // show after loading.
                node.setInputDefaultValue(node.getInputPorts<ValueInput>().First().name, "x");
                // The pool's own action, called from the card's effect.
                var action = card.createActionDefine(id, "动作", NodeDefineType.Action);
                // One int input named n, so the call node below gets an n port that can hold a
                // default.
                action.addInput(PortDefine.Value(typeof(int), "n", "数"));
                action.graph.DefineGeneratedActionDefine(action);
                card.addActionDefine(id, action);
                // A call to the pool's own action at (600, 20), chained after the builtin node, so
                // both builtin and pool-local define references appear in one graph.
                var call = graph.createActionNode(action, 600, 20);
                graph.connect(node.getExitPort(), call.getEnterPort());
                call.setInputDefaultValue("n", 3);
                // Snapshots are taken before saving, so the comparison is against what was built
                // rather than against anything the save might change.
                cardGraph = describe(graph);
                actionGraph = describe(action.graph);
                Assert.True((await card.saveCardPool(info)).success);
                // Innate pools are written as JSON text, the others in the binary form.
                var file = Path.Combine(UnityEngine.Application.persistentDataPath, card.cardPoolDirName, $"{id}.{card.cardPoolFilePostfix}");
                // The check works both ways: an innate file must start with '{' and a binary one
                // must not.
                Assert.Equal(innate, File.ReadAllBytes(file)[0] == (byte)'{');
            }
            // A fresh scene over the same folder starts with nothing in memory, so everything
            // checked below came from disk.
            using (var scene = new CardPoolScene(_dir))
            {
                var card = scene.card;
                // The flag is set again before loading, as it was before saving, because it
                // belongs to each CardManager instance.
                if (innate)
                    setInnate(card, id);
                await card.loadAllCardPoolInfosAsync();
                var (_, pool) = await card.getOrLoadCardPool(card.getLocalCardPoolReference(id));
                var define = pool.cardDefineList.Single();
                var effect = define.getGeneratedEffects().OfType<GeneratedActiveEffect>().Single();
                // Matching define ids show that the effect still points at its own card after
                // loading.
                Assert.Equal(define.getDefineRef().defineId, effect.cardDefineRef.defineId);
                Assert.Equal(cardGraph, describe(effect.graph));
                Assert.Equal(actionGraph, describe(pool.actionDefineList.Single().graph));
                // The call node is the only action node whose reference names this pool, and it
                // must resolve to the very object in the loaded pool's action list, not to an
                // equal copy.
                var call = effect.graph.nodes.OfType<ActionNode>().Single(n => n.defineRef.cardPoolId == id);
                Assert.Same(pool.actionDefineList.Single(), call.define);
            }
        }

        [Fact]
        public async Task LoaderRenamesActionByItsOldNameAndReconnectsIt()
        {
            long id;
            using (var scene = new CardPoolScene(_dir))
            {
                var card = scene.card;
                var setVariable = card.getActionDefine(CardManager.builtinCardPoolReference, 212004);
                var (info, _, graph, node) = createPoolWithCardEffect(card, setVariable);
                id = info.cardPoolId;
                setInnate(card, id);
                // 获取所有仆从 stored as an old file has it: an id that no longer exists and its old name.
                var servants = graph.createActionNode(card.getActionDefine(CardManager.builtinCardPoolReference, 102012), 0, 200);
                // The node's single value output feeds the last value input of the builtin node,
                // and the loaded graph must still show this link.
                graph.connect(servants.getOutputPorts<ValueOutput>().Single(), node.getInputPorts<ValueInput>().Last());
                servants.defineRef = new ActionReference(0, 999999);
                servants.defineName = "获取所有随从";
                // Saved as an innate pool, so the stale id and name go into a JSON file.
                Assert.True((await card.saveCardPool(info)).success);
            }
            using (var scene = new CardPoolScene(_dir))
            {
                var card = scene.card;
                setInnate(card, id);
                await card.loadAllCardPoolInfosAsync();
                var (_, pool) = await card.getOrLoadCardPool(card.getLocalCardPoolReference(id));
                var graph = pool.cardDefineList.Single().getGeneratedEffects().Single().graph;
                // Found by its y position of 200, because its reference is what the loader is
                // expected to change.
                var servants = graph.nodes.OfType<ActionNode>().Single(n => n.posY == 200);
                // The loader matched the stored name and replaced the unknown id 999999 with
                // 102012 in pool 0.
                Assert.Equal(new ActionReference(0, 102012), servants.defineRef);
                // Following the single connection out of its value output must reach the 212004
                // node, so the wiring survived the swap.
                Assert.Equal(212004, ((ActionNode)servants.getOutputPorts<ValueOutput>().Single().connections.Single().destination.node).defineRef.defineId);
                // An InvalidNodeConnection would mean a port could not be matched after loading;
                // none may remain.
                Assert.DoesNotContain(graph.connections, c => c is InvalidNodeConnection);
            }
        }

        [Fact]
        public async Task LoaderSwapsOldArrangementActionKeepingItsConnections()
        {
            long id;
            using (var scene = new CardPoolScene(_dir))
            {
                var card = scene.card;
                var draw = card.getActionDefine(CardManager.builtinCardPoolReference, 210001);
                var (info, _, graph, drawNode) = createPoolWithCardEffect(card, draw);
                id = info.cardPoolId;
                // 卡牌类型判断 with the old CardDefineSelect constant, fed by the drawn card.
                var isType = graph.createActionNode(card.getActionDefine(CardManager.builtinCardPoolReference, 102002), 600, 100);
                // The define's only Card-typed value input, chosen by type rather than by name.
                var cardInput = isType.getInputPorts<ValueInput>().Single(p => p.define.type == typeof(Card));
                // Fed from the draw node's first Card-typed output; this is the connection the
                // migration must keep.
                graph.connect(drawNode.getOutputPorts<ValueOutput>().First(p => p.define.type == typeof(Card)), cardInput);
                // The old select default is stored as the enum's int value.
                isType.setInputDefaultValue("select", (int)CardDefineSelect.Servant);
                // Not made innate, so this pool is written in the binary form.
                Assert.True((await card.saveCardPool(info)).success);
            }
            using (var scene = new CardPoolScene(_dir))
            {
                var card = scene.card;
                await card.loadAllCardPoolInfosAsync();
                var (_, pool) = await card.getOrLoadCardPool(card.getLocalCardPoolReference(id));
                var graph = pool.cardDefineList.Single().getGeneratedEffects().Single().graph;
                // Located by its x position of 600, because its define is expected to change on
                // load.
                var isType = graph.nodes.OfType<ActionNode>().Single(n => n.posX == 600);
                Assert.Equal(102032, isType.defineRef.defineId);
                // The node now names 102032 and resolves to that builtin define object itself.
                Assert.Same(card.getActionDefine(CardManager.builtinCardPoolReference, 102032), isType.define);
                // The int select value became the string "Servant" on a type input.
                Assert.Equal("Servant", isType.getInputDefaultValue("type"));
                Assert.False(isType.hasInputDefaultValue("select"));
                var cardInput = isType.getInputPorts<ValueInput>().Single(p => p.define.type == typeof(Card));
                // The Card input is still fed by the 210001 node after the swap.
                Assert.Equal(210001, ((ActionNode)cardInput.getConnectedOutputPort().node).defineRef.defineId);
                Assert.DoesNotContain(graph.connections, c => c is InvalidNodeConnection);
            }
        }
    }
}
