using System.Linq;
using TouhouCardEngine;
using TouhouHeartstone;
using Xunit;
using static Tests.Rules.TestPool;

namespace Tests.Rules
{
    public class MatchTests
    {
        [Fact]
        public void wholeMatchEndsWhenAMasterDies()
        {
            var deck = Enumerable.Repeat(servant(10, 1, 5, 5), 30).ToArray();
            var game = createGame(deck, deck);
            var run = start(game);
            var p1 = game.player(1);
            var p2 = game.player(2);
            Assert.Equal(4, p1.getHand().count); // 3 and the first turn's draw
            Assert.Equal(4, p2.getHand().count);
            for (int turn = 0; turn < 40 && !game.isGameEnd(); turn++)
            {
                var current = game.getCurrentPlayer();
                check(run);
                var hand = current.getHand().FirstOrDefault(c => c.isUsable(game, current, out _));
                if (hand != null)
                    current.cmdUse(game, hand, 0);
                foreach (var attacker in current.getField().Where(c => c.canAttack(game)).ToArray())
                {
                    var target = game.getOpponent(current).getMaster();
                    if (current == p1 && attacker.isAttackable(game, target, out _))
                        current.cmdAttack(game, attacker, target);
                }
                current.cmdTurnEnd(game);
            }
            check(run);
            Assert.True(run.IsCompleted);
            Assert.Equal(new[] { p1 }, game.getWinners());
            Assert.True(p2.getMaster().getCurrentLife(game) <= 0);
        }
    }
}
