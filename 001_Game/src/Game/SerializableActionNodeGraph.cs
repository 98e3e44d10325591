/*
 * Flattens an ActionGraph into two MessagePack-keyed lists, nodes and connections, and builds a
 * new graph from them. Both lists start empty, so an instance made with the parameterless
 * constructor holds nothing to convert.
 */
using MessagePack;
using System;
using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine;
using UnityEngine;

namespace Game
{
    [System.Serializable]
    [MessagePackObject]
    public sealed class SerializableActionNodeGraph
    {
        [Key(0)]
        public List<SerializableNode> nodes = new List<SerializableNode>();
        [Key(1)]
        public List<SerializableConnection> connections = new List<SerializableConnection>();

        public SerializableActionNodeGraph()
        {

        }
        public SerializableActionNodeGraph(ActionGraph graph)
        {
            if (graph == null)
                throw new System.ArgumentNullException(nameof(graph));
            nodes.AddRange(graph.nodes.Select(n => SerializeHelper.ToSerializable(n)));
            connections.AddRange(graph.connections.Select(c => new SerializableConnection(c)));
        }
        /// <summary>
        /// Nodes are added and then defined through nodeDefiner before any connection is built, and
        /// each connection is built against the graph that already holds those nodes.
        /// </summary>
        public ActionGraph toActionGraph(INodeDefiner nodeDefiner)
        {
            var graph = new ActionGraph();
            graph.AddNodes(GetNodes(graph));
            graph.DefineNodes(nodeDefiner);
            graph.AddConnections(GetConnections(graph));
            return graph;
        }

        public Node[] GetNodes(ActionGraph graph)
        {
            return nodes.ConvertAll(n => n.ToNode(graph)).ToArray();
        }
        public NodeConnection[] GetConnections(ActionGraph graph)
        {
            // Connections whose ToNodeConnection returns null are dropped without notice, e.g.
            // five stored connections with one null result give a graph with four.
            return connections.ConvertAll(n => n.ToNodeConnection(graph)).Where(c => c != null).ToArray();
        }
    }
}
