using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TouhouCardEngine;
using TouhouHeartstone;
using Xunit;
using static Tests.Rules.TestPool;

namespace Tests.Engine
{
    public class AnswerTests
    {
        [Fact]
        public void requestTimesOutToItsDefault()
        {
            var deck = Enumerable.Range(0, 10).Select(i => servant(40 + i, 1, 1, 1)).ToArray();
            var game = createGame(deck, deck);
            game.getOption().timeoutForInitReplace = 0.05f;
            var taken = new List<IResponse>();
            game.answers.onResponse += taken.Add;
            SynchronizationContext.SetSynchronizationContext(null);
            var run = game.run();
            var init = game.player(1).getInit().ToArray();
            Assert.Equal(2, game.answers.getAllRequests().OfType<InitReplaceRequest>().Count());

            var watch = Stopwatch.StartNew();
            while (game.getCurrentPlayer() == null && watch.Elapsed.TotalSeconds < 10)
                Thread.Sleep(10);
            check(run);
            Assert.Same(game.player(1), game.getCurrentPlayer());
            Assert.All(taken, r => Assert.Empty(Assert.IsType<InitReplaceResponse>(r).cardsId));
            Assert.Equal(new[] { 1, 2 }, taken.Select(r => ((Response)r).playerId).OrderBy(i => i));
            Assert.Subset(game.player(1).getHand().ToHashSet(), init.ToHashSet());  // kept
        }

        /// <summary>
        /// The events of a game with shuffled decks and a random first player, answered the same
        /// way: what was drawn and played, in order.
        /// </summary>
        static string[] playSeeded(int seed)
        {
            var deck = Enumerable.Range(0, 15).Select(i => servant(50 + i, i % 3, 1 + i % 4, 2)).ToArray();
            var option = new HearthstoneOption() { randomSeed = seed, shuffle = true, timeoutForInitReplace = 0, timeoutForTurn = 0 };
            var game = THHGame.create(option, deck.Append(master()));
            game.addPlayer(1, master(), deck);
            game.addPlayer(2, master(), deck);
            var log = new List<string>();
            game.triggers.onEventAfter += e => log.Add(e.define.eventName + ":" + (e.getVar<Card>("卡牌")?.define.id ?? 0));
            var run = start(game);
            for (int turn = 0; turn < 6; turn++)
            {
                var current = game.getCurrentPlayer();
                var card = current.getHand().FirstOrDefault(c => c.isUsable(game, current, out _));
                if (card != null)
                    current.cmdUse(game, card, 0);
                current.cmdTurnEnd(game);
            }
            check(run);
            return log.ToArray();
        }

        [Fact]
        public void sameSeedAndAnswersGiveTheSameGame()
        {
            Assert.Equal(playSeeded(123), playSeeded(123));
            Assert.NotEqual(playSeeded(123), playSeeded(456));
        }
    }
}
