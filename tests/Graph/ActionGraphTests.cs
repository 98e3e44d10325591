/*
 * Builds action graphs out of built-in node defines (plus one pool define in the last test),
 * defines each node through THHNodeDefiner as it is created, and runs them with CardEngine, then
 * checks the temp variables left in the shared Flow or a value pulled from an output port. Each
 * test instance has its own graph, engine and flow, so the nodes and temp variables of one test
 * never reach another. The helpers below create a node, define it and wire its ports. run enters
 * the graph at a node's enter port; getValue instead pulls one value output on demand.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Game;
using TouhouCardEngine;
using Xunit;
using ID = Game.BuiltinActionDefineID;

namespace Tests.Graph
{
    /// <summary>
    /// Action graphs of the node library's own nodes, defined as a loaded graph is (nodes with
    /// define references, then THHNodeDefiner) and run through CardEngine.runActions.
    /// </summary>
    public class ActionGraphTests
    {
        // The built-in defines, loaded as CardManager loads them.
        static readonly List<ActionDefine> builtinDefines = ActionDefine.loadDefinesFromAssemblies(new[]
        {
            typeof(CardEngine).Assembly,
            typeof(TouhouHeartstone.HearthStoneRule).Assembly,
            typeof(EffectEditorLibrary).Assembly,
        });
        /// <summary>
        /// Pool-made defines that the definer resolves for nodes whose reference has a non-zero
        /// card pool id; a test must add its define here before creating nodes that call it.
        /// </summary>
        readonly List<GeneratedActionDefine> poolDefines = new List<GeneratedActionDefine>();
        readonly ActionGraph graph = new ActionGraph();
        readonly CardEngine game = new CardEngine();
        /// <summary>
        /// Holds the temp variables that SetTempVar writes and the tests read back; built in the
        /// constructor because it needs this instance's engine.
        /// </summary>
        readonly Flow flow;

        public ActionGraphTests()
        {
            flow = new Flow(new FlowEnv(game));
        }

        /// <summary>
        /// A new definer on each access, reading both lists at lookup time, so defines added to
        /// poolDefines after construction are still found; pool id 0 selects the built-ins, and
        /// event references resolve to null.
        /// </summary>
        INodeDefiner definer => new THHNodeDefiner(
            (actRef, name) => actRef.cardPoolId == 0 ?
                builtinDefines.FirstOrDefault(d => d.defineId == actRef.defineId) :
                poolDefines.FirstOrDefault(d => d.defineId == actRef.defineId),
            eventRef => null);

        /// <summary>
        /// Ids come from the target graph so they stay unique within it; the node is added to the
        /// graph before being defined, and defaults to the test's main graph.
        /// </summary>
        ActionNode node(int defineId, ActionGraph inGraph = null, long cardPoolId = 0)
        {
            inGraph ??= graph;
            var actionNode = new ActionNode { id = inGraph.getUniqueNodeId(), defineRef = new ActionReference(cardPoolId, defineId) };
            inGraph.addNode(actionNode);
            definer.Define(actionNode);
            return actionNode;
        }
        /// <summary>
        /// The input defaults to "enter", so passing a control output such as "action" or "exit"
        /// chains the next action after it.
        /// </summary>
        void connect(Node from, string output, Node to, string input = "enter", ActionGraph inGraph = null)
        {
            (inGraph ?? graph).connect(from.getOutputPort(output), to.getInputPort(input));
        }
        /// <summary>
        /// Each call makes a separate GetTempVar node, so reading the same variable from two places
        /// uses two nodes.
        /// </summary>
        ActionNode tempVariable(string name)
        {
            var get = node(ID.GetTempVar);
            get.setInputDefaultValue("variableName", name);
            return get;
        }
        /// <summary>
        /// Returns the setter so the caller can connect a control output to its enter port.
        /// </summary>
        ActionNode setTempVariable(string name, Node valueNode, string valueOutput = "return")
        {
            var set = node(ID.SetTempVar);
            set.setInputDefaultValue("variableName", name);
            connect(valueNode, valueOutput, set, "value");
            return set;
        }
        /// <summary>
        /// When b is null the "b" input stays unconnected and reads its default, which is 0 for an
        /// int.
        /// </summary>
        ActionNode operation(IntegerOperator op, Node a, string aOutput, Node b = null, string bOutput = "return")
        {
            var result = node(ID.IntegerOperation);
            result.setInputDefaultValue("operation", op);
            connect(a, aOutput, result, "a");
            if (b != null)
                connect(b, bOutput, result, "b");
            return result;
        }
        /// <summary>
        /// Compares a connected value against a constant b stored as the node's default.
        /// </summary>
        ActionNode compare(CompareOperator op, Node a, string aOutput, int b)
        {
            var result = node(ID.Compare);
            result.setInputDefaultValue("operation", op);
            result.setInputDefaultValue("b", b);
            connect(a, aOutput, result, "a");
            return result;
        }
        /// <summary>
        /// Runs from the node's enter port and follows its control outputs from there.
        /// </summary>
        Task run(ActionNode first) => game.runActions(flow, first.getEnterPort());

        [Fact]
        public async Task loopAndBranchComputeTheirValue()
        {
            // for i in 1..4: sum = sum + i; then result = sum > 5 ? "big" : "small".
            var loop = node(ID.ForAction);
            loop.setInputDefaultValue("count", 4);
            // sum is unset on the first pass, and the expected total 1 + 2 + 3 + 4 = 10 shows that
            // this first read counts as 0.
            var add = setTempVariable("sum", operation(IntegerOperator.add, tempVariable("sum"), "return", loop, "repeatTime"));
            connect(loop, "action", add);
            var branch = node(ID.BranchAction);
            connect(compare(CompareOperator.greater, tempVariable("sum"), "return", 5), "return", branch, "isTrue");
            // The branch hangs off the loop's exit, so its comparison reads sum only after all
            // four passes.
            connect(loop, "exit", branch);
            var big = node(ID.SetTempVar);
            big.setInputDefaultValue("variableName", "result");
            big.setInputDefaultValue("value", "big");
            var small = node(ID.SetTempVar);
            small.setInputDefaultValue("variableName", "result");
            small.setInputDefaultValue("value", "small");
            connect(branch, "thenAction", big);
            connect(branch, "elseAction", small);

            await run(loop);

            Assert.Equal(10, flow.getFlowVariable("sum"));
            Assert.Equal("big", flow.getFlowVariable("result"));
        }

        [Fact]
        public async Task unconnectedInputsReadTheNodeDefaultElseTheParameterDefault()
        {
            var mul = node(ID.IntegerOperation);
            mul.setInputDefaultValue("operation", IntegerOperator.mul);
            mul.setInputDefaultValue("a", 6);
            mul.setInputDefaultValue("b", 7);
            // Both operands come from node defaults: 6 * 7 = 42.
            Assert.Equal(42, await game.getValue<int>(flow, mul.getOutputPort<ValueOutput>("return")));
            // "b" given no default reads as the int's default, 0.
            var sub = node(ID.IntegerOperation);
            sub.setInputDefaultValue("operation", IntegerOperator.sub);
            sub.setInputDefaultValue("a", 6);
            Assert.Equal(6, await game.getValue<int>(flow, sub.getOutputPort<ValueOutput>("return")));
        }

        [Fact]
        public async Task breakEndsTheLoopAndContinueOnlyThePass()
        {
            // for i in 1..5: if i == 2 continue; if i >= 4 break; sum = sum + i  => 1 + 3.
            var loop = node(ID.ForAction);
            // Trace: pass 1 adds 1; pass 2 continues before the add; pass 3 adds 3 (sum 4); pass 4
            // breaks, so pass 5 never runs.
            loop.setInputDefaultValue("count", 5);
            var skip = node(ID.BranchAction);
            connect(compare(CompareOperator.equals, loop, "repeatTime", 2), "return", skip, "isTrue");
            connect(loop, "action", skip);
            connect(skip, "thenAction", node(ID.Continue));
            var stop = node(ID.BranchAction);
            connect(compare(CompareOperator.greaterEquals, loop, "repeatTime", 4), "return", stop, "isTrue");
            // The stop branch runs only when skip has left through its exit, that is, when
            // continue was not taken.
            connect(skip, "exit", stop);
            connect(stop, "thenAction", node(ID.Break));
            var add = setTempVariable("sum", operation(IntegerOperator.add, tempVariable("sum"), "return", loop, "repeatTime"));
            connect(stop, "exit", add);
            var after = node(ID.SetTempVar);
            after.setInputDefaultValue("variableName", "after");
            after.setInputDefaultValue("value", true);
            // Setting "after" to true shows that a break still leaves through the loop's exit
            // port.
            connect(loop, "exit", after);

            await run(loop);

            Assert.Equal(4, flow.getFlowVariable("sum"));
            Assert.Equal(true, flow.getFlowVariable("after"));
        }

        [Fact]
        public async Task doUntilReadsItsConditionAgainAfterEachPass()
        {
            // do n = n + 1 until n >= 3 (at most 10 passes).
            var loop = node(ID.DoUntilAction);
            // Caps the passes at 10, so a condition that never holds cannot loop forever.
            loop.setInputDefaultValue("maxRepeatTime", 10);
            var one = node(ID.IntegerOperation);
            // Acts as the constant step that n is increased by on each pass.
            one.setInputDefaultValue("a", 1);
            connect(loop, "action", setTempVariable("n", operation(IntegerOperator.add, tempVariable("n"), "return", one)));
            // The condition is read after each pass: n becomes 1, then 2, then 3, and the loop
            // stops at 3.
            connect(compare(CompareOperator.greaterEquals, tempVariable("n"), "return", 3), "return", loop, "condition");

            await run(loop);

            Assert.Equal(3, flow.getFlowVariable("n"));
        }

        [Fact]
        public async Task whereEvaluatesItsConditionForEachElement()
        {
            var array = node(ID.CreateArray);
            var elements = new object[] { 1, 5, 2, 7 };
            for (int i = 0; i < elements.Length; i++)
            {
                // The "elements" port starts with one slot; each further element needs one more
                // slot before its index can be set.
                if (i > 0)
                    array.extendParamsPort("elements");
                array.setInputDefaultValue("elements", i, elements[i]);
            }
            var where = node(ID.Where);
            connect(array, "return", where, "array");
            // The condition reads the Where node's own "element" output, so it is evaluated once
            // per element: from 1, 5, 2, 7 it keeps those above 2, giving 5, 7.
            connect(compare(CompareOperator.greater, where, "element", 2), "return", where, "condition");

            var result = await game.getValue<object[]>(flow, where.getOutputPort<ValueOutput>("return"));

            Assert.Equal(new object[] { 5, 7 }, result);
        }

        [Fact]
        public async Task intersectionWithAnUnsetCollectionIsEmpty()
        {
            var array = node(ID.CreateArray);
            array.setInputDefaultValue("elements", 0, 1);
            var intersect = node(111020);
            // Only "first" is connected; the node's other collection input stays unset, and the
            // result is expected to be empty.
            connect(array, "return", intersect, "first");

            Assert.Empty(await game.getValue<object[]>(flow, intersect.getOutputPort<ValueOutput>("return")));
        }

        [Theory]
        [InlineData(NodeDefineType.Action)]
        [InlineData(NodeDefineType.effect)]
        public async Task customActionRunsAsANodeAndReturnsItsValue(NodeDefineType type)
        {
            // A pool's action "double": y = x * 2, computed by its own graph.
            var actionGraph = new ActionGraph();
            // Define 1 of pool 5, taking an int x and returning an int y.
            var define = new GeneratedActionDefine(actionGraph, 1, type, "其他", "double",
                new[] { PortDefine.Value(typeof(int), "x") }, new[] { PortDefine.Value(typeof(int), "y") }) { cardPoolId = 5 };
            // Registered before the call node is created at the end of the test, because the
            // definer looks defines up at creation time.
            poolDefines.Add(define);
            // InitNodes creates the entry and return nodes that the multiply node is wired between
            // below.
            define.InitNodes();
            actionGraph.DefineGeneratedActionDefine(define);
            var mul = node(ID.IntegerOperation, actionGraph);
            mul.setInputDefaultValue("operation", IntegerOperator.mul);
            mul.setInputDefaultValue("b", 2);
            connect(define.getEntryNode(), "x", mul, "a", actionGraph);
            connect(mul, "return", define.getReturnNode(), "y", actionGraph);

            // Pool id 5 routes the definer to poolDefines, so this node runs the pool graph: 21 *
            // 2 = 42 arrives at its "y" output.
            var call = node(1, cardPoolId: 5);
            call.setInputDefaultValue("x", 21);
            var store = setTempVariable("r", call, "y");
            // The store runs after the call exits, so y has already been computed when it is read.
            connect(call, "exit", store);

            var events = new List<IEventArg>();
            // Collects every event raised after its handlers, so the test can tell whether the
            // call raised one.
            game.triggers.onEventAfter += events.Add;

            await run(call);

            Assert.Equal(42, flow.getFlowVariable("r"));
            // An effect action runs as its event, with the inputs and outputs as its variables.
            if (type == NodeDefineType.effect)
                Assert.Equal((define.getEventName(), 21, 42), (events.Single().define.eventName, events[0].getVar("x"), events[0].getVar("y")));
            else
                Assert.Empty(events);
            // The before-event carries only the inputs, while the after-event also carries the
            // output y.
            Assert.Equal(new[] { "x" }, define.getBeforeEventArgVarInfos().Select(v => v.name));
            Assert.Equal(new[] { "x", "y" }, define.getAfterEventArgVarInfos().Select(v => v.name));
        }
    }
}
