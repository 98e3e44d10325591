/*
 * Checks single game rules on small hand-built decks: cost and target checks on use, taunt,
 * fatigue from an empty deck, the turn's event list, deathrattles, burning when the hand is full,
 * traps, surrender, and the master attacking with an item. Each test builds card defines with the
 * TestPool helpers. Some tests attach generated effects through the EngineTestGraphs helpers. Each
 * then creates and starts the game, issues player commands and calls check on the run task before
 * its final asserts.
 */
using System.Linq;
using TouhouCardEngine;
using TouhouHeartstone;
using Xunit;
using static Tests.Engine.EngineTestGraphs;
using static Tests.Rules.TestPool;

namespace Tests.Rules
{
    public class RuleTests
    {
        [Fact]
        public void cardNotUsableWithoutGemsOrValidTarget()
        {
            var expensive = servant(60, 5, 1, 1);
            var spell = TestPool.spell(61, 0);
            // The spell's active effect only accepts a servant as target, and at this point no
            // servant is on either field.
            spell.setEffects(new[] { effect<GeneratedActiveEffect>(spell, e => e.entryNode.AddTargetChecker(new TargetChecker("Servant", "no servant"))) });
            // No shuffle, so player 1's hand holds the cards in this order: expensive, spell,
            // expensive, expensive.
            var game = createGame(new[] { expensive, spell, expensive, expensive }, new[] { servant(62, 1, 1, 1) });
            var run = start(game);
            var p1 = game.player(1);
            var card = p1.getHand().First(c => c.define == expensive);
            Assert.False(card.isUsable(game, p1, out var info));
            Assert.NotNull(info);
            // A refused use does not throw; the card stays in the hand, as the next assert checks.
            p1.cmdUse(game, card, 0);
            Assert.Same(p1.getHand(), card.pile);

            var targeted = p1.getHand().First(c => c.define == spell);
            Assert.True(targeted.isNeedTarget(game));
            Assert.False(targeted.isUsable(game, p1, out _));   // no servant on any field
            // Naming the master as target is still refused, since the target checker accepts only
            // servants.
            p1.cmdUse(game, targeted, 0, p1.getMaster());
            check(run);
            Assert.Same(p1.getHand(), targeted.pile);
            // One gem left shows that neither refused use took any cost.
            Assert.Equal(1, p1.getGem());
        }

        [Fact]
        public void tauntForcesTheAttackTarget()
        {
            var charger = servant(63, 1, 2, 5, "charge");
            var taunt = servant(64, 1, 1, 5, "taunt");
            var game = createGame(Enumerable.Repeat(charger, 5).ToArray(), Enumerable.Repeat(taunt, 5).ToArray());
            var run = start(game);
            var p1 = game.player(1);
            var p2 = game.player(2);
            // Player 1 passes its first turn so that player 2 can put the taunt servant down
            // before player 1's charger arrives.
            p1.cmdTurnEnd(game);
            p2.cmdUse(game, p2.getHand().First(), 0);
            p2.cmdTurnEnd(game);
            p1.cmdUse(game, p1.getHand().First(), 0);
            var attacker = p1.getField().Single();
            var guard = p2.getField().Single();
            Assert.True(attacker.canAttack(game));
            Assert.False(attacker.isAttackable(game, p2.getMaster(), out var error));
            Assert.NotNull(error);

            // The refused attack does nothing: the master stays at 30.
            p1.cmdAttack(game, attacker, p2.getMaster());
            Assert.Equal(30, p2.getMaster().getCurrentLife(game));
            p1.cmdAttack(game, attacker, guard);
            check(run);
            // Each side takes the other's attack: the guard 5 - 2 = 3, the charger 5 - 1 = 4.
            Assert.Equal(3, guard.getCurrentLife(game));
            Assert.Equal(4, attacker.getCurrentLife(game));
            // One attack per turn: after attacking, the charger cannot attack again.
            Assert.False(attacker.canAttack(game));
        }

