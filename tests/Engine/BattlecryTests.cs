/*
 * Builds a servant whose battlecry is an action graph wired from builtin nodes, and checks that
 * playing it at the enemy master runs that graph.
 */
using System.Linq;
using TouhouCardEngine;
using TouhouHeartstone;
using Xunit;
using static Tests.Engine.EngineTestGraphs;
using static Tests.Rules.TestPool;

namespace Tests.Engine
{
    public class BattlecryTests
    {
        /// <summary>
        /// A servant whose battlecry deals 2 damage to its target, made of the node library's
        /// "this card", "create array" and "deal damage" nodes.
        /// </summary>
        static CardDefine battlecryServant()
        {
            var define = servant(20, 1, 1, 1);
            define.setEffects(new[] { effect<GeneratedActiveEffect>(define, e =>
            {
                e.setTags("played");
                // The target must be a Character; the message is the error reported for anything
                // else.
                e.entryNode.AddTargetChecker(new TargetChecker("Character", "not a character"));
            }) });
            var active = (GeneratedActiveEffect)define.getEffects()[0];
            var graph = active.graph;
            var damage = node(graph, 202041);
            damage.setInputDefaultValue("damage", 2);
            var self = node(graph, 102001);
            graph.connect(active.entryNode.getActionOutputPort(), damage.getEnterPort());
            var array = node(graph, 111001);
            // Target slot 0 of the entry node feeds element 0 of the array, which becomes the
            // damage node's targets.
            graph.connect(active.entryNode.getOutputPort(ActiveEntryNode.getTargetPortName(0)), array.getParamInputPort("elements", 0));
            graph.connect(array.getOutputPort("return"), damage.getInputPort("targets"));
            // The card itself is given as the damage source.
            graph.connect(self.getOutputPort("return"), damage.getInputPort("damageSource"));
            return define;
        }

        [Fact]
        public void battlecryMadeOfLibraryNodesDamagesItsTarget()
        {
            var deck = Enumerable.Repeat(battlecryServant(), 10).ToArray();
            var game = createGame(deck, deck);
            var run = start(game);
            var p1 = game.player(1);
            var enemyMaster = game.player(2).getMaster();
            var card = p1.getHand().First();
            Assert.True(card.hasBattlecry(game));
            // The enemy master is offered as a target before the card is played.
            Assert.Contains(enemyMaster, card.getAvaliableTargets(game, card.getFullTargetActiveEffects(game)));

            p1.cmdUse(game, card, 0, enemyMaster);
            check(run);
            Assert.Same(p1.getField(), card.pile);
            // Starting from 30, the master lost exactly the 2 damage.
            Assert.Equal(28, enemyMaster.getCurrentLife(game));
            Assert.Equal(0, p1.getGem());
        }
    }
}
