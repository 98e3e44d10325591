using System.Collections.Generic;
using System.Linq;
using Game;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Tests.Engine
{
    /// <summary>
    /// Effects whose graphs are made of the node library's own nodes, defined as a loaded pool's
    /// are (through THHNodeDefiner).
    /// </summary>
    static class EngineTestGraphs
    {
        static readonly List<ActionDefine> defines = ActionDefine.loadDefinesFromAssemblies(new[]
        {
            typeof(CardEngine).Assembly, typeof(HearthStoneRule).Assembly, typeof(EffectEditorLibrary).Assembly,
        });
        static readonly INodeDefiner definer = new THHNodeDefiner((actRef, name) => defines.FirstOrDefault(d => d.defineId == actRef.defineId), eventRef => null);
        public static ActionNode node(ActionGraph graph, int defineId)
        {
            var node = new ActionNode { id = graph.getUniqueNodeId(), defineRef = new ActionReference(0, defineId) };
            graph.addNode(node);
            definer.Define(node);
            return node;
        }
        /// <summary>
        /// An effect of the type with its entry node defined after setup changed it.
        /// </summary>
        public static T effect<T>(CardDefine define, System.Action<T> setup = null) where T : GeneratedEffect
        {
            var effect = (T)System.Activator.CreateInstance(typeof(T), new ActionGraph());
            effect.Init();
            effect.cardDefineRef = define?.getDefineRef();
            setup?.Invoke(effect);
            effect.graph.DefineNodes(definer);
            return effect;
        }
        /// <summary>
        /// "Its owner's master gains count armor": "this card", "card owner" and "gain armor" nodes
        /// after the entry's action.
        /// </summary>
        public static void gainArmorAction(GeneratedEffect effect, ControlOutput action, int count)
        {
            var graph = effect.graph;
            var armor = node(graph, 202018);
            armor.setInputDefaultValue("count", count);
            var owner = node(graph, 102010);
            graph.connect(node(graph, 102001).getOutputPort("return"), owner.getInputPort("card"));
            graph.connect(owner.getOutputPort("return"), armor.getInputPort("player"));
            graph.connect(action, armor.getEnterPort());
        }
    }
}
