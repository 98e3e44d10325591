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
        public override Task<ControlOutput> run(Flow flow, Node node)
        {
            throw new NotImplementedException();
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
        public override IEnumerable<PortDefine> inputDefines => _inputs;
        public override IEnumerable<PortDefine> outputDefines => _outputs;
        private List<PortDefine> _inputs = new List<PortDefine>();
        private List<PortDefine> _outputs = new List<PortDefine>();
        #endregion

        #region 事件
        /// <summary>
        /// The name of the event that an action of this reference raises.
        /// </summary>
        public static string getEventName(ActionReference actionRef)
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
        }
        /// <summary>
        /// The event variables after the action has run: its inputs and outputs.
        /// </summary>
        public EventVariableInfo[] getAfterEventArgVarInfos()
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
        }
        /// <summary>
        /// Replaces every reference value in the graph that matches with what replace returns for it.
        /// </summary>
        public void ReplaceReference(Func<object, bool> match, Func<object, object> replace)
        {
            throw new NotImplementedException();
        }
        public int id => defineId;
    }
}
