using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Controllers;
using TouhouCardEngine;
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

        [Fact]
        public void CardWithEffectGraphSavedAndReadBack()
        {
            using var s = new EditorScene(_out);
            // a new card in a new pool, with an active effect: its graph holds the entry node
            var c = new CardEditing(s);
            // a node added from the node list, and connected after the entry
            var node = c.addNode("使玩家获胜");
            var action = c.entry.getOutputPort<ControlOutput>("action");
            var enter = node.getInputPort<ControlInput>("enter");
            c.connect(action, enter);
            Assert.True(c.effect.graph.isConnected(action, enter));

            // the card saved into the pool, the pool saved to its file
            Views.raise(c.cardPanel, "onClickSaveButton");
            Views.raise(c.panel, "onClickSaveCardPoolButton");
            EditorScene.waitUntil(() => !c.editor.isCardPoolUnsaved(c.poolId));
            var path = s.main.card.getCardPoolPath(s.main.card.getLocalCardPoolReference(c.poolId));
            var (_, pool) = EditorScene.wait(s.main.card.loadCardPool(path));
            var savedEffect = pool.cardDefineList.Single().getEffects().OfType<GeneratedEffect>().Single();
            var savedEntry = savedEffect.graph.nodes.OfType<ActiveEntryNode>().Single();
            var savedNode = (ActionNode)savedEntry.getOutputPort<ControlOutput>("action").getConnectedInputPort().node;
            Assert.Equal(node.defineRef, savedNode.defineRef);
        }

        [Fact]
        public void BuffRenamedGivenAModifierALimitAndAPropertySavedAndReadBack()
        {
            using var s = new EditorScene(_out);
            var editor = s.add<EditorCtrl>("_editor");
            var panel = Views.build<EditorPanel>(editor.transform);
            var buffEditor = s.add<BuffEditorCtrl>("_buffEditor");
            var buffPanel = Views.get<BuffEditorPanel>(buffEditor, "_ui");
            s.activate();
            editor.display();
            EditorScene.waitUntil(() => editor.gameObject.activeSelf);
            HostLoop.runFrames(10);
            Views.raise(panel, "onClickAddCardPoolButton");
            EditorScene.waitUntil(() => editor.isCurrentCardPoolUnsaved());
            long poolId = s.main.editor.currentCardPoolId;
            // a buff of the pool opened in the buff editor, as a card's buff property opens it
            var buff = s.main.card.createBuffDefine(poolId);
            s.main.card.addBuffDefine(poolId, buff);
            EditorScene.wait(editor.openBuffEditor(buff));
            Assert.True(buffEditor.gameObject.activeSelf);

            Views.raise(buffPanel, "onChangeName", "护盾");
            Views.raise(buffPanel, "onAddModifier");
            Views.raise(buffPanel, "OnChangeModifierOperator", 0, 1);
            Views.raise(buffPanel, "OnChangeModifierValue", 0, 3);
            // removed after the second time of the second trigger time
            Views.raise(buffPanel, "onAddExistLimit");
            Views.raise(buffPanel, "onChangeExistLimitEvent", 0, 1);
            Views.raise(buffPanel, "onChangeExistLimitCount", 0, 2);
            // a custom property created in its dialog, then changed in its field
            Views.raise(buffPanel, "onAddCustomProperty");
            Views.raise(buffPanel, "onConfirmCreateCustomProperty", new PropertyItemInfo("层数", new NodeValueType(ActionNodeValueType.integer)));
            Views.raise(buffPanel, "onCustomPropertyChanged", "层数", 5);
            Views.raise(buffPanel, "onAddAnimationRefButtonClicked");
            Assert.True(buffEditor.hasUnsavedChanges);
            Views.raise(buffPanel, "onClickSaveButton");
            Assert.False(buffEditor.hasUnsavedChanges);
            Views.raise(panel, "onClickSaveCardPoolButton");
            EditorScene.waitUntil(() => !editor.isCardPoolUnsaved(poolId));

            var path = s.main.card.getCardPoolPath(s.main.card.getLocalCardPoolReference(poolId));
            var (_, pool) = EditorScene.wait(s.main.card.loadCardPool(path));
            var savedBuff = pool.buffDefineList.Single();
            var attack = Assert.IsType<AttackModifier>(savedBuff.propModifierList.Single());
            Assert.Equal(3, attack.defaultValue);
            Assert.True(attack.isSet);
            var limit = savedBuff.existLimitList.Single();
            Assert.Equal((editor.eventTriggerTimes[1], 2), (limit.triggerTime, limit.count));
            Assert.Equal(5, savedBuff.propDict["层数"]);
            Assert.Single(pool.buffSkinList.Single().getAllAnimRefs());
            Assert.Equal("护盾", s.main.card.getLocalizedBuffName(s.main.card.getLocalCardPoolReference(poolId), pool.buffSkinList.Single(), "SOURCE"));
        }

        [Fact]
        public void RuleAddedRenamedAndSaved()
        {
            using var s = new EditorScene(_out);
            var ruleEditor = s.add<RuleEditorCtrl>("_ruleEditor");
            var rulePanel = Views.build<RuleEditorPanel>(ruleEditor.transform);
            var c = new CardEditing(s);
            // the pool's page: a game-end rule added from the rule list
            Views.raise(c.panel, "onClickAddRuleItem", 1);
            EditorScene.waitUntil(() => ruleEditor.gameObject.activeSelf);
            Views.raise(rulePanel, "onNameChanged", "先到十分者胜");
            Views.raise(rulePanel, "onClickSaveButton");
            Assert.Equal("先到十分者胜", s.main.card.getLocalCardPool(c.poolId).ruleLogicList.Single().name);
        }

        [Fact]
        public void CardImageChosenAndCardFaceSavedAsPng()
        {
            using var s = new EditorScene(_out);
            // the card-shot rig the UI manager renders a card face with
            Views.fill(s.root.GetComponent<Game.UIManager>(), "_cardshotRoot", "_shotcard", "_cardshotCamera");
            var c = new CardEditing(s);
            var picture = Path.Combine(s.dir, "reimu.png");
            File.WriteAllBytes(picture, new Texture2D(64, 64).EncodeToPNG());
            SFB.StandaloneFileBrowser.queueAnswer(picture);
            try
            {
                var sprite = EditorScene.wait((Task<Sprite>)Views.raise(c.cardPanel, "onNeedSelectImage"));
                Assert.Equal(64, sprite.texture.width);
                var skin = Views.get<UI.CardSkinData>(c.cardEditor, "_curCardSkin");
                Assert.False(string.IsNullOrEmpty(s.main.card.getCardImagePath(s.main.card.getLocalCardPoolReference(c.poolId), skin)));

                var face = Path.Combine(s.dir, "face.png");
                SFB.StandaloneFileBrowser.queueAnswer(face);
                Views.raise(c.cardPanel, "onSaveCardFaceToImage");
                // the editor tells the face was exported once the file is written
                EditorScene.waitUntil(() => Views.get<UnityEngine.UI.Text>(s.dialog, "_contentText").text == s.main.lang._(CardEditorCtrl.CARD_PICTURE_EXPORTED));
                var saved = new Texture2D(2, 2);
                Assert.True(saved.LoadImage(File.ReadAllBytes(face)));
                Assert.Equal((800, 1024), (saved.width, saved.height));
            }
            finally
            {
                SFB.StandaloneFileBrowser.clearAnswers();
            }
        }
    }
}
