using System;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// 卡池中编辑出来的规则逻辑：一张动作图。
    /// </summary>
    public abstract class GeneratedRuleLogic
    {
        protected GeneratedRuleLogic(ActionGraph graph)
        {
            this.graph = graph;
        }
        /// <summary>
        /// A copy with its own graph.
        /// </summary>
        public GeneratedRuleLogic Clone()
        {
            var copy = this switch
            {
                GeneratedRuleGameLogic game => new GeneratedRuleGameLogic(game.logicType, graph?.clone()),
                GeneratedRuleEventLogic e => new GeneratedRuleEventLogic(e.triggerTime, graph?.clone()),
                _ => (GeneratedRuleLogic)MemberwiseClone(),
            };
            copy.id = id;
            copy.name = name;
            return copy;
        }
        /// <summary>
        /// A copy with its own graph, as kept in a cloned card pool.
        /// </summary>
        public GeneratedRuleLogic cloneValue()
        {
            return Clone();
        }
        /// <summary>
        /// Replaces every reference value in the graph that matches with what replace returns for it.
        /// </summary>
        public void ReplaceReference(Func<object, bool> match, Func<object, object> replace)
        {
            graph?.replaceReference(match, replace);
        }
        /// <summary>
        /// Runs the logic's graph from its entry node's action, with the event that triggered it
        /// (or the player that entered or left, on the entry's player output).
        /// </summary>
        internal Task run(CardEngine game, EventArg eventArg, Player player = null)
        {
            var entry = graph?.nodes.FirstOrDefault(n => n is EventRuleEntryNode || n is GameRuleEntryNode);
            if (entry == null)
                return Task.CompletedTask;
            var flow = EffectRunner.createFlow(game, null, null, null, eventArg);
            EffectRunner.setEntryOutputs(flow, entry, eventArg);
            foreach (var output in entry.getOutputPorts<ValueOutput>().Where(o => player != null && o.define?.type == typeof(Player)))
                flow.setValue(output, player);
            return EffectRunner.runAction(flow, entry.getOutputPorts<ControlOutput>().FirstOrDefault());
        }
        public override string ToString() => $"{GetType().Name}({id},{name})";
        public int id { get; set; }
        public string name { get; set; }
        public ActionGraph graph { get; }
    }
    /// <summary>
    /// 在游戏的某个阶段执行的规则逻辑。
    /// </summary>
    public class GeneratedRuleGameLogic : GeneratedRuleLogic
    {
        public GeneratedRuleGameLogic(GameRuleLogicType logicType) : this(logicType, new ActionGraph())
        {
        }
        internal GeneratedRuleGameLogic(GameRuleLogicType logicType, ActionGraph graph) : base(graph)
        {
            this.logicType = logicType;
        }
        public GameRuleLogicType logicType { get; }
    }
    /// <summary>
    /// 在某个事件发生前或发生后执行的规则逻辑。
    /// </summary>
    public class GeneratedRuleEventLogic : GeneratedRuleLogic
    {
        public GeneratedRuleEventLogic(EventTriggerTime triggerTime) : this(triggerTime, new ActionGraph())
        {
        }
        internal GeneratedRuleEventLogic(EventTriggerTime triggerTime, ActionGraph graph) : base(graph)
        {
            this.triggerTime = triggerTime;
        }
        public EventTriggerTime triggerTime { get; }
    }
}
