using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Tests.Rules
{
    /// <summary>
    /// A card pool built in code and a two-player game on it, answered by the test.
    /// </summary>
    static class TestPool
    {
        public const long POOL = 99;
        public static CardDefine master(int id = 1, int life = 30) => define(id, "Master", ("life", life));
        public static CardDefine servant(int id, int cost, int attack, int life, params string[] keywords) =>
            define(id, "Servant", ("cost", cost), ("attack", attack), ("life", life), ("keywords", keywords));
        public static CardDefine spell(int id, int cost) => define(id, "Spell", ("cost", cost));
        public static CardDefine define(int id, string type, params (string name, object value)[] props)
        {
            var define = new CardDefine(id, type) { cardPoolId = POOL };
            foreach (var (name, value) in props)
                define.setProp(name, value);
            return define;
        }
        /// <summary>
        /// A game of two players (ids 1 and 2, 1 going first) with these decks, no shuffle and no
        /// time limits; not started.
        /// </summary>
        public static CardEngine createGame(CardDefine[] deck1, CardDefine[] deck2, params CardDefine[] others)
        {
            var option = new HearthstoneOption() { randomSeed = 7, sortedPlayers = new[] { 1, 2 }, shuffle = false, timeoutForInitReplace = 0, timeoutForTurn = 0 };
            var defines = deck1.Concat(deck2).Concat(others).Append(master()).Distinct().ToArray();
            var game = THHGame.create(option, defines);
            game.addPlayer(1, master(), deck1);
            game.addPlayer(2, master(), deck2);
            return game;
        }
        /// <summary>
        /// Starts the game and keeps both starting hands; returns the running game's task.
        /// </summary>
        public static Task start(CardEngine game)
        {
            SynchronizationContext.SetSynchronizationContext(null);
            var task = game.run();
            foreach (var player in game.players)
                player.cmdInitReplace(game);
            return task;
        }
        public static Player player(this CardEngine game, int id) => game.players.First(p => p.id == id);
        /// <summary>
        /// Throws the game's exception when the running game failed.
        /// </summary>
        public static void check(Task run)
        {
            if (run.IsFaulted)
                run.GetAwaiter().GetResult();
        }
    }
}
