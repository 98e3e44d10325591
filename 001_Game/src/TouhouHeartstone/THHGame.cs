using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The game's rules about the whole game: its option, turns, players' order, and the game-wide
    /// actions. Also callable as extension methods.
    /// </summary>
    public static class THHGame
    {
        const string PROP_OPTION = "option";
        const string PROP_SORTED_PLAYERS = "sortedPlayers";
        const string PROP_CURRENT_PLAYER = "currentPlayer";
        const string PROP_TURN_COUNT = "turnCount";
        const string PROP_TURN_TIMER = "turnTimer";
        const string PROP_IS_END = "isGameEnd";
        const string PROP_WINNERS = "winners";
        const string PROP_RULE_LOGICS = "ruleLogics";
        /// <summary>
        /// Cards in the starting hand of the first player; the others get one more.
        /// </summary>
        public const int START_HAND_COUNT = 3;
        public const int MAX_GEM = 10;
        public const int HAND_CAPACITY = 10;
        public const int FIELD_CAPACITY = 7;
        public const int HEAD_CAPACITY = 5;

        #region Making a game
        /// <summary>
        /// A game with the option (its random seed seeds the game), the card pools' defines and
        /// rule logics. Add the players with addPlayer, then run it.
        /// </summary>
        public static CardEngine create(HearthstoneOption option, IEnumerable<CardDefine> cardDefines, IEnumerable<BuffDefine> buffDefines = null, IEnumerable<GeneratedRuleLogic> ruleLogics = null)
        {
            option ??= new HearthstoneOption();
            var game = new CardEngine(option.randomSeed) { logger = new ULogger("Game"), eventEffectRunner = runEventEffect };
            game.setProp(PROP_OPTION, option);
            game.addDefines(cardDefines, buffDefines);
            var logics = ruleLogics?.ToArray() ?? new GeneratedRuleLogic[0];
            game.setProp(PROP_RULE_LOGICS, logics);
            foreach (var logic in logics.OfType<GeneratedRuleEventLogic>())
                game.addTrigger(logic.triggerTime, arg => logic.run(game, arg));
            return game;
        }
        /// <summary>
        /// Adds a player with its piles, its master and the master's skill, and its deck (in the
        /// given order; the game shuffles it when it starts if the option says so).
        /// </summary>
        public static Player addPlayer(this CardEngine game, int id, CardDefine master, IEnumerable<CardDefine> deck)
        {
            var player = new Player(id);
            foreach (var (name, capacity) in new[] { ("Master", 1), ("Skill", 1), ("Item", 1), ("Init", 0), ("Hand", HAND_CAPACITY),
                ("Deck", 0), ("Field", FIELD_CAPACITY), ("Grave", 0), ("Head", HEAD_CAPACITY), ("Warp", 0) })
                player.addPile(game, new Pile(name, capacity));
            var deckDefines = deck?.ToArray() ?? new CardDefine[0];
            player.setProp(game, THHPlayer.PROP_START_DECK, deckDefines);
            game.players = game.players.Append(player).ToArray();
            if (master != null)
            {
                var masterCard = game.createCard(master);
                player.getPile("Master").insertValue(-1, masterCard);
                masterCard.pile = player.getPile("Master");
                masterCard.owner = player;
                var skillRef = master.getSkillRef();
                var skill = skillRef == null ? null : game.getDefines().FirstOrDefault(d => d.getDefineRef() == skillRef);
                if (skill != null)
                {
                    var skillCard = game.createCard(skill);
                    player.getPile("Skill").insertValue(-1, skillCard);
                    skillCard.pile = player.getPile("Skill");
                    skillCard.owner = player;
                }
            }
            foreach (var define in deckDefines)
            {
                var card = game.createCard(define);
                player.getDeck().insertValue(-1, card);
                card.pile = player.getDeck();
                card.owner = player;
            }
            return player;
        }
        /// <summary>
        /// Plays the game: the start (player order, shuffled decks, starting hands and their
        /// replacement), then turns until the game ends.
        /// </summary>
        public static async Task run(this CardEngine game)
        {
            await start(game);
            while (!isGameEnd(game))
                await turn(game);
        }
        public static bool isGameEnd(this CardEngine game)
        {
            return game.getProp(PROP_IS_END) is true;
        }
        /// <summary>
        /// The winners of the ended game (empty for a draw), or null while it goes on.
        /// </summary>
        public static Player[] getWinners(this CardEngine game)
        {
            return game.getProp(PROP_WINNERS) as Player[];
        }
        /// <summary>
        /// A trap in the delay area triggers only in another player's turn, through a trap trigger
        /// event, and then goes to the grave.
        /// </summary>
        static async Task<EventArg> runEventEffect(CardEngine game, Card card, Buff buff, Effect effect, EventArg eventArg, Card[] targets)
        {
            if (!(effect is GeneratedEffect generated && generated.hasTag("trap") && card.pile == card.owner?.getHead()))
                return await EffectTriggerEventDefine.doEventIfValid(game, card, buff, effect, eventArg, targets);
            if (getCurrentPlayer(game) == card.owner || !await EffectRunner.checkCondition(game, card, buff, effect, eventArg))
                return null;
            EventArg result = null;
            await game.doEvent<SecretTriggerEventDefine>(async arg =>
            {
                result = await EffectTriggerEventDefine.doEvent(game, card, buff, effect, eventArg, targets);
                if (card.pile == card.owner.getHead())
                    await card.moveCardFromPileToPile(game, card.pile, card.owner.getGrave());
            }, (SecretTriggerEventDefine.VAR_CARD, card));
            return result;
        }
        #endregion

        public static HearthstoneOption getOption(this CardEngine game)
        {
            return game.getProp(PROP_OPTION) as HearthstoneOption;
        }

        #region Players and turns
        /// <summary>
        /// The players in turn order.
        /// </summary>
        public static Player[] getSortedPlayers(this CardEngine game)
        {
            return game.getProp(PROP_SORTED_PLAYERS) as Player[] ?? game.players;
        }
        /// <summary>
        /// The first other player of the game, or null.
        /// </summary>
        public static Player getOpponent(this CardEngine game, Player player)
        {
            return game.players.FirstOrDefault(p => p != player);
        }
        public static Player getCurrentPlayer(this CardEngine game)
        {
            return game.getProp(PROP_CURRENT_PLAYER) as Player;
        }
        /// <summary>
        /// The number of the current turn, the first being 1.
        /// </summary>
        public static int getTurnCount(this CardEngine game)
        {
            return game.getProp(PROP_TURN_COUNT) is int count ? count : 0;
        }
        /// <summary>
        /// The timer of the current turn, or null.
        /// </summary>
        public static ITimer getTurnTimer(this CardEngine game)
        {
            return game.getProp(PROP_TURN_TIMER) as ITimer;
        }
        /// <summary>
        /// Seconds a request of the turn may wait: what is left of the turn, none without a turn
        /// time.
        /// </summary>
        internal static float getRequestTimeout(CardEngine game)
        {
            var option = getOption(game);
            if (option == null || option.timeoutForTurn <= 0 || !(getTurnTimer(game) is ITimer timer))
                return 0;
            return Math.Max(timer.remainedTime, 0.001f);
        }
        static async Task start(CardEngine game)
        {
            var option = getOption(game) ?? new HearthstoneOption();
            var sorted = option.sortedPlayers?.Select(id => game.players.FirstOrDefault(p => p.id == id)).Where(p => p != null).Distinct().ToList() ?? new List<Player>();
            if (sorted.Count < game.players.Length)
            {
                // Without an order for every player, the missing ones follow in random order.
                sorted.AddRange(game.players.Except(sorted).shuffle(game));
            }
            game.setProp(PROP_SORTED_PLAYERS, sorted.ToArray());
            foreach (var player in sorted)
            {
                player.setProp(game, THHPlayer.PROP_GEM, option.startGem);
                player.setProp(game, THHPlayer.PROP_MAX_GEM, option.startGem);
                if (option.shuffle)
                    shuffleDeck(game, player);
                foreach (var card in new[] { player.getMaster(), player.getSkill() }.Where(c => c != null))
                {
                    foreach (var viewer in sorted)
                        card.setVisibleValue(viewer, true);
                }
            }
            foreach (var card in game.getCardsInPiles().ToArray())
                await game.updateCardEffects(card);
            foreach (var player in sorted)
                await runRuleLogics(game, GameRuleLogicType.PlayerEnter, player);
            await runRuleLogics(game, GameRuleLogicType.GameStart);
            // Starting hands: mission cards first, then from the top of the deck.
            for (int i = 0; i < sorted.Count; i++)
            {
                var player = sorted[i];
                int count = START_HAND_COUNT + (i > 0 ? 1 : 0);
                var deck = player.getDeck().Reverse().ToArray();
                var cards = deck.Where(c => c.hasKeyword(game, "mission")).Concat(deck).Distinct().Take(count).ToArray();
                foreach (var card in cards)
                    await card.moveCardFromPileToPile(game, player.getDeck(), player.getInit());
            }
            // Every player replaces cards of its starting hand at the same time.
            var requests = sorted.Select(p => askRequest(game, new InitReplaceRequest() { playersId = new[] { p.id } }, option.timeoutForInitReplace)).ToArray();
            var responses = await Task.WhenAll(requests);
            for (int i = 0; i < sorted.Count; i++)
                await initReplace(game, sorted[i], responses[i] as InitReplaceResponse);
            foreach (var player in sorted)
            {
                foreach (var card in player.getInit().ToArray())
                    await card.moveCardFromPileToPile(game, player.getInit(), player.getHand());
            }
        }
        static void shuffleDeck(CardEngine game, Player player)
        {
            var deck = player.getDeck();
            foreach (var card in deck.ToArray().shuffle(game))
            {
                deck.removeValue(card);
                deck.insertValue(-1, card);
            }
        }
        /// <summary>
        /// Asks the request through a request event, which ends once the request is asked (so
        /// that requests asked at once don't nest), and waits for the response, which the event
        /// then holds. A canceled request event takes the request's default response.
        /// </summary>
        internal static async Task<IResponse> askRequest(CardEngine game, Request request, float timeout)
        {
            Task<IResponse> response = null;
            var arg = await game.doEvent<RequestEventDefine>(a =>
            {
                response = game.answers.ask(request, timeout);
                return Task.CompletedTask;
            }, (RequestEventDefine.VAR_REQUEST, request));
            var result = response == null ? request.getDefaultResponse() : await response;
            arg.setVar(RequestEventDefine.VAR_RESPONSE, result);
            return result;
        }
        /// <summary>
        /// The chosen starting cards go back into the deck at random places and as many are drawn
        /// from it instead.
        /// </summary>
        static Task<EventArg> initReplace(CardEngine game, Player player, InitReplaceResponse response)
        {
            var replaced = (response?.cardsId ?? new int[0]).Select(game.getCard).Where(c => c != null && c.pile == player.getInit()).Distinct().ToArray();
            return game.doEvent<InitReplaceEventDefine>(async arg =>
            {
                var deck = player.getDeck();
                var drawn = deck.Reverse().Where(c => !replaced.Contains(c)).Take(replaced.Length).ToArray();
                foreach (var card in drawn)
                    await card.moveCardFromPileToPile(game, deck, player.getInit());
                foreach (var card in replaced)
                    await card.moveCardFromPileToPile(game, player.getInit(), deck, game.randomInt(0, deck.count));
            }, (InitReplaceEventDefine.VAR_PLAYER, player), (InitReplaceEventDefine.VAR_REPLACED_CARDS, replaced));
        }
        /// <summary>
        /// One turn of the next player: its start, the player's actions until it ends the turn (or
        /// its time runs out), and its end.
        /// </summary>
        static async Task turn(CardEngine game)
        {
            var option = getOption(game) ?? new HearthstoneOption();
            var sorted = getSortedPlayers(game);
            var last = getCurrentPlayer(game);
            var player = last == null ? sorted[0] : sorted[(Array.IndexOf(sorted, last) + 1) % sorted.Length];
            game.setProp(PROP_CURRENT_PLAYER, player);
            game.setProp(PROP_TURN_COUNT, getTurnCount(game) + 1);
            player.setProp(game, THHPlayer.PROP_TURN_COUNT, player.getTurnCount() + 1);
            var timer = new TurnTimer(option.timeoutForTurn);
            game.setProp(PROP_TURN_TIMER, timer);
            await game.doEvent<TurnStartEventDefine>(async arg =>
            {
                await player.setMaxGem(game, Math.Min(player.getMaxGem() + 1, MAX_GEM));
                await player.setGem(game, player.getMaxGem());
                foreach (var card in player.getField().Append(player.getMaster()).Where(c => c != null).ToArray())
                {
                    if (card.getAttackTimes(game) != 0)
                        await card.setAttackTimes(game, 0);
                    if (!card.getProp<bool>(game, THHCard.PROP_IS_READY))
                        await card.setProp(game, THHCard.PROP_IS_READY, true);
                }
                if (player.getSkill() != null)
                    await player.getSkill().setUsed(game, false);
                await player.draw(game, out _, out _);
            }, (TurnStartEventDefine.VAR_PLAYER, player));
            await updateGameState(game);
            while (!isGameEnd(game))
            {
                float timeout = getRequestTimeout(game);
                var request = new FreeActRequest() { playersId = game.players.Select(p => p.id).ToArray(), currentPlayerId = player.id };
                var response = await game.answers.ask(request, timeout);
                if (response is TurnEndResponse)
                    break;
                await act(game, player, response);
                await updateGameState(game);
            }
            if (isGameEnd(game))
                return;
            await game.doEvent<TurnEndEventDefine>(async arg =>
            {
                foreach (var card in player.getField().Concat(new[] { player.getMaster() }).Where(c => c != null).ToArray())
                {
                    // A shackled character that could not attack this turn thaws at its turn's end.
                    if (card.getProp<bool>(game, THHCard.PROP_IS_FROZEN) && card.getAttackTimes(game) == 0)
                        await card.setProp(game, THHCard.PROP_IS_FROZEN, false);
                }
                foreach (var card in player.getHand().ToArray())
                {
                    if (card.hasKeyword(game, "preheat") && card.getCost(game) <= player.getGem())
                        await card.setChargeLevel(game, card.getChargedLevel(game) + 1);
                }
            }, (TurnEndEventDefine.VAR_PLAYER, player));
            await updateGameState(game);
        }
        /// <summary>
        /// Does what a player answered to the turn's request; a command the rules don't allow is
        /// ignored.
        /// </summary>
        static async Task act(CardEngine game, Player player, IResponse response)
        {
            switch (response)
            {
                case SurrenderResponse surrender:
                    var loser = game.players.FirstOrDefault(p => p.id == surrender.playerId);
                    await runRuleLogics(game, GameRuleLogicType.PlayerExit, loser);
                    await gameEnd(game, game.getSortedPlayers().Where(p => p != loser).ToArray());
                    break;
                case UseResponse use:
                    var card = game.getCard(use.cardId);
                    var targets = (use.targetsId ?? new int[0]).Select(game.getCard).ToArray();
                    if (card != null && card.owner == player && targets.All(t => t != null) && card.isUsable(game, player, out _) &&
                        isValidTargets(game, card, targets))
                        await THHCard.use(game, player, card, use.position, targets);
                    break;
                case AttackResponse attack:
                    var attacker = game.getCard(attack.cardId);
                    var target = game.getCard(attack.targetId);
                    if (attacker != null && target != null && attacker.owner == player && attacker.canAttack(game) && attacker.isAttackable(game, target, out _))
                        await attacker.forceAttack(game, target);
                    break;
            }
        }
        /// <summary>
        /// A card that needs targets gets one valid target per target checker of its effects.
        /// </summary>
        static bool isValidTargets(CardEngine game, Card card, Card[] targets)
        {
            var effects = card.getFullTargetActiveEffects(game);
            if (targets.Length == 0)
                return !card.hasFullTargetActiveEffect(game);
            for (int i = 0; i < targets.Length; i++)
            {
                var selected = targets.Take(i).ToArray();
                if (!card.isValidTargetForEffects(game, effects, targets[i], out _, selected))
                    return false;
            }
            return true;
        }
        #endregion

        public static Card[] findAllCardsInField(this CardEngine game, Func<Card, bool> filter)
        {
            return getSortedPlayers(game).SelectMany(p => new[] { p.getMaster() }.Concat(p.getField()))
                .Where(c => c != null && (filter == null || filter(c))).ToArray();
        }
        /// <summary>
        /// Checks deaths and the end of the game.
        /// </summary>
        public static async Task updateGameState(this CardEngine game)
        {
            if (isGameEnd(game))
                return;
            // Deaths can kill more (deathrattles), so this repeats until nothing dies.
            for (int i = 0; i < 100; i++)
            {
                var dead = getSortedPlayers(game).SelectMany(p => p.getField().Concat(new[] { p.getMaster(), p.getItem() }))
                    .Where(c => c != null && c.isDead(game, true, true)).ToArray();
                if (dead.Length == 0)
                    break;
                await game.doEvent<UpdateDeathEventDefine>(async arg =>
                {
                    foreach (var card in dead)
                    {
                        await game.doEvent<DeathEventDefine>(async deathArg =>
                        {
                            if (card.isMaster())
                                return;
                            var owner = card.owner;
                            await card.moveCardFromPileToPile(game, card.pile, owner.getGrave());
                            await card.triggerDeathRattles(game);
                        }, (DeathEventDefine.VAR_CARD, card));
                    }
                }, (UpdateDeathEventDefine.VAR_CARD, dead));
                var deadMasters = dead.Where(c => c.isMaster()).ToArray();
                if (deadMasters.Length > 0)
                {
                    await gameEnd(game, getSortedPlayers(game).Where(p => !deadMasters.Contains(p.getMaster())).ToArray());
                    return;
                }
            }
        }
        public static Task<EventArg> gameEnd(this CardEngine game, Player[] winners)
        {
            return game.doEvent<GameEndEventDefine>(async arg =>
            {
                game.setProp(PROP_IS_END, true);
                game.setProp(PROP_WINNERS, arg.getVar<Player[]>(GameEndEventDefine.VAR_WINNERS) ?? new Player[0]);
                await runRuleLogics(game, GameRuleLogicType.GameEnd);
            }, (GameEndEventDefine.VAR_WINNERS, winners ?? new Player[0]));
        }
        /// <summary>
        /// Asks the player to choose one of the cards.
        /// </summary>
        public static async Task<Card> askSelect(this CardEngine game, Player player, Card[] cards, int count)
        {
            var arg = await SelectCardEventDefine.doEvent(game, player, cards, count);
            return arg?.getVar<Card>(SelectCardEventDefine.VAR_SELECTED);
        }
        /// <summary>
        /// Asks the player to choose one of the card defines.
        /// </summary>
        public static async Task<CardDefine> askSelect(this CardEngine game, Player player, CardDefine[] defines, int count)
        {
            var arg = await SelectCardDefineEventDefine.doEvent(game, player, defines, count);
            return arg?.getVar<CardDefine>(SelectCardDefineEventDefine.VAR_SELECTED);
        }
        public static Task<EventArg> Reveal(this CardEngine game, Card card, bool visible)
        {
            return game.doEvent<RevealEventDefine>(async arg =>
            {
                foreach (var player in game.players)
                    await card.setCardVisibleTo(game, player, visible);
            }, (RevealEventDefine.VAR_PLAYER, card?.owner), (RevealEventDefine.VAR_CARD, card), (RevealEventDefine.VAR_PLAY_ANIMATION, visible));
        }
        public static Task<EventArg> revealCardDefine(this CardEngine game, CardDefine define, Player player, bool invisibleForSelf, bool invisibleForOpponent)
        {
            return game.doEvent<RevealCardDefineEventDefine>(null, (RevealCardDefineEventDefine.VAR_PLAYER, player), (RevealCardDefineEventDefine.VAR_DEFINE, define),
                (RevealCardDefineEventDefine.VAR_INVISIBLE_FOR_SELF, invisibleForSelf), (RevealCardDefineEventDefine.VAR_INVISIBLE_FOR_OPPONENT, invisibleForOpponent));
        }
        /// <summary>
        /// A copy of the define the game may change.
        /// </summary>
        public static CardDefine cloneCardDefine(this CardEngine game, CardDefine define)
        {
            if (define == null)
                return null;
            var clone = define.Clone();
            clone.setProp(CardDefineHelper.PROP_EDITABLE, true);
            clone.setProp(CardDefineHelper.PROP_CLONE_SOURCE, define.getCloneSource() ?? define.getDefineRef());
            return clone;
        }
        /// <summary>
        /// One define joining the given ones: the first one's properties, the costs, attacks and
        /// lives added up, and every effect.
        /// </summary>
        public static CardDefine conjoinCardDefines(this CardEngine game, CardDefine[] defines)
        {
            defines = defines?.Where(d => d != null).ToArray();
            if (defines == null || defines.Length == 0)
                return null;
            var result = cloneCardDefine(game, defines[0]);
            foreach (var prop in new[] { CardDefineHelper.PROP_COST, CardDefineHelper.PROP_ATTACK, CardDefineHelper.PROP_LIFE })
                result.setProp(prop, defines.Sum(d => d.getProp<int>(prop)));
            result.setKeywords(defines.SelectMany(d => d.getKeywords()).Distinct().ToArray());
            result.setTags(defines.SelectMany(d => d.getTags()).Distinct().ToArray());
            result.setEffects(defines.SelectMany(d => d.Clone().getEffects()));
            result.setProp(CardDefineHelper.PROP_CONJOINED_CARDS, defines.Select(d => d.getCloneSource() ?? d.getDefineRef()).ToArray());
            return result;
        }
        /// <summary>
        /// Runs the game rule logics of the card pools of that type.
        /// </summary>
        static async Task runRuleLogics(CardEngine game, GameRuleLogicType type, Player player = null)
        {
            foreach (var logic in (game.getProp(PROP_RULE_LOGICS) as GeneratedRuleLogic[] ?? new GeneratedRuleLogic[0]).OfType<GeneratedRuleGameLogic>())
            {
                if (logic.logicType == type)
                    await logic.run(game, null, player);
            }
        }

        /// <summary>
        /// The time of a turn, started when the turn starts.
        /// </summary>
        class TurnTimer : ITimer
        {
            public TurnTimer(float time)
            {
                this.time = time;
            }
            public float time { get; }
            public float remainedTime => Math.Max(0, time - (float)_watch.Elapsed.TotalSeconds);
            readonly Stopwatch _watch = Stopwatch.StartNew();
        }
    }
}
