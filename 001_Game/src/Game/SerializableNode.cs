/*
 * Base for the serialized forms of graph nodes: it stores a node's id, position, input default
 * values and properties, and each subtype rebuilds a Node through ToNode. The Node constructor
 * copies these out of a live node. InitNode attaches the new node to the graph and writes onto it
 * the default values the caller passes in, already converted, together with the stored properties.
 * Property values pass through ObjectProxy.TryProxy when saved and ObjectProxy.TryConvertBack when
 * restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// 可序列化节点的基类。Keys 0 to 4 are the base's; subclasses start at Key(5). The Union tags
    /// pick the subtype when reading, so renumbering or reusing a tag breaks stored graphs.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    [Union(0, typeof(SerializableActionNode))]
    [Union(1, typeof(SerializableActiveEntryNode))]
    [Union(2, typeof(SerializablePassiveEntryNode))]
    [Union(3, typeof(SerializableEventEntryNode))]
    [Union(4, typeof(SerializableAuraEntryNode))]
    [Union(5, typeof(SerializableGeneratedEntryNode))]
    [Union(6, typeof(SerializableGeneratedReturnNode))]
    [Union(7, typeof(SerializableGameRuleEntryNode))]
    [Union(8, typeof(SerializableEventRuleEntryNode))]
    public abstract class SerializableNode
    {
        [Key(0)]
        public int id;
        [Key(1)]
        public float posX;
        [Key(2)]
        public float posY;
        [Key(3)]
        public List<SerializableInputDefaultValue> inputDefaultValues;
        /// <summary>
        /// 节点的属性（比如特效引用的键），值经过ObjectProxy
        /// </summary>
        [Key(4)]
        public Dictionary<string, object> propDict;

        public SerializableNode()
        {
        }

        public SerializableNode(Node node)
        {
            id = node.id;
            posX = node.posX;
            posY = node.posY;
            inputDefaultValues = node.inputDefaultValues.Select(v => new SerializableInputDefaultValue(v)).ToList();
            // ToDictionary throws if getPropNames yields the same name twice.
            propDict = node.getPropNames().ToDictionary(n => n, n => ObjectProxy.TryProxy(node.getProp<object>(n)));
        }

        /// <summary>
        /// 把输入的默认值和属性设置到新建的节点上
        /// </summary>
        protected void InitNode(Node node, ActionGraph graph, IEnumerable<InputDefaultValue> inputValues)
        {
            node.graph = graph;
            // Both null checks let data without default values or properties restore as a bare
            // node attached to the graph.
            if (inputValues != null)
            {
                foreach (var value in inputValues)
                {
                    node.setInputDefaultValue(value.name, value.paramIndex, value.value);
                }
            }
            if (propDict != null)
            {
                foreach (var pair in propDict)
                {
                    node.setProp(pair.Key, ObjectProxy.TryConvertBack(pair.Value));
                }
            }
        }

        public abstract Node ToNode(ActionGraph graph);
    }
}
