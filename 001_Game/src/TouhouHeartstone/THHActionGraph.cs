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
            if (eventName == null)
                return null;
            // The name may be the event's own, or the name of the time before or after it.
            return graph?.nodes?.OfType<EventEntryNode>().FirstOrDefault(n =>
                n.triggerTime?.defineRef?.eventName == eventName || n.triggerTime?.getTimeName() == eventName);
        }
        public static ActiveEntryNode createActiveEntryNode(ActionGraph graph, float posX, float posY)
        {
            return addEntryNode(graph, new ActiveEntryNode(graph.getUniqueNodeId()), posX, posY);
        }
        public static PassiveEntryNode createPassiveEntryNode(ActionGraph graph, float posX, float posY)
        {
            return addEntryNode(graph, new PassiveEntryNode() { id = graph.getUniqueNodeId() }, posX, posY);
        }
        public static EventEntryNode createEventEntryNode(ActionGraph graph, EventDefine eventDefine, EventTriggerTimeType triggerType, float posX, float posY)
        {
            var node = new EventEntryNode(new EventTriggerTime(eventDefine, triggerType)) { id = graph.getUniqueNodeId() };
            node.setEventDefine(eventDefine, triggerType);
            return addEntryNode(graph, node, posX, posY);
        }
        /// <summary>
        /// Adds the entry node at the position with its ports, and a condition that holds until
        /// something is connected to it, as the loaded entry nodes have.
        /// </summary>
        private static T addEntryNode<T>(ActionGraph graph, T node, float posX, float posY) where T : Node
        {
            node.posX = posX;
            node.posY = posY;
            graph.addNode(node);
            node.Define();
            node.setInputDefaultValue("condition", true);
            return node;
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
