using System;
using MessagePack;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
    /// <summary>
    /// 可序列化自定义规则。The Union tags pick the subtype when reading; keep them stable.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    [Union(0, typeof(SerializableGeneratedRuleGameLogic))]
    [Union(1, typeof(SerializableGeneratedRuleEventLogic))]
    public abstract class SerializableGeneratedRuleLogic
    {
        [Key(0)]
        public int id;
        [Key(1)]
        public string name;
        [Key(2)]
        public SerializableActionNodeGraph graph;

        public SerializableGeneratedRuleLogic()
        {
        }

        public SerializableGeneratedRuleLogic(GeneratedRuleLogic logic)
        {
            id = logic.id;
            name = logic.name;
            graph = new SerializableActionNodeGraph(logic.graph);
        }

        public abstract GeneratedRuleLogic Deserialize(INodeDefiner definer);

        /// <summary>
        /// Gives the new logic its id, name and the stored graph (nodes defined before connecting).
        /// </summary>
        protected GeneratedRuleLogic fill(GeneratedRuleLogic logic, INodeDefiner definer)
        {
            logic.id = id;
            logic.name = name;
            if (graph != null)
            {
                logic.graph.AddNodes(graph.GetNodes(logic.graph));
                logic.graph.DefineNodes(definer);
                logic.graph.AddConnections(graph.GetConnections(logic.graph));
            }
            return logic;
        }
    }
}
