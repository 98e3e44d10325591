/*
 * Plays whole two-player games from the test pool to check that a match ends when a master's life
 * reaches zero, and that use and draw events describe themselves for the game log from each
 * player's point of view. Each test builds the game with the TestPool helpers and starts it with
 * both starting hands kept. It then drives turns with player commands and calls check on the run
 * task, so an exception thrown inside the running game fails the test instead of being lost.
 */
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
            // Thirty 1-cost 5/5 servants, so whenever a hand holds a card the current player can
            // afford to play one.
            var deck = Enumerable.Repeat(servant(10, 1, 5, 5), 30).ToArray();
            var game = createGame(deck, deck);
            var run = start(game);
            var p1 = game.player(1);
            var p2 = game.player(2);
            Assert.Equal(4, p1.getHand().count); // 3 and the first turn's draw
            Assert.Equal(4, p2.getHand().count);
            // The 40-turn cap stops the loop even if the game never ends; the asserts after it
            // then fail instead of the test hanging.
            for (int turn = 0; turn < 40 && !game.isGameEnd(); turn++)
            {
                var current = game.getCurrentPlayer();
                check(run);
                var hand = current.getHand().FirstOrDefault(c => c.isUsable(game, current, out _));
                if (hand != null)
                    current.cmdUse(game, hand, 0);
                // ToArray takes a snapshot of the attackers first, because attacking can change
                // the field while the loop runs.
                foreach (var attacker in current.getField().Where(c => c.canAttack(game)).ToArray())
                {
                    var target = game.getOpponent(current).getMaster();
                    // Only player 1 ever attacks, so the winner is fixed: player 2's servants stay
                    // on its field and never reach the other master.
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

        [Fact]
        public void eventsDescribeThemselvesToTheGameLog()
        {
            var deck = Enumerable.Repeat(servant(11, 1, 1, 1), 5).ToArray();
            var game = createGame(deck, deck);
            EventArg use = null, draw = null;
            // The last use event is kept, but ??= keeps only the first draw event raised after the
            // handler was attached.
            game.triggers.onEventAfter += e => { if (e.define is UseEventDefine) use = (EventArg)e; if (e.define is DrawEventDefine) draw ??= (EventArg)e; };
            var run = start(game);
            var p1 = game.player(1);
            var card = p1.getHand().First();
            p1.cmdUse(game, card, 0);
            check(run);
            var log = (IDescribableEventDefine)use.define;
            Assert.Same(p1, log.getPlayer(game, use));
            Assert.Same(card, log.getCard(game, use, p1).card);
            // Only the first two localized arguments are compared: a word for the viewer's
            // relation to the player, then a card token built from the card's id.
            Assert.Equal(new object[] { "你", $"{{card:{card.id}}}" }, log.localizeStringArgs(game, use, p1).Take(2));
            Assert.Equal("对手", log.localizeStringArgs(game, use, game.player(2))[0]);
            var drawLog = (IDescribableEventDefine)draw.define;
            Assert.NotNull(drawLog.getCard(game, draw, p1));
            Assert.Null(drawLog.getCard(game, draw, game.player(2)));   // the opponent does not see the drawn card
        }
    }
}
