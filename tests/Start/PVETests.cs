using System;
using System.Linq;
using Game.BattleTable;
using TouhouCardEngine;
using TouhouHeartstone;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// A PVE run from the menu's PVE button: a character chosen, the stage 1 boss beaten on the
    /// table, the reward gem put in the slot of the run's slotted card in the PVE card editor,
    /// taken out and put back.
    /// </summary>
    [Collection("Start")]
    public class PVETests
    {
        readonly StartScene s;

        public PVETests(StartScene scene)
        {
            s = scene;
            s.begin();
        }

        static PointerEventData at(Vector2 position, GameObject over = null) => new PointerEventData(EventSystem.current) { position = position, pointerCurrentRaycast = new RaycastResult { gameObject = over } };

        static void drag(Component view, Vector2 to, GameObject over = null)
        {
            ((IBeginDragHandler)view).OnBeginDrag(at(to, over));
            ((IDragHandler)view).OnDrag(at(to, over));
            ((IEndDragHandler)view).OnEndDrag(at(to, over));
        }

        /// <summary>
        /// A run started from the menu and its stage 1 battle played on the table to its end:
        /// the local seat keeps its hand; plays its servants, the dearest first, then its spells,
        /// at the enemy master when they need a target; sends every servant that can attack at the
        /// enemy master; then ends its turn; each move once the last is done. True when it won.
        /// </summary>
        bool runToTheEndOfStage1(PVERoomPanel room)
        {
            StartScene.click(s.ui.MainMenu.pveButton.button);
            StartScene.waitUntil(() => room.gameObject.activeSelf);
            // the PVE tutorial is offered on the first visit
            if (s.dialog.isDisplaying)
                s.answer("_noButton");
            StartScene.click(room.playerSelectPanel.getCharacterItem(0), "_button");
            StartScene.waitUntil(() => room.playerInfoPanel.isActiveAndEnabled);
            // the run's card pool is made with it
            StartScene.nextSecond();
            StartScene.click(room.playerInfoPanel.confirmButton);
            StartScene.waitUntil(() => room.enemyInfoPanel.isActiveAndEnabled);
            Assert.Equal("Great Fairy", StartScene.get<TMPro.TextMeshProUGUI>(room.enemyInfoPanel, "_masterName").text);
            StartScene.click(room.enemyInfoPanel.confirmButton);

            Player[] winners = null;
            s.main.game.onGameFinished += w => winners = w;
            StartScene.waitUntil(() => s.main.game.game != null);
            var table = UnityEngine.Object.FindObjectOfType<BattleTableManager>();
            var game = s.main.game.game;
            var me = s.main.game.localPlayer;
            var keep = StartScene.get<Button>(table.ui.StartDialog, "_acceptButton");
            var animations = StartScene.get<System.Collections.IList>(table, "_animationQueue");
            var center = new Vector2(Screen.width / 2, Screen.height / 2);
            var master = table.table.EnemyMaster.gameObject;
            Func<bool> done = () => true;
            StartScene.waitUntil(() =>
            {
                if (keep.isActiveAndEnabled)
                    keep.OnPointerClick(at(center));
                else if (done() && table.isLocalTurn && animations.Count == 0)
                {
                    var hand = me.getHand().Where(c => c.isUsable(game, me, out _) && table.tryGetHand(c, out _)).OrderBy(c => c.isServant() ? -c.getCost(game) : 1).FirstOrDefault();
                    var attacker = me.getField().FirstOrDefault(c => c.canAttack(game) && table.tryGetServant(c, out _));
                    bool ended = false;
                    if (hand != null)
                    {
                        drag(table.getHand(hand).card, center, master);
                        done = () => hand.pile != me.getHand();
                    }
                    else if (attacker != null)
                    {
                        var servant = table.getServant(attacker);
                        ((IDragHandler)servant).OnDrag(at(center));
                        ((IEndDragHandler)servant).OnEndDrag(at(center, master));
                        done = () => !attacker.canAttack(game);
                    }
                    else
                    {
                        ((IPointerClickHandler)table.table.TurnEndButton).OnPointerClick(at(center));
                        done = () => ended |= !table.isLocalTurn;
                    }
                }
                return winners != null;
            }, 180);
            bool won = winners.Contains(me);
            StartScene.waitUntil(() => table.ui.GameResultDialog.isActiveAndEnabled, 30);
            StartScene.click(table.ui.GameResultDialog, "_quitButton");
            // the next game on the table starts with no local turn of its own
            Assert.False(table.isLocalTurn);
            return won;
        }

        [Fact]
        public void PVERunWonOnTheTableAndItsRewardGemSetInTheCardEditor()
        {
            var room = StartScene.get<PVERoomPanel>(UnityEngine.Object.FindObjectOfType<Controllers.MainSceneCtrl>().pveRoom, "_ui");
            // A lost run ends (back at the menu) and a new one is started; the local seat wins
            // about 19 of 20.
            for (int runs = 1; !runToTheEndOfStage1(room); runs++)
            {
                Assert.True(runs < 3, "the stage 1 boss won three runs");
                Assert.True(s.ui.MainMenu.isDisplaying);
            }

            // back in the run, its card rewards offered, skipped
            var choice = StartScene.get<PVESelectCardPanel>(room, "_cardSelectPanel");
            StartScene.waitUntil(() => choice.isActiveAndEnabled);
            StartScene.click(choice, "_skipButton");
            StartScene.waitUntil(() => room.enemyInfoPanel.isActiveAndEnabled);

            // the card editor: the slotted card opened from the deck list, the reward gem dragged
            // into its slot, out to the inventory and back, the run saved each time
            StartScene.click(room.enemyInfoPanel, "_inventoryButton");
            var editor = StartScene.get<PVECardEditor>(UnityEngine.Object.FindObjectOfType<Controllers.MainSceneCtrl>(true).GetComponentInChildren<Controllers.PVECardEditorCtrl>(true), "_ui");
            StartScene.waitUntil(() => editor.isActiveAndEnabled && StartScene.get<GameObject>(editor, "_deckPage").activeSelf);
            var deck = StartScene.get<System.Collections.Generic.List<RectTransform>>(editor.deckCardList, "_itemList");
            StartScene.click(deck.Single(i => i.GetComponent<DeckCardListItem>().GetComponentsInChildren<Text>().Any(t => t.text == "Magic Bullet")).GetComponent<DeckCardListItem>());
            StartScene.waitUntil(() => StartScene.get<GameObject>(editor, "_cardPage").activeSelf);
            var slot = editor.getSlot(0, 0);
            var slotName = StartScene.get<Text>(editor.getSlotGem(0, 0), "_nameText");
            var onSlot = (Vector2)StartScene.get<Image>(slot, "_frameImage").transform.position;
            var inventory = StartScene.get<ElementList>(editor, "_gemInventoryElementList");
            Assert.Equal("Power Gem", StartScene.get<Text>(editor.getInventoryGem(0), "_nameText").text);
            Assert.False(slotName.gameObject.activeSelf);
            foreach (var into in new[] { true, false, true })
            {
                drag(into ? editor.getInventoryGem(0) : editor.getSlotGem(0, 0), into ? onSlot : new Vector2(-10000, -10000));
                StartScene.waitUntil(() => slotName.gameObject.activeSelf == into && inventory.count == (into ? 0 : 1));
                Assert.Equal(into ? 1 : 0, StartScene.wait(s.main.pve.loadData("default")).usedGems.Count);
            }
            Assert.Equal("Power Gem", slotName.text);

            // closed, back to the run; the run left to the menu
            StartScene.click(editor, "_closeButton");
            Assert.True(room.enemyInfoPanel.isActiveAndEnabled);
            StartScene.click(room.enemyInfoPanel, "_quitButton");
            Assert.True(s.ui.MainMenu.isDisplaying);
            s.noErrors();
        }
    }
}
