/*
 * Models an effect edited in a card pool as an action graph plus a name and a property dictionary,
 * with subclasses for active, passive, event and aura effects. Each subclass finds its entry node
 * by searching the graph for the first node of its entry type on every access, so the entry node
 * is never stored apart from the graph. Init adds the entry node when it is missing. clone and
 * replaceReference let a buff define copy effects and rewrite references across the graph, the
 * properties and the define references.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TouhouCardEngine
{
    /// <summary>
    /// 卡池中编辑出来的效果：名称、属性和一张动作图。
    /// </summary>
    public abstract class GeneratedEffect : Effect
    {
        protected GeneratedEffect(ActionGraph graph)
        {
            this.graph = graph;
        }
        /// <summary>
        /// Adds the effect's entry node to its graph; an event effect's entry node, which needs its
        /// event, is added by its maker.
        /// </summary>
        public virtual void Init()
        {
            // Returns early when there is no graph, for event effects, or when an entry node
            // already exists, so calling Init twice never adds a second entry node.
            if (graph == null || this is GeneratedEventEffect || this is IEntryNodeEffect entry && entry.entryNode != null)
                return;
            // GeneratedEventEffect derives from GeneratedPassiveEffect but has already returned
            // above, so only plain passive effects get a PassiveEntryNode here.
            Node node = this switch
            {
                GeneratedActiveEffect _ => new ActiveEntryNode(0),
                GeneratedPassiveEffect _ => new PassiveEntryNode(),
                GeneratedAura _ => new AuraEntryNode(),
                _ => null,
            };
            if (node == null)
                return;
            // The id comes from the graph's unused ids, so it cannot clash with the ids of nodes
            // already in the graph.
            node.id = graph.getUniqueNodeId();
            graph.addNode(node);
            node.Define();
            // The condition holds until something is connected to it, as for loaded entry nodes.
            if (!(node is AuraEntryNode))
                node.setInputDefaultValue(EntryNodePorts.condition, true);
        }
        /// <summary>
        /// A copy of the effect with its own copy of the graph.
        /// </summary>
        internal GeneratedEffect clone()
        {
            // Activator picks the subclass's constructor that takes one ActionGraph; each subclass
            // shown has one. The copy gets its own cloned graph, or null when this effect has no
            // graph.
            var copy = (GeneratedEffect)Activator.CreateInstance(GetType(), graph?.clone());
            copy.name = name;
            // A new dictionary gives the copy its own keys, but the values themselves are shared
            // with this effect.
            copy.propDict = propDict == null ? null : new Dictionary<string, object>(propDict);
            // Both define references are shared, not cloned.
            copy.cardDefineRef = cardDefineRef;
            copy.buffDefineRef = buffDefineRef;
            return copy;
        }
        internal void replaceReference(Func<object, bool> match, Func<object, object> replace)
        {
            graph?.replaceReference(match, replace);
            if (propDict != null)
            {
                foreach (var name in propDict.Keys.ToArray())
                    propDict[name] = ReferenceHelper.replaceValue(propDict[name], match, replace);
            }
            // The as cast means a replacement of any other type leaves the reference null.
            cardDefineRef = ReferenceHelper.replaceValue(cardDefineRef, match, replace) as DefineReference;
            buffDefineRef = ReferenceHelper.replaceValue(buffDefineRef, match, replace) as BuffReference;
        }

        #region 属性
        public object getProp(string name)
        {
            // Null comes back both for a missing name and for a stored null; hasProp tells the two
            // apart.
            return propDict != null && propDict.TryGetValue(name, out var value) ? value : null;
        }
        public T getProp<T>(string name)
        {
            // A missing value or one of another type gives default(T); for example, getProp<int>
            // on a stored string "3" gives 0.
            return getProp(name) is T t ? t : default;
        }
        public void setProp(string name, object value)
        {
            // The public setter can leave propDict null; setProp recreates it, and the other
            // accessors treat null as empty.
            propDict ??= new Dictionary<string, object>();
            propDict[name] = value;
        }
        public bool hasProp(string name)
        {
            return propDict != null && propDict.ContainsKey(name);
        }
        public bool removeProp(string name)
        {
            return propDict != null && propDict.Remove(name);
        }
        public string[] getPropNames()
        {
            return propDict?.Keys.ToArray() ?? Array.Empty<string>();
        }
        public Dictionary<string, object> propDict { get; set; } = new Dictionary<string, object>();
        #endregion

        #region 标签
        public virtual string[] getTags()
        {
            return Array.Empty<string>();
        }
        public bool hasTag(string tag)
        {
            // Goes through the virtual getTags, so an effect type that does not override it never
            // has a tag.
            return getTags().Contains(tag);
        }
        #endregion

        public override string ToString() => $"{GetType().Name}({name})";
        public ActionGraph graph { get; }
        public string name { get; set; }
    }
    /// <summary>
    /// 主动效果（使用卡牌时发动，可以选择目标）。
    /// </summary>
    public class GeneratedActiveEffect : GeneratedEffect, IEntryNodeEffect
    {
        public GeneratedActiveEffect(ActionGraph graph) : base(graph)
        {
        }
        public override string[] getTags()
        {
            return entryNode?.getTags() ?? Array.Empty<string>();
        }
        public void setTags(params string[] tags)
        {
            // Requires an entry node in the graph, for example one added by Init.
            entryNode.setTags(tags);
        }
        /// <summary>
        /// Searches the graph on every access and takes the first ActiveEntryNode found.
        /// </summary>
        public ActiveEntryNode entryNode => graph?.nodes.OfType<ActiveEntryNode>().FirstOrDefault();
        Node IEntryNodeEffect.entryNode => entryNode;
        /// <summary>
        /// The entry node's target checkers; null when there is no entry node.
        /// </summary>
        public List<TargetChecker> targetCheckers => entryNode?.targetCheckerList;
    }
    /// <summary>
    /// 被动效果（在牌堆中时生效，生效和失效时执行动作）。
    /// </summary>
    public class GeneratedPassiveEffect : GeneratedEffect, IEntryNodeEffect
    {
        public GeneratedPassiveEffect(ActionGraph graph) : base(graph)
        {
        }
        public override string[] getTags()
        {
            return entryNode?.getTags() ?? Array.Empty<string>();
        }
        public void setTags(params string[] tags)
        {
            entryNode.setTags(tags);
        }
        public void setPiles(string[] piles)
        {
            entryNode.setPiles(piles);
        }
        public PassiveEntryNode entryNode => graph?.nodes.OfType<PassiveEntryNode>().FirstOrDefault();
        Node IEntryNodeEffect.entryNode => entryNode;
        /// <summary>
        /// Both ports are looked up by the property's own name, so the entry node's output ports
        /// must be named onEnableAction and onDisableAction.
        /// </summary>
        public ControlOutput onEnableAction => entryNode?.getOutputPort<ControlOutput>(nameof(onEnableAction));
        public ControlOutput onDisableAction => entryNode?.getOutputPort<ControlOutput>(nameof(onDisableAction));
    }
    /// <summary>
    /// 事件效果（在某个事件发生前或发生后触发）。
    /// </summary>
    public class GeneratedEventEffect : GeneratedPassiveEffect
    {
        public GeneratedEventEffect(ActionGraph graph) : base(graph)
        {
        }
        /// <summary>
        /// This entry is not added by Init; the effect's maker supplies it.
        /// </summary>
        public EventEntryNode eventEntry => graph?.nodes.OfType<EventEntryNode>().FirstOrDefault();
    }
    /// <summary>
    /// 光环效果（给满足条件的卡牌添加增益并随时更新）。
    /// </summary>
    public class GeneratedAura : GeneratedEffect, IEntryNodeEffect
    {
        public GeneratedAura(ActionGraph graph) : base(graph)
        {
        }
        public AuraEntryNode auraEntry => graph?.nodes.OfType<AuraEntryNode>().FirstOrDefault();
        /// <summary>
        /// Gives the same node as auraEntry, under the name the IEntryNodeEffect interface uses.
        /// </summary>
        public AuraEntryNode entryNode => auraEntry;
        Node IEntryNodeEffect.entryNode => entryNode;
        /// <summary>
        /// Each of these ports is looked up by its property name on the aura entry node, and is
        /// null when that node is missing.
        /// </summary>
        public ValueInput affectCondition => auraEntry?.getInputPort<ValueInput>(nameof(affectCondition));
        public ValueInput getAuraBuffDefine => auraEntry?.getInputPort<ValueInput>(nameof(getAuraBuffDefine));
        public ControlOutput updateAction => auraEntry?.getOutputPort<ControlOutput>(nameof(updateAction));
    }
}
