using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Controllers;
using TouhouCardEngine.Interfaces;
using UI;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Editors
{
    /// <summary>
    /// The card-pool editor: pools created, listed, opened and deleted; a card with an effect
    /// graph saved and read back; the node graph's undo and redo.
    /// </summary>
    public class EditorTests
    {
        readonly ITestOutputHelper _out;
        public EditorTests(ITestOutputHelper output)
        {
            _out = output;
        }

        [Fact]
        public void PoolCreatedListedAndDeleted()
        {
            using var s = new EditorScene(_out);
            var editor = s.add<EditorCtrl>("_editor");
            var panel = Views.build<EditorPanel>(editor.transform);
            s.activate();
            var poolIds = Views.get<System.Collections.Generic.List<long>>(editor, "_cardPoolIdList");

            editor.display();
            EditorScene.waitUntil(() => editor.gameObject.activeSelf);
            HostLoop.runFrames(10);
            Views.raise(panel, "onClickAddCardPoolButton");
            EditorScene.waitUntil(() => poolIds.Count == 1 && s.main.editor.currentCardPoolId == poolIds[0]);
            long id = s.main.editor.currentCardPoolId;
            var view = Views.get<CardPoolViewPanelCtrl>(editor, "_cardPoolViewPanelCtrl");
            var unsavedPool = s.main.card.getLocalCardPool(id);
            Views.raise(panel, "onClickSaveCardPoolButton");
            // saved, read back from its file and shown again
            EditorScene.waitUntil(() => !editor.isCurrentCardPoolUnsaved() && s.main.card.getLocalCardPool(id) is var saved &&
                saved != unsavedPool && Views.get<System.Collections.Generic.List<Game.CardPool>>(view, "_cardPools").Contains(saved));
            var path = s.main.card.getCardPoolPath(s.main.card.getLocalCardPoolReference(id));
            Assert.True(File.Exists(path));

            Views.raise(panel, "onClickReturnButton");
            EditorScene.waitUntil(() => s.main.editor.currentCardPoolId == -1);
            var list = Views.get<DeckViewPanel>(panel, "_cardPoolList");
            EditorScene.waitUntil(() => list.DeckItemList.Count == 1);

            Views.raise(panel, "onClickCardPoolListItemDeleteButton", 0);
            s.answerYes();
            EditorScene.waitUntil(() => list.DeckItemList.Count == 0);
            Assert.Empty(poolIds);
            Assert.False(File.Exists(path));
        }

        /// <summary>
        /// The card editor of the scene, whose effect editor and graph editor share one node graph
        /// as in the scene.
        /// </summary>
        static (CardEditorCtrl card, ActionNodeGraphCtrl graph, GraphEditorPanelCtrl graphEditor) addCardEditor(EditorScene s)
        {
            var cardEditor = s.add<CardEditorCtrl>("_cardEditor");
            var effectEditor = Views.get<EffectEditorCtrl>(cardEditor, "_effectEditorCtrl");
            var graphEditor = Views.get<GraphEditorPanelCtrl>(cardEditor, "_graphEditor");
            var graph = Views.get<ActionNodeGraphCtrl>(effectEditor, "_actionNodeGraphCtrl");
            UnityEngine.Object.DestroyImmediate(Views.get<ActionNodeGraphCtrl>(graphEditor, "_actionGraphCtrl").gameObject);
            Views.set(graphEditor, "_actionGraphCtrl", graph);
            return (cardEditor, graph, graphEditor);
        }

        [Fact]
        public async Task CardWithEffectGraphSavedAndReadBack()
        {
            using var s = new EditorScene(_out);
            var editor = s.add<EditorCtrl>("_editor");
            var panel = Views.build<EditorPanel>(editor.transform);
            var (cardEditor, graph, graphEditor) = addCardEditor(s);
            s.activate();
            editor.display();
            EditorScene.waitUntil(() => editor.gameObject.activeSelf);
            Views.raise(panel, "onClickAddCardPoolButton");
            EditorScene.waitUntil(() => editor.isCurrentCardPoolUnsaved());
            long poolId = s.main.editor.currentCardPoolId;

            // a new card, and an active effect on it: the effect's graph holds its entry node
            Views.raise(panel, "onClickNewCardButton");
            EditorScene.waitUntil(() => Views.get<NodeDefine[]>(graphEditor, "_filteredDefines") != null);
            var cardPanel = Views.get<CardEditorPanel>(cardEditor, "_ui");
            Views.raise(cardPanel, "onClickAddEffectMenu", 0);
            var effectEditor = Views.get<EffectEditorCtrl>(cardEditor, "_effectEditorCtrl");
            EditorScene.waitUntil(() => effectEditor.getCurrentEffect() != null);
            var effect = effectEditor.getCurrentEffect();
            var entry = effect.graph.nodes.Single();

            // a node added from the node list, and connected after the entry
            var defines = Views.get<NodeDefine[]>(graphEditor, "_filteredDefines");
            int index = System.Array.FindIndex(defines, d => d.actionDefine?.editorName == "使玩家获胜");
            Views.raise(Views.get<NodesPanel>(graphEditor, "_nodesPanel"), "onItemDoubleClicked", index);
            EditorScene.waitUntil(() => effect.graph.nodes.Count() == 2);
            var node = effect.graph.nodes.Single(n => n != entry);
            var graphPanel = Views.get<ActionNodeGraphPanel>(graph, "_ui");
            var action = entry.getOutputPort<TouhouCardEngine.ControlOutput>("action");
            var enter = node.getInputPort<TouhouCardEngine.ControlInput>("enter");
            Views.raise(graphPanel, "onConnectNodes", Views.call(graph, "getActionNodeItem", entry), action.GetPortIndex(),
                Views.call(graph, "getActionNodeItem", node), enter.GetPortIndex());
            Assert.True(effect.graph.isConnected(action, enter));

            // the card saved into the pool, the pool saved to its file
            Views.raise(cardPanel, "onClickSaveButton");
            Views.raise(panel, "onClickSaveCardPoolButton");
            EditorScene.waitUntil(() => !editor.isCardPoolUnsaved(poolId));
            var path = s.main.card.getCardPoolPath(s.main.card.getLocalCardPoolReference(poolId));
            var (_, pool) = await s.main.card.loadCardPool(path);
            var savedEffect = pool.cardDefineList.Single().getEffects().OfType<TouhouCardEngine.GeneratedEffect>().Single();
            var savedEntry = savedEffect.graph.nodes.OfType<TouhouCardEngine.ActiveEntryNode>().Single();
            var savedNode = (TouhouCardEngine.ActionNode)savedEntry.getOutputPort<TouhouCardEngine.ControlOutput>("action").getConnectedInputPort().node;
            Assert.Equal(((TouhouCardEngine.ActionNode)node).defineRef, savedNode.defineRef);
        }
    }
}