        [Fact]
        public void emptyDeckDealsGrowingFatigue()
        {
            var game = createGame(new[] { servant(65, 1, 1, 1) }, new[] { servant(65, 1, 1, 1) });
            var run = start(game);
            var p1 = game.player(1);
            var p2 = game.player(2);
            Assert.Equal(29, p1.getMaster().getCurrentLife(game));   // 1 card in the starting hand, then fatigue 1
            p1.cmdTurnEnd(game);
            p2.cmdTurnEnd(game);
            check(run);
            // Player 1's next turn draws from the empty deck again and takes 2 more fatigue: 29 -
            // 2 = 27.
            Assert.Equal(27, p1.getMaster().getCurrentLife(game));   // then 2
            Assert.Equal(2, p1.getFatigue());
        }

        [Fact]
        public void eventsThisTurnBeginAtItsTurnStart()
        {
            var game = createGame(new[] { servant(65, 1, 1, 1) }, new[] { servant(65, 1, 1, 1) });
            var run = start(game);
            game.player(1).cmdTurnEnd(game);
            check(run);
            var events = Game.EffectEditorLibrary.getEventsThisTurn(game);
            // After player 1 ends its turn, the list starts with player 2's turn start and holds
            // only that one, so events from the earlier turn are left out.
            Assert.IsType<TurnStartEventDefine>(events[0].define);
            Assert.Single(events, e => e.define is TurnStartEventDefine);
        }

        [Fact]
        public void deathrattleRunsWhenTheServantDies()
        {
            var rattle = servant(66, 1, 1, 1);
            // The effect is tagged lastword and only active while the card is in the Field pile;
            // its action gives 3 armor.
            var effect = effect<GeneratedPassiveEffect>(rattle, e => { e.setTags("lastword"); e.setPiles(new[] { "Field" }); });
            gainArmorAction(effect, effect.entryNode.getActionOutputPort(), 3);
            rattle.setEffects(new[] { effect });
            var game = createGame(Enumerable.Repeat(rattle, 5).ToArray(), Enumerable.Repeat(servant(67, 1, 2, 2, "charge"), 5).ToArray());
            var run = start(game);
            var p1 = game.player(1);
            var p2 = game.player(2);
            p1.cmdUse(game, p1.getHand().First(), 0);
            p1.cmdTurnEnd(game);
            p2.cmdUse(game, p2.getHand().First(), 0);
            var dying = p1.getField().Single();
            // Player 2's 2/2 charger kills the 1/1 servant on the turn it comes down.
            p2.cmdAttack(game, p2.getField().Single(), dying);
            check(run);
            Assert.Same(p1.getGrave(), dying.pile);
            // The armor lands on the dead servant's owner's master, which shows the deathrattle
            // ran on death.
            Assert.Equal(3, p1.getMaster().getArmor(game));
        }

        [Fact]
        public void fullHandBurnsTheDrawnCard()
        {
            // Every card costs 9, so player 1 plays nothing and its hand only grows. Player 2 has
            // one card, and its fatigue over 7 turns, 1 + 2 + … + 7 = 28, leaves its master alive.
            var game = createGame(Enumerable.Range(0, 20).Select(i => servant(70 + i, 9, 1, 1)).ToArray(), new[] { servant(69, 1, 1, 1) });
            var run = start(game);
            var p1 = game.player(1);
            var p2 = game.player(2);
            for (int i = 0; i < 3; i++)
            {
                p1.cmdTurnEnd(game);
                p2.cmdTurnEnd(game);
            }
            // 4 cards after the first turn's draw, plus 3 more turns' draws.
            Assert.Equal(7, p1.getHand().count);
            int burnt = 0;
            // Attached only now, so only burns in the next four rounds are counted.
            game.triggers.onEventAfter += e => burnt += e.define is BurnEventDefine ? 1 : 0;
            for (int i = 0; i < 4; i++)
            {
                p1.cmdTurnEnd(game);
                p2.cmdTurnEnd(game);
            }
            check(run);
            // Three draws fill the hand to 10; the fourth draw is burnt and goes to the grave.
            Assert.Equal(10, p1.getHand().count);
            Assert.Equal(1, burnt);
            Assert.Single(p1.getGrave());
        }

