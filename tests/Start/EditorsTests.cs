/*
 * Drives the card-pool editor and its sub-editors from the main menu with clicks, typed text,
 * queued file-dialog answers and direct calls on the graph view's handlers. The constructor starts
 * each test from the menu and caches the editor panels. Every test makes a new pool with newPool
 * and ends through leave, which returns to the menu and checks for errors. Waits on poolPage and
 * on the waiting blocker keep each step from acting while an editor is still loading. Results are
 * checked on screen and, where saved, in the pool file read back by saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controllers;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Start
{
    /// <summary>
    /// The card-pool editor from the main menu's Editor button: a new pool, its page, a new card in
    /// the card editor with its effect's node graph, the node help, and the buff, action and rule
    /// editors, each saved into the pool.
    /// </summary>
    [Collection("Start")]
    public class EditorsTests
    {
        readonly StartScene s;
        /// <summary>
        /// Found once; the scene controller is active, so no inactive search is needed.
        /// </summary>
        readonly MainSceneCtrl scene = Object.FindObjectOfType<MainSceneCtrl>();
        readonly EditorPanel panel;
        readonly CardEditorPanel cardPanel;
        readonly EffectEditorCtrl effectEditor;
        readonly GraphEditorPanelCtrl graphEditor;
        readonly ActionNodeGraphCtrl graph;

        public EditorsTests(StartScene scene)
        {
            s = scene;
            s.begin();
            // Looked up only after begin so the editors can be reached from the menu's scene
            // controller; all are cached for the whole test.
            panel = StartScene.get<EditorPanel>(this.scene.editor, "_ui");
            cardPanel = StartScene.get<CardEditorPanel>(this.scene.cardEditor, "_ui");
            effectEditor = StartScene.get<EffectEditorCtrl>(this.scene.cardEditor, "_effectEditorCtrl");
            graphEditor = StartScene.get<GraphEditorPanelCtrl>(this.scene.cardEditor, "_graphEditor");
            // The node graph belongs to the effect editor, not to the card editor directly.
            graph = StartScene.get<ActionNodeGraphCtrl>(effectEditor, "_actionNodeGraphCtrl");
        }

        [Fact]
        public void CardMadeSavedAndReopenedShowsAllOfIt()
        {
            newPool();
            newCard();
            // its name, cost, attack and life typed on the card face
            StartScene.click(cardPanel, "_editNameButton");
            StartScene.type(StartScene.get<LocalizedInputField>(cardPanel, "_nameInputField").inputField, "Lantern Youkai");
            // Each stat builds its own member names, e.g. "Cost" gives "_editCostButton" and
            // "_costInputField".
            foreach (var (stat, value) in new[] { ("Cost", "3"), ("Attack", "2"), ("Life", "4") })
            {
                StartScene.click(cardPanel, "_edit" + stat + "Button");
                StartScene.type(cardPanel, "_" + stat.ToLower() + "InputField", value);
            }
            // an image and a sound picked in the file dialog
            var picture = Path.Combine(s.dir, "lantern.png");
            // A 64 by 64 image is written so the face's texture width can be checked later as 64.
            File.WriteAllBytes(picture, new Texture2D(64, 64).EncodeToPNG());
            // The answer is queued before the click so the file dialog returns this path.
            SFB.StandaloneFileBrowser.queueAnswer(picture);
            StartScene.click(cardPanel, "_editImageButton");
            // Waits until the image button is active again.
            StartScene.waitUntil(() => StartScene.get<Button>(cardPanel, "_editImageButton").gameObject.activeSelf);
            var sound = Path.Combine(s.dir, "lantern.wav");
            // 8000 samples at 8000 Hz make one second of sound; each value i % 100 * 300 runs 0 to
            // 29700 and stays within a short.
            File.WriteAllBytes(sound, wav(Enumerable.Range(0, 8000).Select(i => (short)(i % 100 * 300)).ToArray()));
            SFB.StandaloneFileBrowser.queueAnswer(sound);
            var sounds = StartScene.get<ElementList>(cardPanel, "_sounds");
            Image wave() => StartScene.get<Image>(sounds.getElement<LabeledSoundItem>(0).soundItem, "_image");
            StartScene.click(sounds.getElement<LabeledSoundItem>(0).soundItem, "_button");
            // The sound item's waveform sprite appears once the file is loaded.
            StartScene.waitUntil(() => wave().sprite != null);
            var face = cardPanel.card.servantCardFace;
            (string, string, string, string, int) shown() => (face.nameText.text, face.costPropNumber.text.text, face.attackPropNumber.text.text, face.lifePropNumber.text.text, face.image.sprite.texture.width);
            Assert.Equal(("Lantern Youkai", "3", "2", "4", 64), shown());

            // an effect: a node from the node list connected after its entry
            var effect = addEffect();
            // A new effect's graph holds only its entry node.
            var entry = effect.graph.nodes.Single();
            var node = addNode("使玩家获胜");
            // Connects the entry's action output to the new node's enter input.
            connect(entry.getOutputPort<ControlOutput>("action"), node.getInputPort<ControlInput>("enter"));

            // the card saved, its editor closed, the pool saved
            StartScene.click(cardPanel, "_saveButton");
            StartScene.click(cardPanel, "_closeButton");
            // Closing returns to the pool page, and the card editor must be inactive before the
            // pool is saved.
            StartScene.waitUntil(() => poolPage() && !scene.cardEditor.isActiveAndEnabled);
            savePool();

            // reopened from the pool's card list: all of it shown
            EditorCardListItem[] listed = null;
            // The reopened pool lists exactly one card, the one just made.
            StartScene.waitUntil(() => (listed = StartScene.get<CardPoolViewPanelCtrl>(scene.editor, "_cardPoolViewPanelCtrl").GetComponentsInChildren<EditorCardListItem>()).Length == 1);
            StartScene.click(listed[0], "_button");
            // The card editor is ready only when its blocker is gone.
            StartScene.waitUntil(() => cardPanel.isActiveAndEnabled && !scene.waitingBlocker.isActiveAndEnabled);
            Assert.Equal(("Lantern Youkai", "3", "2", "4", 64), shown());
            Assert.NotNull(wave().sprite);
            entry = effectEditor.getCurrentEffect().graph.nodes.OfType<ActiveEntryNode>().Single();
            // The entry's action output leads to a node of the same action as the one added.
            Assert.Equal(node.defineRef, ((ActionNode)entry.getOutputPort<ControlOutput>("action").getConnectedInputPort().node).defineRef);
            // Two node items: the entry and the added node.
            Assert.Equal(2, StartScene.get<List<ActionNodeItem>>(graph, "_actionNodeItemList").Count);

            // closed: back on the pool's page
            StartScene.click(cardPanel, "_closeButton");
            StartScene.waitUntil(() => poolPage());
            leave();
        }

        [Fact]
        public void GraphConnectionUndoneAndRedoneAndNodeCopiedAndPastedFromTheToolbar()
        {
            newPool();
            newCard();
            var effect = addEffect().graph;
            var node = addNode("使玩家获胜");
            var action = effect.nodes.First().getOutputPort<ControlOutput>("action");
            var enter = node.getInputPort<ControlInput>("enter");
            connect(action, enter);
            // Undo removes the connection only; the node stays in the graph.
            StartScene.click(graphEditor, "_undoButton");
            Assert.False(effect.isConnected(action, enter));
            Assert.Contains(node, effect.nodes);
            StartScene.click(graphEditor, "_redoButton");
            Assert.True(effect.isConnected(action, enter));
            // After redoing the only undone step there is nothing left to redo.
            Assert.False(StartScene.get<Button>(graphEditor, "_redoButton").interactable);

            // the node selected by a click on it, copied and pasted: another node of its action
            var pointer = new PointerEventData(EventSystem.current);
            ((IPointerDownHandler)item(node)).OnPointerDown(pointer);
            ((IPointerUpHandler)item(node)).OnPointerUp(pointer);
            // Copy takes the node selected by the pointer events above.
            StartScene.click(graphEditor, "_copyButton");
            StartScene.click(graphEditor, "_pasteButton");
            // Three nodes: the entry, the original and the pasted copy.
            StartScene.waitUntil(() => effect.nodes.Count() == 3);
            // The pasted node is last and has the copied node's action.
            Assert.Equal(node.defineRef, ((ActionNode)effect.nodes.Last()).defineRef);
            Assert.Equal(3, StartScene.get<List<ActionNodeItem>>(graph, "_actionNodeItemList").Count);
            closeCard();
            leave();
        }

        [Fact]
        public void ConnectionBetweenUnlikePortTypesRefusedWithItsTip()
        {
            newPool();
            newCard();
            var effect = addEffect().graph;
            var turns = addNode("获取当前回合数");
            var win = addNode("使玩家获胜");
            // The other node's only value input does not take this output's type.
            connect(turns.getOutputPort<ValueOutput>("return"), win.inputPorts.OfType<ValueInput>().Single());
            // No connection is added to the graph.
            Assert.Empty(effect.connections);
            var tip = StartScene.get<HintMessage>(graphEditor, "_hintMessageText");
            Assert.True(tip.isActiveAndEnabled);
            // The hint shows the localized type-mismatch message.
            Assert.Equal(s.main.lang._("相互连接的输入输出类型必须可以相互转化"), StartScene.get<Text>(tip, "_text").text);
            closeCard();
            leave();
        }

        [Fact]
        public void NodeHelpButtonShowsItsDocumentation()
        {
            newPool();
            newCard();
            addEffect();
            var node = addNode("使玩家获胜");
            StartScene.click(item(node), "_helpBtn");
            var document = StartScene.get<Game.NodeDocument>(StartScene.get<ActionNodeGraphPanel>(graph, "_ui"), "_nodeDocument");
            Assert.True(document.isActiveAndEnabled);
            var html = StartScene.get<BelvoTro.HTMLRenderer>(document, "_contentRenderer").Html;
            // The documentation starts with a heading of the node's localized name.
            Assert.StartsWith($"<h2>{s.main.lang._("使玩家获胜")}</h2>", html);
            // The parameter name is localized with a context through _p.
            Assert.Contains(s.main.lang._p("节点参数名称", "玩家"), html);
            closeCard();
            leave();
        }

        [Fact]
        public void BuffOfACardsPropertyRenamedAndSavedIntoThePool()
        {
            newPool();
            newCard();
            // a custom property holding a buff, made in its dialog on the card's property page
            StartScene.click(cardPanel, "_propertyPageButton");
            StartScene.click(cardPanel, "_addCustomPropertyButton");
            var dialog = StartScene.get<CreatePropertyItemDialog>(cardPanel, "_createCustomPropDialog");
            StartScene.type(dialog, "_nameInputField", "ward");
            // The dropdown index is the position of the buff reference type in the custom property
            // types.
            StartScene.get<Dropdown>(dialog, "_typeDropdown").value = Array.IndexOf(Game.EditorManager.getCustomPropTypes(), ActionNodeValueType.buffReference);
            StartScene.click(dialog, "_confirmButton");
            var field = cardPanel.getCustomPropertyItemField("ward");
            // its edit button opens the buff editor
            StartScene.click(field.valueInputField, "_buffItemEditButton");
            var buffPanel = StartScene.get<BuffEditorPanel>(scene.buffEditor, "_ui");
            // The buff editor replaces the card editor while open.
            StartScene.waitUntil(() => buffPanel.isActiveAndEnabled && !cardPanel.isActiveAndEnabled);
            StartScene.type(StartScene.get<LocalizedInputField>(buffPanel, "_nameInputField").inputField, "Warding Charm");
            StartScene.click(buffPanel, "_saveButton");
            StartScene.click(buffPanel, "_closeButton");
            StartScene.waitUntil(() => cardPanel.isActiveAndEnabled && !scene.waitingBlocker.isActiveAndEnabled);
            // The card is saved only after returning, so the property keeps the buff made in the
            // buff editor.
            StartScene.click(cardPanel, "_saveButton");
            closeCard();
            savePool();
            var pool = saved();
            var buff = pool.buffDefineList.Single();
            // The card's property holds a reference to the pool's single buff.
            Assert.Equal(buff.getDefineRef(), pool.cardDefineList.Single().getProp<DefineReference>("ward"));
            // The buff's name is read through the pool's local reference and the buff id.
            Assert.Equal("Warding Charm", s.main.card.getBuffName(s.main.card.getLocalCardPoolReference(s.main.editor.currentCardPoolId), buff.id));
            leave();
        }

        [Fact]
        public void ActionCreatedInTheGraphEditorOpenedAndSavedIntoThePool()
        {
            newPool();
            newCard();
            var dialog = createAction("Double Strike");
            var actionPanel = StartScene.get<ActionEditorPanel>(scene.actionEditor, "_ui");
            // Confirming closes the dialog and opens the action editor for the new action.
            StartScene.waitUntil(() => actionPanel.isActiveAndEnabled && !dialog.isActiveAndEnabled);
            Assert.Equal("Double Strike", StartScene.get<Text>(actionPanel, "_nameText").text);
            StartScene.type(actionPanel, "_categoryInputField", "Combat");
            StartScene.click(actionPanel, "_saveButton");
            StartScene.click(actionPanel, "_closeButton");
            StartScene.waitUntil(() => cardPanel.isActiveAndEnabled && !scene.waitingBlocker.isActiveAndEnabled);
            closeCard();
            savePool();
            var action = saved().actionDefineList.Single();
            // The pool file keeps both the action's name and its category.
            Assert.Equal(("Double Strike", "Combat"), (action.editorName, action.category));
            leave();
        }

        [Fact]
        public void ActionWithAnEmptyNameRefused()
        {
            newPool();
            newCard();
            var dialog = createAction("");
            // The dialog stays open with an error tip when the name is empty.
            Assert.True(dialog.isActiveAndEnabled);
            Assert.Equal(s.main.lang._(GraphEditorPanelCtrl.EDITOR_ERROR_ACTION_DEFINE_NAME_EMPTY), StartScene.get<Text>(dialog, "_errorTipText").text);
            // The refused action is not added to the pool.
            Assert.Empty(s.main.card.getLocalCardPool(s.main.editor.currentCardPoolId).actionDefineList);
            closeCard();
            leave();
        }

        [Fact]
        public void RuleAddedFromThePoolPageRenamedAndSavedIntoThePool()
        {
            newPool();
            // a game-end rule from the pool page's rule menu
            var menu = StartScene.get<BJSYGameCore.UI.DropdownMenu>(panel, "_addRuleLogicDropdown");
            StartScene.click(menu);
            // The second entry of the rule menu, which the final check expects to be a game-end
            // rule.
            StartScene.click(StartScene.get<GameObject>(menu, "_list").GetComponentsInChildren<Button>()[1]);
            var rulePanel = StartScene.get<RuleEditorPanel>(scene.ruleEditor, "_ui");
            // The rule editor opens only after the blocker is gone.
            StartScene.waitUntil(() => rulePanel.isActiveAndEnabled && !scene.waitingBlocker.isActiveAndEnabled);
            StartScene.type(rulePanel, "_nameInputField", "First to Ten");
            StartScene.click(rulePanel, "_saveButton");
            StartScene.click(rulePanel, "_closeButton");
            StartScene.waitUntil(() => poolPage());
            var rules = StartScene.get<ElementList>(panel, "_ruleLogicElementList");
            // The new rule is the first element of the pool page's rule list.
            Assert.Equal("First to Ten", StartScene.get<Text>(rules.getElement<EffectListItem>(0), "_nameText").text);
            savePool();
            var rule = saved().ruleLogicList.Single();
            // The saved rule keeps its name and its end-game logic type.
            Assert.Equal(("First to Ten", TouhouHeartstone.GameRuleLogicType.EndGameCondition), (rule.name, ((TouhouHeartstone.GeneratedRuleGameLogic)rule).logicType));
            leave();
        }

        /// <summary>
        /// The menu's Editor button, a new pool: its page shown.
        /// </summary>
        void newPool()
        {
            StartScene.click(s.ui.MainMenu, "_editorButton");
            StartScene.waitUntil(() => panel.isActiveAndEnabled);
            StartScene.nextSecond();
            StartScene.click(panel, "_addCardPoolButton");
            StartScene.waitUntil(() => poolPage());
        }

        /// <summary>
        /// The pool page counts as shown only when its panel is in the hierarchy and no waiting
        /// blocker is up.
        /// </summary>
        bool poolPage() => StartScene.get<GameObject>(panel, "_cardPoolEditPanel").activeInHierarchy && !scene.waitingBlocker.isActiveAndEnabled;

        /// <summary>
        /// The pool page's New Card button: the card editor shown.
        /// </summary>
        void newCard()
        {
            StartScene.click(panel, "_newCardButton");
            // Card editor ready: shown and no longer blocked.
            StartScene.waitUntil(() => cardPanel.isActiveAndEnabled && !scene.waitingBlocker.isActiveAndEnabled);
        }

        /// <summary>
        /// An active effect added from the card's effect list menu: its graph shown.
        /// </summary>
        GeneratedEffect addEffect()
        {
            var menu = StartScene.get<BJSYGameCore.UI.DropdownMenu>(StartScene.get<EffectList>(cardPanel, "_effectList"), "_addEffectMenu");
            StartScene.click(menu);
            var items = StartScene.get<GameObject>(menu, "_list").GetComponentsInChildren<Button>();
            // The menu's entries match the card manager's effect names, in order.
            Assert.Equal(s.main.card.getEffectNames(), items.Select(b => b.GetComponentInChildren<Text>().text));
            // The first entry adds the effect this helper returns.
            StartScene.click(items[0]);
            // Waits until the editor has an effect selected.
            StartScene.waitUntil(() => effectEditor.getCurrentEffect() != null);
            return effectEditor.getCurrentEffect();
        }

        /// <summary>
        /// A node added from the node list by a double click on its item.
        /// </summary>
        ActionNode addNode(string name)
        {
            var nodes = effectEditor.getCurrentEffect().graph.nodes;
            int count = nodes.Count();
            // Single throws if no node item or more than one carries the name.
            var item = StartScene.get<List<RectTransform>>(StartScene.get<NodesPanel>(graphEditor, "_nodesPanel"), "_nodes")
                .Select(r => r.GetComponent<NodesPanelItem>()).Single(i => StartScene.get<Text>(i, "_name").text == name);
            // Two clicks on the same button make the double click that adds a node.
            StartScene.click(item, "_doubleClickButton");
            StartScene.click(item, "_doubleClickButton");
            // The count taken before the clicks tells when the new node is in.
            StartScene.waitUntil(() => nodes.Count() == count + 1);
            // A new node is appended, so it is last.
            return (ActionNode)nodes.Last();
        }

        /// <summary>
        /// The node list and item list run in parallel: a node's index in one picks its item in the
        /// other.
        /// </summary>
        ActionNodeItem item(Node node) => StartScene.get<List<ActionNodeItem>>(graph, "_actionNodeItemList")[StartScene.get<List<Node>>(graph, "_actionNodeList").IndexOf(node)];

        /// <summary>
        /// What the graph view raises at the end of a line dragged from the output to the input (the
        /// stand-in lays no ports apart for the drop's raycast to tell them).
        /// </summary>
        void connect(IPort output, IPort input)
        {
            // Calls the panel's delegate with both items and port indices, as a finished drag
            // would, with no raycast to find the ports.
            StartScene.get<Delegate>(StartScene.get<ActionNodeGraphPanel>(graph, "_ui"), "onConnectNodes")
                .DynamicInvoke(item(output.node), output.GetPortIndex(), item(input.node), input.GetPortIndex());
        }

        /// <summary>
        /// The card editor closed, its changes (if any) not saved: back on the pool's page.
        /// </summary>
        void closeCard()
        {
            StartScene.click(cardPanel, "_closeButton");
            // Either the unsaved-changes prompt appears or the page returns directly.
            StartScene.waitUntil(() => s.dialog.isDisplaying || poolPage());
            if (s.dialog.isDisplaying)
                s.option(1);
            StartScene.waitUntil(() => poolPage());
        }

        /// <summary>
        /// The graph editor's create-action dialog, opened from the node list, confirmed with the name.
        /// </summary>
        CreateActionDefineDialog createAction(string name)
        {
            StartScene.click(StartScene.get<NodesPanel>(graphEditor, "_nodesPanel"), "_createActionButton");
            var dialog = StartScene.get<CreateActionDefineDialog>(graphEditor, "_createActionDefineDialog");
            StartScene.type(dialog, "_nameInputField", name);
            // No wait here: callers check whether the dialog closed or shows an error.
            StartScene.click(dialog, "_confirmButton");
            return dialog;
        }

        /// <summary>
        /// The pool page's Save button: saved to its file.
        /// </summary>
        void savePool()
        {
            StartScene.click(panel, "_saveCardPoolButton");
            // Saved once the editor no longer reports unsaved changes and the page is back.
            StartScene.waitUntil(() => !scene.editor.isCurrentCardPoolUnsaved() && poolPage());
        }

        /// <summary>
        /// The current pool as read back from its file.
        /// </summary>
        Game.CardPool saved() => StartScene.wait(s.main.card.loadCardPool(s.main.card.getCardPoolPath(s.main.card.getLocalCardPoolReference(s.main.editor.currentCardPoolId)))).cardPool;

        /// <summary>
        /// From the pool's page back to the pool list and the menu.
        /// </summary>
        void leave()
        {
            StartScene.click(panel, "_returnToCardPoolViewButton");
            // The pool list must be shown before Return leads to the menu.
            StartScene.waitUntil(() => StartScene.get<GameObject>(panel, "_cardPoolListPanel").activeInHierarchy);
            StartScene.click(panel, "_returnButton");
            StartScene.waitUntil(() => s.ui.MainMenu.isDisplaying);
            // Every test ends here, so each checks for errors after its last step.
            s.noErrors();
        }

        /// <summary>
        /// A mono 16-bit PCM WAV file of the given samples at 8000 Hz.
        /// </summary>
        static byte[] wav(short[] samples)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            // The RIFF size is 36 header bytes plus the data bytes, e.g. 36 + 16000 = 16036 for
            // 8000 samples.
            w.Write(System.Text.Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + samples.Length * 2); w.Write(System.Text.Encoding.ASCII.GetBytes("WAVE"));
            // fmt chunk: 16 bytes, PCM format 1, one channel, 8000 Hz, 16000 bytes per second
            // (8000 × 2), block align 2, 16 bits.
            w.Write(System.Text.Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
            // The data size is two bytes per sample.
            w.Write(System.Text.Encoding.ASCII.GetBytes("data")); w.Write(samples.Length * 2);
            // BinaryWriter writes each sample little-endian, as WAV needs.
            foreach (var v in samples) w.Write(v);
            return stream.ToArray();
        }
    }
}
