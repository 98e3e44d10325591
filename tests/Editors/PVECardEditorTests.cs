using System.IO;
using System.Linq;
using Controllers;
using Game;
using Game.PVE;
using TouhouCardEngine;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Editors
{
    /// <summary>
    /// The PVE card editor: a card of the run's deck opened from the deck list, its gem dragged
    /// out of its slot back to the inventory and into the slot again, the run saved each time.
    /// </summary>
    public class PVECardEditorTests
    {
        readonly ITestOutputHelper _out;
        public PVECardEditorTests(ITestOutputHelper output)
        {
            _out = output;
        }

        static void savePool(EditorScene s, long id)
        {
            var path = Path.Combine(Application.persistentDataPath, s.main.card.cardPoolDirName, $"{id}.{s.main.card.cardPoolFilePostfix}");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            EditorScene.wait(s.main.card.saveCardPoolFileOnly(new Controllers.CardPoolInfo { cardPoolId = id, cardPoolNameKey = "卡池" + id, versionNumber = 5 }, new CardPool(), path));
        }

        [Fact]
        public void GemTakenOutOfItsSlotAndPutBack()
        {
            using var s = new EditorScene(_out);
            var editor = s.add<PVECardEditorCtrl>();
            s.activate();
            // the run's generated pool (made over the standard and the PVE pools) holds a card with
            // one slot, its gem inserted, and the gem's card
            savePool(s, 1);
            savePool(s, 2);
            EditorScene.wait(s.main.card.loadAllCardPoolInfosAsync());
            s.main.pve.createGeneratedCardPool("default", out var info, out var pool);
            var card = new CardDefine(1, "Spell") { cardPoolId = info.cardPoolId };
            card.setProp(PVEManager.CARD_PROP_SLOTS, new[] { "active" });
            var gemCard = new CardDefine(2, "Spell") { cardPoolId = info.cardPoolId };
            gemCard.setProp(PVEManager.CARD_PROP_GEM, "active");
            pool.cardDefineList.Add(card);
            pool.cardDefineList.Add(gemCard);
            var save = new SaveData { plugins = new System.Collections.Generic.List<Game.PVE.CardGem>(), deck = new Deck(gemCard.getDefineRef(), new[] { card.getDefineRef() }) };
            save.init();
            var gem = PVEManager.createGemByCardDefine(save, gemCard);
            save.plugins.Add(gem);
            save.addUsedGem(gem.id);
            PVEManager.setCardDefineInsertedGem(card, 0, gem);
            Assert.True(EditorScene.wait(s.main.pve.saveGeneratedCardPool("default", info, pool)));

            var ui = Views.get<PVECardEditor>(editor, "_ui");
            UnityEngine.UI.Text gemName() => Views.get<UnityEngine.UI.Text>(ui.getSlotGem(0, 0), "_nameText");
            EditorScene.wait(editor.display("default", save));
            Assert.Empty(save.getInventoryGems());
            Views.raise(ui, "onDeckItemClicked", 0, new PointerEventData(EventSystem.current));
            EditorScene.waitUntil(() => Views.get<System.Collections.IList>(ui, "_gemSlotGroupList").Count == 1);

            // dropped where no slot is: out of the slot, into the inventory
            var nowhere = new PointerEventData(EventSystem.current) { position = new Vector2(-10000, -10000) };
            Views.raise(ui, "onSlotGemBeginDrag", 0, 0, nowhere);
            Views.raise(ui, "onSlotGemEndDrag", 0, 0, nowhere);
            EditorScene.waitUntil(() => save.getInventoryGems().Length == 1);
            Assert.Equal(0, card.getProp<int[]>(PVEManager.CARD_PROP_INSERTED_GEMS)[0]);
            // the drop ends when the run is saved and the slot shows no gem
            EditorScene.waitUntil(() => !gemName().gameObject.activeSelf);
            Assert.Empty(EditorScene.wait(s.main.pve.loadData("default")).usedGems);

            // dropped on the slot: back in it
            var slot = ui.getSlot(0, 0);
            var rect = (RectTransform)Views.get<UnityEngine.UI.Image>(slot, "_frameImage").transform;
            rect.sizeDelta = new Vector2(50, 50);
            var onSlot = new PointerEventData(EventSystem.current) { position = rect.position };
            Views.raise(ui, "onInventoryGemBeginDrag", 0, onSlot);
            Views.raise(ui, "onInventoryGemEndDrag", 0, onSlot);
            EditorScene.waitUntil(() => save.getInventoryGems().Length == 0);
            Assert.Equal(gem.id, card.getProp<int[]>(PVEManager.CARD_PROP_INSERTED_GEMS)[0]);
            // the drop ends when the run is saved and the slot shows its gem again
            EditorScene.waitUntil(() => gemName().gameObject.activeSelf);
        }
    }
}
