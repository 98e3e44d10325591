using System;
using System.Linq;
using TouhouCardEngine;
using UnityEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Finding and making the entry nodes of an effect's action graph.
    /// </summary>
    public static class THHActionGraph
    {
        /// <summary>
        /// The node with that id, or null.
        /// </summary>
        public static Node findNodeById(ActionGraph graph, int id)
        {
            return graph?.nodes?.FirstOrDefault(n => n.id == id);
        }
        public static ActiveEntryNode findActiveEntryNode(ActionGraph graph)
        {
            return graph?.nodes?.OfType<ActiveEntryNode>().FirstOrDefault();
        }
        public static PassiveEntryNode findPassiveEntryNode(ActionGraph graph)
        {
            return graph?.nodes?.OfType<PassiveEntryNode>().FirstOrDefault();
        }
        /// <summary>
        /// The event entry node of the event with that name, or null.
        /// </summary>
        public static EventEntryNode findEventEntryNode(ActionGraph graph, string eventName)
        {
            throw new NotImplementedException();
        }
        public static ActiveEntryNode createActiveEntryNode(ActionGraph graph, float posX, float posY)
        {
            throw new NotImplementedException();
        }
        public static PassiveEntryNode createPassiveEntryNode(ActionGraph graph, float posX, float posY)
        {
            throw new NotImplementedException();
        }
        public static EventEntryNode createEventEntryNode(ActionGraph graph, EventDefine eventDefine, EventTriggerTimeType triggerType, float posX, float posY)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// The smallest rectangle holding the positions of the graph's nodes; an empty rectangle
        /// when it has none.
        /// </summary>
        public static Rect evaluateGraphRect(ActionGraph graph)
        {
            var nodes = graph?.nodes?.ToArray();
            if (nodes == null || nodes.Length == 0)
                return new Rect();
            float minX = nodes.Min(n => n.posX);
            float minY = nodes.Min(n => n.posY);
            float maxX = nodes.Max(n => n.posX);
            float maxY = nodes.Max(n => n.posY);
            return Rect.MinMaxRect(minX, minY, maxX, maxY);
        }
    }
}
