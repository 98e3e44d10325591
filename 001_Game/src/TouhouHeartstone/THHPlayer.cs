using System;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The game's rules about players: their piles, gems and fatigue, and the commands a player
    /// gives. Also callable as extension methods.
    /// </summary>
    public static class THHPlayer
    {
        #region Piles
        public static Pile getHand(this Player player)
        {
            return player.getPile("Hand");
        }
        public static Pile getDeck(this Player player)
        {
            return player.getPile("Deck");
        }
        public static Pile getGrave(this Player player)
        {
            return player.getPile("Grave");
        }
        public static Pile getField(this Player player)
        {
            return player.getPile("Field");
        }
        /// <summary>
        /// The pile of delayed cards.
        /// </summary>
        public static Pile getHead(this Player player)
        {
            return player.getPile("Head");
        }
        /// <summary>
        /// The starting hand, before the replacement.
        /// </summary>
        public static Pile getInit(this Player player)
        {
            return player.getPile("Init");
        }
        /// <summary>
        /// The pile cards wait in for a while.
        /// </summary>
        public static Pile getWarp(this Player player)
        {
            return player.getPile("Warp");
        }
        /// <summary>
        /// The card in the player's pile "Master", or null.
        /// </summary>
        public static Card getMaster(this Player player)
        {
            return player.getPile("Master")?.FirstOrDefault();
        }
        public static Card getSkill(this Player player)
        {
            return player.getPile("Skill")?.FirstOrDefault();
        }
        public static Card getItem(this Player player)
        {
            return player.getPile("Item")?.FirstOrDefault();
        }
        /// <summary>
        /// Removes a pile made during the game from the player; the built-in piles stay.
        /// </summary>
        public static bool removePlayerPile(this Player player, CardEngine game, Pile pile)
        {
            if (pile == null || pile.owner != player || BUILTIN_PILES.Contains(pile.name) || pile.count > 0)
                return false;
            return player.removePile(pile);
        }
        static readonly string[] BUILTIN_PILES = { "Master", "Skill", "Item", "Init", "Hand", "Deck", "Field", "Grave", "Head", "Warp" };
        /// <summary>
        /// The defines of the deck the player started with.
        /// </summary>
        public static CardDefine[] getStartDeck(this Player player)
        {
            return player.getProp(PROP_START_DECK) as CardDefine[] ?? new CardDefine[0];
        }
        #endregion

        #region Gems, fatigue and turns
        internal const string PROP_START_DECK = "startDeck";
        internal const string PROP_GEM = "gem";
        internal const string PROP_MAX_GEM = "maxGem";
        internal const string PROP_FATIGUE = "fatigue";
        internal const string PROP_TURN_COUNT = "turnCount";
        static int getInt(Player player, string propName) => player.getProp(propName) is int value ? value : 0;
        public static int getGem(this Player player)
        {
            return getInt(player, PROP_GEM);
        }
        public static Task<EventArg> setGem(this Player player, CardEngine game, int value)
        {
            return game.doEvent<SetGemEventDefine>(arg =>
            {
                player.setProp(game, PROP_GEM, Math.Max(0, arg.getVar<int>(SetGemEventDefine.VAR_VALUE)));
                return Task.CompletedTask;
            }, (SetGemEventDefine.VAR_PLAYER, player), (SetGemEventDefine.VAR_VALUE, value));
        }
        public static int getMaxGem(this Player player)
        {
            return getInt(player, PROP_MAX_GEM);
        }
        public static Task<EventArg> setMaxGem(this Player player, CardEngine game, int value)
        {
            return game.doEvent<SetMaxGemEventDefine>(arg =>
            {
                player.setProp(game, PROP_MAX_GEM, Math.Clamp(arg.getVar<int>(SetMaxGemEventDefine.VAR_VALUE), 0, THHGame.MAX_GEM));
                return Task.CompletedTask;
            }, (SetMaxGemEventDefine.VAR_PLAYER, player), (SetMaxGemEventDefine.VAR_VALUE, value));
        }
        public static int getFatigue(this Player player)
        {
            return getInt(player, PROP_FATIGUE);
        }
        public static void setFatigue(this Player player, CardEngine game, int value)
        {
            player.setProp(game, PROP_FATIGUE, value);
        }
        /// <summary>
        /// Raises the player's fatigue by one and deals it as damage to the player's master.
        /// </summary>
        public static Task<EventArg> fatigue(this Player player, CardEngine game)
        {
            return game.doEvent<FatigueEventDefine>(async arg =>
            {
                setFatigue(player, game, arg.getVar<int>(FatigueEventDefine.VAR_DAMAGE));
                var master = player.getMaster();
                if (master != null)
                    await new[] { master }.damage(game, null, arg.getVar<int>(FatigueEventDefine.VAR_DAMAGE));
            }, (FatigueEventDefine.VAR_PLAYER, player), (FatigueEventDefine.VAR_DAMAGE, getFatigue(player) + 1));
        }
        /// <summary>
        /// How many turns the player has had.
        /// </summary>
        public static int getTurnCount(this Player player)
        {
            return getInt(player, PROP_TURN_COUNT);
        }
        /// <summary>
        /// The damage of a spell: its base damage plus the spell damage of the player's master and
        /// field.
        /// </summary>
        public static int getSpellDamage(this Player player, CardEngine game, int baseDamage, Card spellCard = null)
        {
            var cards = player.getField().Concat(new[] { player.getMaster(), player.getItem() }).Where(c => c != null);
            return baseDamage + cards.Sum(c => c.getSpellDamage(game));
        }
        #endregion

        #region Actions
        /// <summary>
        /// Draws the top card of the deck; a full hand burns it instead. An empty deck deals
        /// fatigue instead, with no draw nor burn event.
        /// </summary>
        public static Task draw(this Player player, CardEngine game, out EventArg drawEvent, out EventArg burnEvent)
        {
            var card = player.getDeck()?.LastOrDefault();
            if (card == null)
            {
                drawEvent = null;
                burnEvent = null;
                return fatigue(player, game);
            }
            return draw(player, game, card, out drawEvent, out burnEvent);
        }
        /// <summary>
        /// Draws that card of the deck; a full hand burns it instead. A drawn autocast spell casts
        /// itself and another card is drawn.
        /// </summary>
        public static Task draw(this Player player, CardEngine game, Card card, out EventArg drawEvent, out EventArg burnEvent)
        {
            drawEvent = null;
            burnEvent = null;
            if (card == null)
                return Task.CompletedTask;
            var hand = player.getHand();
            if (hand.isFull)
            {
                burnEvent = game.createEvent<BurnEventDefine>((BurnEventDefine.VAR_PLAYER, player), (BurnEventDefine.VAR_CARD, card));
                return game.doEvent(burnEvent, async arg =>
                {
                    var burnt = arg.getVar<Card>(BurnEventDefine.VAR_CARD);
                    await burnt.moveCardFromPileToPile(game, burnt.pile, player.getGrave());
                });
            }
            drawEvent = game.createEvent<DrawEventDefine>((DrawEventDefine.VAR_PLAYER, player), (DrawEventDefine.VAR_CARD, card));
            return game.doEvent(drawEvent, async arg =>
            {
                var drawn = arg.getVar<Card>(DrawEventDefine.VAR_CARD);
                await drawn.moveCardFromPileToPile(game, drawn.pile, hand);
                // An autocast spell casts itself once drawn, and its player draws another card.
                if (drawn.pile == hand && drawn.isSpell() && drawn.hasKeyword(game, "autocast"))
                {
                    await drawn.moveCardFromPileToPile(game, hand, player.getWarp());
                    await drawn.triggerActiveEffect(game, new Card[0]);
                    if (drawn.pile == player.getWarp())
                        await drawn.moveCardFromPileToPile(game, drawn.pile, player.getGrave());
                    await draw(player, game, out _, out _);
                }
            });
        }
        /// <summary>
        /// Creates a card of the define and puts it into the player's field at the position (the
        /// end for -1), unless the field is full.
        /// </summary>
        public static Task<EventArg> createToken(this Player player, CardEngine game, CardDefine define, int position)
        {
            if (define == null || player.getField().isFull)
                return Task.FromResult<EventArg>(null);
            var card = game.createCard(define);
            return game.doEvent<EnterFieldEventDefine>(async arg =>
            {
                await card.moveCardFromPileToPile(game, null, player.getField(), arg.getVar<int>(EnterFieldEventDefine.VAR_POSITION));
            }, (EnterFieldEventDefine.VAR_PLAYER, player), (EnterFieldEventDefine.VAR_CARD, card), (EnterFieldEventDefine.VAR_POSITION, position));
        }
        /// <summary>
        /// Puts the item card into the player's item slot; the item there before is destroyed.
        /// </summary>
        public static Task<EventArg> equip(this Player player, CardEngine game, Pile fromPile, Card card)
        {
            return game.doEvent<EquipItemEventDefine>(async arg =>
            {
                var old = player.getItem();
                if (old != null)
                {
                    await old.moveCardFromPileToPile(game, old.pile, player.getGrave());
                    await old.triggerDeathRattles(game);
                }
                await card.moveCardFromPileToPile(game, fromPile, player.getPile("Item"));
            }, (EquipItemEventDefine.VAR_PLAYER, player), (EquipItemEventDefine.VAR_CARD, card));
        }
        /// <summary>
        /// Puts a trap or mission card into the player's delay area, unless it is full or holds a
        /// card of the same define.
        /// </summary>
        public static Task<EventArg> tryEnterHead(this Player player, CardEngine game, Pile fromPile, Card card)
        {
            var head = player.getHead();
            if (card == null || head.isFull || head.Any(c => c.define == card.define))
                return Task.FromResult<EventArg>(null);
            return card.moveCardFromPileToPile(game, fromPile, head);
        }
        /// <summary>
        /// Reveals the top card of each player's deck that passes the filter and compares them:
        /// the player wins with the higher cost.
        /// </summary>
        public static async Task<EventArg> revealDuel(this Player player, CardEngine game, Func<Card, Task<bool>> filter)
        {
            async Task<Card> find(Player p)
            {
                foreach (var card in (p?.getDeck() ?? Enumerable.Empty<Card>()).Reverse().ToArray())
                {
                    if (filter == null || await filter(card))
                        return card;
                }
                return null;
            }
            var self = await find(player);
            var opponent = await find(game.getOpponent(player));
            bool win = self != null && (opponent == null || self.getCost(game) > opponent.getCost(game));
            return await game.doEvent<RevealDuelEventDefine>(async arg =>
            {
                foreach (var card in new[] { self, opponent }.Where(c => c != null))
                    await game.Reveal(card, true);
            }, (RevealDuelEventDefine.VAR_PLAYER, player), (RevealDuelEventDefine.VAR_SELF_CARD, self),
            (RevealDuelEventDefine.VAR_OPPONENT_CARD, opponent), (RevealDuelEventDefine.VAR_WIN, win));
        }
        #endregion

        #region Commands
        /// <summary>
        /// Answers the starting hand replacement with the cards to replace.
        /// </summary>
        public static Task cmdInitReplace(this Player player, CardEngine game, params Card[] cards)
        {
            return game.answers.answer(player.id, new InitReplaceResponse() { cardsId = (cards ?? new Card[0]).Select(c => c.id).ToArray() });
        }
        public static Task cmdUse(this Player player, CardEngine game, Card card, int position = 0, params Card[] targets)
        {
            return game.answers.answer(player.id, new UseResponse()
            {
                cardId = card?.id ?? 0,
                position = position,
                targetsId = (targets ?? new Card[0]).Select(t => t?.id ?? 0).ToArray(),
            });
        }
        public static Task cmdAttack(this Player player, CardEngine game, Card card, Card target)
        {
            return game.answers.answer(player.id, new AttackResponse() { cardId = card?.id ?? 0, targetId = target?.id ?? 0 });
        }
        public static Task cmdTurnEnd(this Player player, CardEngine game)
        {
            return game.answers.answer(player.id, new TurnEndResponse());
        }
        #endregion
    }
}
