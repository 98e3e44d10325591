using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TouhouCardEngine
{
    /// <summary>
    /// 卡池中编辑出来的动作：一张动作图，图中有一个入口节点和一个返回节点，
    /// 入口节点输出动作的输入参数，返回节点接收动作的输出。
    /// </summary>
    public class GeneratedActionDefine : ActionDefine
    {
        public GeneratedActionDefine(ActionGraph graph, int defineId, NodeDefineType type, string category, string editorName, PortDefine[] inputs, PortDefine[] outputs) : base(defineId, editorName)
        {
            this.graph = graph;
            this.type = type;
            this.category = category;
            if (inputs != null)
                _inputs.AddRange(inputs);
            if (outputs != null)
                _outputs.AddRange(outputs);
            if (graph != null)
                graph.generatedActionDefine = this;
        }

        #region 节点
        /// <summary>
        /// Adds the entry and the return node to the graph if it lacks them.
        /// </summary>
        public void InitNodes()
        {
            if (getEntryNode() == null)
                graph.addNode(new GeneratedActionEntryNode() { id = graph.getUniqueNodeId() });
            if (getReturnNode() == null)
                graph.addNode(new GeneratedActionReturnNode() { id = graph.getUniqueNodeId() });
        }
        public GeneratedActionEntryNode getEntryNode()
        {
            return graph?.nodes.OfType<GeneratedActionEntryNode>().FirstOrDefault();
        }
        public GeneratedActionReturnNode getReturnNode()
        {
            return graph?.nodes.OfType<GeneratedActionReturnNode>().FirstOrDefault();
        }
        /// <summary>
        /// Runs the action's graph in a flow of its own: the entry node gives the node's inputs,
        /// the actions after it run, and the return node's inputs become the node's outputs. An
        /// event or effect action runs as its event, whose variables are the inputs and then the
        /// outputs, so the triggers before it may change the inputs and a canceled one runs nothing.
        /// </summary>
        public override async Task<ControlOutput> run(Flow flow, Node node)
        {
            var inputs = new List<(string name, object value)>();
            foreach (var input in getValueDefines(_inputs))
            {
                object value;
                if (input.isParams)
                {
                    var ports = node.getParamInputPorts(input.name).Where(p => p.hasValue()).ToArray();
                    var array = Array.CreateInstance(input.type ?? typeof(object), ports.Length);
                    for (int i = 0; i < ports.Length; i++)
                        array.SetValue(await flow.getValue(ports[i], array.GetType().GetElementType()), i);
                    value = array;
                }
                else
                {
                    value = await flow.getValue(node.getInputPort<ValueInput>(input.name), input.type);
                }
                inputs.Add((input.name, value));
            }
            var game = flow.env.game;
            Dictionary<string, object> outputs;
            if (type == NodeDefineType.Event || type == NodeDefineType.effect)
            {
                outputs = new Dictionary<string, object>();
                var eventDefine = new GeneratedEventDefine(getReference())
                {
                    cardPoolId = cardPoolId,
                    eventName = getEventName(),
                    beforeVariableInfos = getBeforeEventArgVarInfos(),
                    afterVariableInfos = getAfterEventArgVarInfos(),
                };
                await game.doEvent(eventDefine, async arg =>
                {
                    var values = await runGraph(flow.env, inputs.Select(i => (i.name, arg.getVar(i.name))));
                    foreach (var pair in values)
                    {
                        arg.setVar(pair.Key, pair.Value);
                        outputs[pair.Key] = pair.Value;
                    }
                }, inputs.ToArray());
            }
            else
            {
                outputs = await runGraph(flow.env, inputs);
            }
            foreach (var output in getValueDefines(_outputs))
            {
                outputs.TryGetValue(output.name, out var value);
                flow.setValue(node.getOutputPort<ValueOutput>(output.name), value);
            }
            return node.getOutputPort<ControlOutput>(exitPortDefine.name);
        }
        private async Task<Dictionary<string, object>> runGraph(FlowEnv env, IEnumerable<(string name, object value)> inputs)
        {
            var flow = new Flow(env);
            var entryNode = getEntryNode();
            foreach (var (name, value) in inputs)
                flow.setValue(entryNode?.getOutputPort<ValueOutput>(name), value);
            await env.game.runActions(flow, entryNode?.getExitPort()?.getConnectedInputPort());
            var returnNode = getReturnNode();
            var outputs = new Dictionary<string, object>();
            foreach (var output in getValueDefines(_outputs))
                outputs[output.name] = await flow.getValue(returnNode?.getInputPort<ValueInput>(output.name), output.type);
            return outputs;
        }
        public ActionGraph graph { get; }
        #endregion

        #region 端口
        public void addInput(PortDefine define) => _inputs.Add(define);
        public bool removeInput(PortDefine define) => _inputs.Remove(define);
        public PortDefine getInputDefine(string name) => _inputs.FirstOrDefault(d => d.name == name);
        public void addOutput(PortDefine define) => _outputs.Add(define);
        public bool removeOutput(PortDefine define) => _outputs.Remove(define);
        public PortDefine getOutputDefine(string name) => _outputs.FirstOrDefault(d => d.name == name);
        /// <summary>
        /// The action's inputs, after the enter port of an action the control flow runs.
        /// </summary>
        public override IEnumerable<PortDefine> inputDefines => type == NodeDefineType.Function ? _inputs : _inputs.Prepend(enterPortDefine);
        /// <summary>
        /// The action's outputs, after the exit port of an action the control flow runs.
        /// </summary>
        public override IEnumerable<PortDefine> outputDefines => type == NodeDefineType.Function ? _outputs : _outputs.Prepend(exitPortDefine);
        private static IEnumerable<PortDefine> getValueDefines(IEnumerable<PortDefine> defines)
        {
            return defines.Where(d => d.GetPortType() == PortType.Value);
        }
        private List<PortDefine> _inputs = new List<PortDefine>();
        private List<PortDefine> _outputs = new List<PortDefine>();
        #endregion

        #region 事件
        /// <summary>
        /// The name of the event that an action of this reference raises.
        /// </summary>
        public static string getEventName(ActionReference actionRef)
        {
            return $"GeneratedActionEvent_{actionRef.cardPoolId}_{actionRef.defineId}";
        }
        public string getEventName()
        {
            return getEventName(getReference());
        }
        /// <summary>
        /// The event variables before the action runs: its inputs.
        /// </summary>
        public EventVariableInfo[] getBeforeEventArgVarInfos()
        {
            return getValueDefines(_inputs).Select(d => new EventVariableInfo(d.name, d.isParams ? d.type?.MakeArrayType() : d.type)).ToArray();
        }
        /// <summary>
        /// The event variables after the action has run: its inputs and outputs.
        /// </summary>
        public EventVariableInfo[] getAfterEventArgVarInfos()
        {
            return getBeforeEventArgVarInfos().Concat(getValueDefines(_outputs).Select(d => new EventVariableInfo(d.name, d.type))).ToArray();
        }
        #endregion

        public void setCategory(string category)
        {
            this.category = category;
        }
        /// <summary>
        /// A copy with its own graph and port lists.
        /// </summary>
        public GeneratedActionDefine Clone()
        {
            return new GeneratedActionDefine(graph?.clone(), defineId, type, category, editorName, _inputs.ToArray(), _outputs.ToArray())
            {
                cardPoolId = cardPoolId,
                obsoleteMsg = obsoleteMsg,
                obsoleteNames = obsoleteNames,
            };
        }
        /// <summary>
        /// Replaces every reference value in the graph that matches with what replace returns for it.
        /// </summary>
        public void ReplaceReference(Func<object, bool> match, Func<object, object> replace)
        {
            graph?.replaceReference(match, replace);
        }
        public int id => defineId;
    }
}
