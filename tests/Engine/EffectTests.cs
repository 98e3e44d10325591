/*
 * Exercises generated effects through whole games: an event effect limited to one pile, a buff
 * whose modifiers are added and removed, an aura that applies while its card stays alive, and a
 * target condition built from a graph node. Most tests start a game, issue commands for both
 * players, then call check(run) before asserting.
 */
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouHeartstone;
using Xunit;
using static Tests.Engine.EngineTestGraphs;
using static Tests.Rules.TestPool;

namespace Tests.Engine
{
    public class EffectTests
    {
        [Fact]
        public void eventEffectFiresOnlyInItsPiles()
        {
            var define = servant(30, 1, 1, 3);
            var effect = effect<GeneratedEventEffect>(define, e =>
            {
                THHActionGraph.createEventEntryNode(e.graph, new TurnStartEventDefine(), EventTriggerTimeType.after, 0, 0);
                // The effect reacts only while its card is in the Field pile, so copies in the
                // hand or deck do nothing.
                e.setPiles(new[] { "Field" });
            });
            // Each trigger gives 1 armor, so a final count of 1 means it fired exactly once.
            gainArmorAction(effect, effect.entryNode.getActionOutputPort(), 1);
            define.setEffects(new[] { effect });
            var game = createGame(Enumerable.Repeat(define, 10).ToArray(), Enumerable.Repeat(servant(31, 9, 1, 1), 10).ToArray());
            var run = start(game);
            var p1 = game.player(1);
            Assert.Equal(0, p1.getMaster().getArmor(game));   // in hand and deck at the turn's start

            p1.cmdUse(game, p1.getHand().First(), 0);
            p1.cmdTurnEnd(game);                               // the next turn starts with it on the field
            check(run);
            Assert.Equal(1, p1.getMaster().getArmor(game));
        }

        [Fact]
        public async Task buffModifierChangesAndRestoresProperties()
        {
            // Player 1's only card has attack 3 and life 2, as the later asserts show; the
            // opponent has no cards.
            var game = createGame(new[] { servant(10, 1, 3, 2) }, new CardDefine[0]);
            var card = game.player(1).getDeck().First();
            var buff = new GeneratedBuffDefine(POOL, 1, new PropModifier[] { new AttackModifier(2), new LifeModifier(3) }, null);
            await card.moveCardFromPileToPile(game, card.pile, game.player(1).getField());
            // 1 damage leaves current life at 1 of 2 before the buff.
            await new[] { card }.damage(game, null, 1);

            var added = await new[] { card }.addBuffs(game, buff);
            // 3 + 2 = 5 attack.
            Assert.Equal(5, card.getAttack(game));
            Assert.Equal(4, card.getCurrentLife(game));      // the damaged 1 of 2, raised by 3
            // The snapshot from before the buff event still shows the unbuffed attack of 3.
            Assert.Equal(3, game.getCardSnapshotBeforeEvent(card, added).getAttack(game));

            await card.removeBuff(game, card.getBuffs().Single());
            Assert.Equal(3, card.getAttack(game));
            Assert.Equal(2, card.getLife(game));
            // Maximum life falls from 5 back to 2, so the current 4 is cut to 2.
            Assert.Equal(2, card.getCurrentLife(game));      // capped at the lower maximum
        }

        [Fact]
        public void auraBuffsTheCardsInItsRangeWhileActive()
        {
            var buff = new GeneratedBuffDefine(POOL, 2, new PropModifier[] { new AttackModifier(1) }, null);
            var lord = servant(32, 1, 1, 1);
            lord.setEffects(new[] { effect<GeneratedAura>(lord, a =>
            {
                a.auraEntry.setPiles(new[] { "Field" });
                a.auraEntry.setRanges(new[] { "Field" });
                // The aura's buff adds 1 attack to each card in range.
                a.auraEntry.setInputDefaultValue("getAuraBuffDefine", buff);
            }) });
            var game = createGame(Enumerable.Repeat(lord, 5).ToArray(), Enumerable.Repeat(servant(33, 1, 2, 3, "charge"), 5).ToArray());
            var run = start(game);
            var p1 = game.player(1);
            var p2 = game.player(2);
            p1.cmdUse(game, p1.getHand().First(), 0);
            var aura = p1.getField().Single();
            // The lord has attack 1 and lies inside its own range, so it reads 2.
            Assert.Equal(2, aura.getAttack(game));
            p1.cmdTurnEnd(game);
            p2.cmdUse(game, p2.getHand().First(), 0);
            var enemy = p2.getField().Single();
            // Range Field covers the opponent's field too: the charger's 2 attack reads 3.
            Assert.Equal(3, enemy.getAttack(game));             // entered the aura's range

            // Charge lets the servant attack on the turn it is played, and its 3 attack kills the
            // 1-life lord.
            p2.cmdAttack(game, enemy, aura);                    // the aura's card dies
            check(run);
            Assert.Same(p1.getGrave(), aura.pile);
            // With the aura's card in the grave, the buff is removed and attack returns to 2.
            Assert.Equal(2, enemy.getAttack(game));
            Assert.Empty(enemy.getBuffs());
        }

        [Fact]
        public void targetConditionFiltersTheTargets()
        {
            var spell = Tests.Rules.TestPool.spell(34, 0);
            var effect = effect<GeneratedActiveEffect>(spell, e => e.entryNode.AddTargetChecker(new TargetChecker("Servant", "not taunt")));
            var isTaunt = node(effect.graph, 102003);
            // The node tests its card input for the taunt keyword.
            isTaunt.setInputDefaultValue("select", new Game.KeywordName("taunt"));
            effect.graph.connect(effect.entryNode.getOutputPort(ActiveEntryNode.getTargetPortName(0)), isTaunt.getInputPort("card"));
            // Its result becomes the condition for target 0, so only servants that pass the check
            // are offered.
            effect.graph.connect(isTaunt.getOutputPort("return"), effect.entryNode.getTargetConditionPort(0));
            spell.setEffects(new[] { effect });
            var plain = servant(35, 1, 1, 1);
            // Player 1 holds the plain servant and the spells; player 2's only card has taunt.
            var game = createGame(new[] { spell, plain, spell }, new[] { servant(36, 1, 1, 1, "taunt") });
            var run = start(game);
            var p1 = game.player(1);
            var p2 = game.player(2);
            p1.cmdUse(game, p1.getHand().First(c => c.define == plain), 0);
            p1.cmdTurnEnd(game);
            p2.cmdUse(game, p2.getHand().First(), 0);
            p2.cmdTurnEnd(game);
            var card = p1.getHand().First(c => c.define == spell);
            check(run);
            // Only the enemy taunt servant is a target; player 1's plain servant fails the
            // condition and reports the checker's message.
            Assert.Equal(p2.getField().ToArray(), card.getAvaliableTargets(game, card.getFullTargetActiveEffects(game)));
            Assert.False(card.isValidTargetForEffects(game, card.getFullTargetActiveEffects(game), p1.getField().Single(), out var error));
            Assert.Equal("not taunt", error);
        }
    }
}