        [Fact]
        public void trapTriggersInTheOpponentsTurnThenGoesToTheGrave()
        {
            var trap = TestPool.spell(80, 1);
            var effect = effect<GeneratedEventEffect>(trap, e =>
            {
                // Turns the effect into an event effect run after any use event; with the trap tag
                // and the Head pile it is active only while set face-down.
                THHActionGraph.createEventEntryNode(e.graph, new UseEventDefine(), EventTriggerTimeType.after, 0, 0);
                e.setTags("trap");
                e.setPiles(new[] { "Head" });
            });
            gainArmorAction(effect, effect.entryNode.getActionOutputPort(), 2);
            trap.setEffects(new[] { effect });
            var game = createGame(Enumerable.Repeat(trap, 5).ToArray(), Enumerable.Repeat(servant(81, 1, 1, 1), 5).ToArray());
            var run = start(game);
            var p1 = game.player(1);
            var p2 = game.player(2);
            var card = p1.getHand().First();
            Assert.True(card.isTrap(game));
            p1.cmdUse(game, card, 0);
            Assert.Same(p1.getHead(), card.pile);
            Assert.Equal(0, p1.getMaster().getArmor(game));    // not in its owner's turn
            p1.cmdTurnEnd(game);
            // Player 2's use fires the trap: player 1's master gets 2 armor and the trap moves
            // from Head to the grave.
            p2.cmdUse(game, p2.getHand().First(), 0);
            check(run);
            Assert.Equal(2, p1.getMaster().getArmor(game));
            Assert.Same(p1.getGrave(), card.pile);
        }

        [Fact]
        public void surrenderEndsTheGameForTheOthers()
        {
            var game = createGame(new[] { servant(82, 1, 1, 1) }, new[] { servant(82, 1, 1, 1) });
            var run = start(game);
            // Player 2 surrenders in player 1's turn; the answer is still taken, and the game ends
            // with player 1 as sole winner.
            game.answers.answer(2, new SurrenderResponse());   // not its turn
            check(run);
            Assert.True(game.isGameEnd());
            Assert.Equal(new[] { game.player(1) }, game.getWinners());
            Assert.True(run.IsCompleted);
        }

        [Fact]
        public void masterAttacksWithItsItemUntilItBreaks()
        {
            // An item with cost 1, attack 2 and life 2, where life counts the attacks it has left.
            var item = define(83, "Item", ("cost", 1), ("attack", 2), ("life", 2));
            // Player 2's cards cost 9, so player 2 can do nothing back.
            var game = createGame(Enumerable.Repeat(item, 5).ToArray(), Enumerable.Repeat(servant(84, 9, 1, 1), 10).ToArray());
            var run = start(game);
            var p1 = game.player(1);
            var p2 = game.player(2);
            var master = p1.getMaster();
            var equipped = p1.getHand().First();
            p1.cmdUse(game, equipped, 0);
            Assert.Same(equipped, p1.getItem());
            for (int turn = 0; turn < 2; turn++)
            {
                Assert.True(master.canAttack(game));
                // Each attack with the item deals 2 and uses one of its life: after two turns the
                // master is at 30 - 4 = 26 and the item is broken.
                p1.cmdAttack(game, master, p2.getMaster());
                Assert.False(master.canAttack(game));
                p1.cmdTurnEnd(game);
                p2.cmdTurnEnd(game);
            }
            check(run);
            Assert.Equal(26, p2.getMaster().getCurrentLife(game));
            Assert.Same(p1.getGrave(), equipped.pile);
            Assert.Null(p1.getItem());
        }
    }
}
