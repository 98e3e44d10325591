/*
 * Checks the engine's request and answer flow. An unanswered init-replace request expires into an
 * empty response for each player, and a game played with recorded responses can be replayed from
 * the same seed by feeding those responses back in order. In the first test the game runs on its
 * own while the test thread polls until a current player appears.
 */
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
            // A 50 ms limit for the init-replace requests, so the wait below ends well within its
            // 10-second cap.
            game.getOption().timeoutForInitReplace = 0.05f;
            var taken = new List<IResponse>();
            game.answers.onResponse += taken.Add;
            // With no context set, awaits inside the game resume on the thread pool instead of
            // being queued to this thread, which is blocked in Thread.Sleep.
            SynchronizationContext.SetSynchronizationContext(null);
            var run = game.run();
            var init = game.player(1).getInit().ToArray();
            Assert.Equal(2, game.answers.getAllRequests().OfType<InitReplaceRequest>().Count());

            var watch = Stopwatch.StartNew();
            while (game.getCurrentPlayer() == null && watch.Elapsed.TotalSeconds < 10)
                Thread.Sleep(10);
            check(run);
            Assert.Same(game.player(1), game.getCurrentPlayer());
            // Each recorded response is an InitReplaceResponse that asks to replace nothing.
            Assert.All(taken, r => Assert.Empty(Assert.IsType<InitReplaceResponse>(r).cardsId));
            Assert.Equal(new[] { 1, 2 }, taken.Select(r => ((Response)r).playerId).OrderBy(i => i));
            // Every card from the initial hand is still in the hand, so the default response
            // replaced no card.
            Assert.Subset(game.player(1).getHand().ToHashSet(), init.ToHashSet());  // kept
        }

        static readonly CardDefine[] deck = Enumerable.Range(0, 15).Select(i => servant(50 + i, i % 3, 1 + i % 4, 2)).ToArray();
        /// <summary>
        /// A game with shuffled decks and a random first player, and what was drawn and played in
        /// it, in order.
        /// </summary>
        static (CardEngine game, List<string> log) seededGame(int seed)
        {
            var option = new HearthstoneOption() { randomSeed = seed, shuffle = true, timeoutForInitReplace = 0, timeoutForTurn = 0 };
            var game = THHGame.create(option, deck.Append(master()));
            game.addPlayer(1, master(), deck);
            game.addPlayer(2, master(), deck);
            var log = new List<string>();
            // Each event is logged after it happens, with 0 when the event carries no card.
            game.triggers.onEventAfter += e => log.Add(e.define.eventName + ":" + (e.getVar<Card>("卡牌")?.define.id ?? 0));
            return (game, log);
        }
        static List<string> playScripted(CardEngine game, List<string> log, List<IResponse> responses)
        {
            game.answers.onResponse += responses.Add;
            var run = start(game);
            // Six turns; each plays the current player's first usable card at position 0 and then
            // ends the turn.
            for (int turn = 0; turn < 6; turn++)
            {
                var current = game.getCurrentPlayer();
                var card = current.getHand().FirstOrDefault(c => c.isUsable(game, current, out _));
                if (card != null)
                    current.cmdUse(game, card, 0);
                current.cmdTurnEnd(game);
            }
            check(run);
            return log;
        }

        [Fact]
        public void recordedAnswersReplayTheSameGame()
        {
            var (game, log) = seededGame(123);
            var responses = new List<IResponse>();
            playScripted(game, log, responses);

            var (replay, replayLog) = seededGame(123);
            var run = replay.run();
            // Responses are answered in recorded order, and each must match a pending request that
            // names its player; otherwise the replay has diverged.
            foreach (Response response in responses)
            {
                Assert.Contains(replay.answers.getAllRequests(), r => ((Request)r).playersId.Contains(response.playerId));
                replay.answers.answer(response.playerId, response);
            }
            check(run);
            Assert.Equal(log, replayLog);
            var (other, otherLog) = seededGame(456);
            // A different seed must give a different log, so the equality above comes from the
            // seed and the answers, not from a log that never changes.
            Assert.NotEqual(log, playScripted(other, otherLog, new List<IResponse>()));
        }
    }
}
