using System.Linq;
using Controllers;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using UI;

namespace Tests.Editors
{
    /// <summary>
    /// The card-pool editor with its card editor, a new pool open in it and a new card with an
    /// active effect open in the card editor, driven as their views' events drive them.
    /// </summary>
    sealed class CardEditing
    {
        public readonly EditorScene s;
        public readonly EditorCtrl editor;
        public readonly EditorPanel panel;
        public readonly CardEditorCtrl cardEditor;
        public readonly CardEditorPanel cardPanel;
        public readonly ActionNodeGraphCtrl graph;
        public readonly ActionNodeGraphPanel graphPanel;
        public readonly GraphEditorPanelCtrl graphEditor;
        public readonly GeneratedEffect effect;
        public readonly Node entry;
        public readonly long poolId;

        public CardEditing(EditorScene scene)
        {
            s = scene;
            editor = s.add<EditorCtrl>("_editor");
            panel = Views.build<EditorPanel>(editor.transform);
            cardEditor = s.add<CardEditorCtrl>("_cardEditor");
            cardPanel = Views.get<CardEditorPanel>(cardEditor, "_ui");
            // the effect editor and the graph editor share the scene's one node graph
            var effectEditor = Views.get<EffectEditorCtrl>(cardEditor, "_effectEditorCtrl");
            graphEditor = Views.get<GraphEditorPanelCtrl>(cardEditor, "_graphEditor");
            graph = Views.get<ActionNodeGraphCtrl>(effectEditor, "_actionNodeGraphCtrl");
            UnityEngine.Object.DestroyImmediate(Views.get<ActionNodeGraphCtrl>(graphEditor, "_actionGraphCtrl").gameObject);
            Views.set(graphEditor, "_actionGraphCtrl", graph);
            graphPanel = Views.get<ActionNodeGraphPanel>(graph, "_ui");
            s.activate();

            editor.display();
            EditorScene.waitUntil(() => editor.gameObject.activeSelf);
            UnityEngine.HostLoop.runFrames(10);
            Views.raise(panel, "onClickAddCardPoolButton");
            EditorScene.waitUntil(() => editor.isCurrentCardPoolUnsaved());
            poolId = s.main.editor.currentCardPoolId;
            Views.raise(panel, "onClickNewCardButton");
            EditorScene.waitUntil(() => Views.get<NodeDefine[]>(graphEditor, "_filteredDefines") != null);
            Views.raise(cardPanel, "onClickAddEffectMenu", 0);
            EditorScene.waitUntil(() => effectEditor.getCurrentEffect() != null);
            effect = effectEditor.getCurrentEffect();
            entry = effect.graph.nodes.Single();
        }

        /// <summary>
        /// Adds the node of the list's action of that name, as a double click on it does.
        /// </summary>
        public ActionNode addNode(string name)
        {
            var before = effect.graph.nodes.ToArray();
            int index = System.Array.FindIndex(Views.get<NodeDefine[]>(graphEditor, "_filteredDefines"), d => d.actionDefine?.editorName == name);
            Views.raise(Views.get<NodesPanel>(graphEditor, "_nodesPanel"), "onItemDoubleClicked", index);
            EditorScene.waitUntil(() => effect.graph.nodes.Count() == before.Length + 1);
            return (ActionNode)effect.graph.nodes.Single(n => !before.Contains(n));
        }

        /// <summary>
        /// Connects two ports as dragging a line between them on the graph does.
        /// </summary>
        public void connect(IPort output, IPort input)
        {
            Views.raise(graphPanel, "onConnectNodes", Views.call(graph, "getActionNodeItem", output.node), output.GetPortIndex(),
                Views.call(graph, "getActionNodeItem", input.node), input.GetPortIndex());
        }
    }
}
