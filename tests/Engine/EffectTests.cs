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
        /// <summary>
        /// "Its owner's master gains 1 armor": "this card", "card owner" and "gain armor" nodes
        /// after the entry's action.
        /// </summary>
        static void gainArmorAction(GeneratedEffect effect, ControlOutput action)
        {
            var graph = effect.graph;
            var armor = node(graph, 202018);
            armor.setInputDefaultValue("count", 1);
            var owner = node(graph, 102010);
            graph.connect(node(graph, 102001).getOutputPort("return"), owner.getInputPort("card"));
            graph.connect(owner.getOutputPort("return"), armor.getInputPort("player"));
            graph.connect(action, armor.getEnterPort());
        }

        [Fact]
        public void eventEffectFiresOnlyInItsPiles()
        {
            var define = servant(30, 1, 1, 3);
            var effect = effect<GeneratedEventEffect>(define, e =>
            {
                e.eventEntry.setEventDefine(new TurnStartEventDefine(), EventTriggerTimeType.after);
                e.setPiles(new[] { "Field" });
            });
            gainArmorAction(effect, effect.entryNode.getActionOutputPort());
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
            var game = createGame(new[] { servant(10, 1, 3, 2) }, new CardDefine[0]);
            var card = game.player(1).getDeck().First();
            var buff = new GeneratedBuffDefine(POOL, 1, new PropModifier[] { new AttackModifier(2), new LifeModifier(3) }, null);
            await card.moveCardFromPileToPile(game, card.pile, game.player(1).getField());
            await new[] { card }.damage(game, null, 1);

            var added = await new[] { card }.addBuffs(game, buff);
            Assert.Equal(5, card.getAttack(game));
            Assert.Equal(4, card.getCurrentLife(game));      // the damaged 1 of 2, raised by 3
            Assert.Equal(3, game.getCardSnapshotBeforeEvent(card, added).getAttack(game));

            await card.removeBuff(game, card.getBuffs().Single());
            Assert.Equal(3, card.getAttack(game));
            Assert.Equal(2, card.getLife(game));
            Assert.Equal(2, card.getCurrentLife(game));      // capped at the lower maximum
        }
    }
}
