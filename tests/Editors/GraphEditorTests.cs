using System.Linq;
using Controllers;
using TouhouCardEngine;
using UI;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Editors
{
    /// <summary>
    /// The node-graph editor of an effect: a connection undone and redone by the toolbar, and a
    /// connection between ports of unlike types refused.
    /// </summary>
    public class GraphEditorTests
    {
        readonly ITestOutputHelper _out;
        public GraphEditorTests(ITestOutputHelper output)
        {
            _out = output;
        }

        [Fact]
        public void ConnectionUndoneAndRedone()
        {
            using var s = new EditorScene(_out);
            var c = new CardEditing(s);
            var node = c.addNode("使玩家获胜");
            var action = c.entry.getOutputPort<ControlOutput>("action");
            var enter = node.getInputPort<ControlInput>("enter");
            c.connect(action, enter);
            Assert.True(c.graph.canUndo());

            Views.get<Button>(c.graphEditor, "_undoButton").onClick.Invoke();
            Assert.False(c.effect.graph.isConnected(action, enter));
            Assert.Contains(node, c.effect.graph.nodes);
            Assert.True(c.graph.canRedo());
            Views.get<Button>(c.graphEditor, "_redoButton").onClick.Invoke();
            Assert.True(c.effect.graph.isConnected(action, enter));
            Assert.False(c.graph.canRedo());
        }

        [Fact]
        public void ConnectionBetweenUnlikeTypesRefused()
        {
            using var s = new EditorScene(_out);
            var c = new CardEditing(s);
            string tip = null;
            c.graph.onShowErrorTip += message => tip = message;
            var turns = c.addNode("获取当前回合数");
            var win = c.addNode("使玩家获胜");
            var players = win.inputPorts.OfType<ValueInput>().First(p => p.define.type == typeof(Player[]) || p.define.type == typeof(Player));
            c.connect(turns.getOutputPort<ValueOutput>("return"), players);
            Assert.Empty(c.effect.graph.connections);
            Assert.Equal(s.main.lang._("相互连接的输入输出类型必须可以相互转化"), tip);
        }

        [Fact]
        public void NodeDocumentationShownAsHtml()
        {
            // the node documentation ships with the game's streaming assets
            using var s = new EditorScene(_out, shipped: true);
            var c = new CardEditing(s);
            var node = c.addNode("使玩家获胜");
            Views.raise(c.graphPanel, "onClickActionNodeHelpButton", node.defineRef.defineId);
            var document = Views.get<Game.NodeDocument>(c.graphPanel, "_nodeDocument");
            var html = Views.get<BelvoTro.HTMLRenderer>(document, "_contentRenderer").Html;
            Assert.Contains(s.main.lang._("使玩家获胜"), html);
            Assert.Contains(s.main.lang._p("节点参数名称", "玩家"), html);
        }

        [Fact]
        public void ActionWithEmptyNameRefused()
        {
            using var s = new EditorScene(_out);
            var c = new CardEditing(s);
            var dialog = Views.get<CreateActionDefineDialog>(c.graphEditor, "_createActionDefineDialog");
            Views.raise(dialog, "onConfirm", "", "", 0);
            Assert.Equal(s.main.lang._(GraphEditorPanelCtrl.EDITOR_ERROR_ACTION_DEFINE_NAME_EMPTY), Views.get<Text>(dialog, "_errorTipText").text);
            Assert.Empty(s.main.card.getLocalCardPool(c.poolId).actionDefineList);
        }

        [Fact]
        public void ActionCreatedOpenedAndSaved()
        {
            using var s = new EditorScene(_out);
            var actionEditor = s.add<ActionEditorCtrl>("_actionEditor");
            var actionPanel = Views.build<ActionEditorPanel>(actionEditor.transform);
            var c = new CardEditing(s);
            Views.raise(Views.get<CreateActionDefineDialog>(c.graphEditor, "_createActionDefineDialog"), "onConfirm", "造成两次伤害", "", 0);
            EditorScene.waitUntil(() => actionEditor.gameObject.activeSelf);
            var action = s.main.card.getLocalCardPool(c.poolId).actionDefineList.Single();
            Assert.Equal("造成两次伤害", action.editorName);
            Views.raise(actionPanel, "onChangeCategory", "伤害");
            Views.raise(actionPanel, "onClickSaveButton");
            Assert.Equal("伤害", s.main.card.getLocalCardPool(c.poolId).actionDefineList.Single().category);
            Assert.True(c.editor.isCardPoolUnsaved(c.poolId));
        }
    }
}
