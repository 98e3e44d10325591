using System.Collections.Generic;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;

namespace Game.BattleTable
{
    /// <summary>
    /// The view state of one card: what the table shows of it, taken from card data (usually a
    /// snapshot), so the display can lag behind the engine while animations play. Update takes a
    /// newer state into the same object.
    /// </summary>
    public class CardDescriptor
    {
        private CardEngine _game;

        public CardDescriptor(CardEngine game, ICardData card)
        {
            Update(game, card);
        }

        public void Update(CardEngine game, ICardData card)
        {
            _game = game;
            this.card = card;
        }

        /// <summary>
        /// The card data this state was taken from.
        /// </summary>
        public ICardData card { get; private set; }

        public int id => card.id;

        public CardDefine define => card.define;

        public Player getOwner()
        {
            return card.owner;
        }

        /// <summary>
        /// The card's visibility, for a snapshot that of the card it was taken from.
        /// </summary>
        public bool isVisibleTo(Player player)
        {
            Card live = card as Card ?? (card as CardSnapshot)?.card;
            return live != null && live.isCardVisibleTo(player);
        }

        public bool isSkill()
        {
            return card.isSkill();
        }

        public int getCost()
        {
            return card.getCost(_game);
        }

        public int getAttack()
        {
            return card.getAttack(_game);
        }

        public int getLife()
        {
            return card.getLife(_game);
        }

        public int getCurrentLife()
        {
            return card.getCurrentLife(_game);
        }

        public int getArmor()
        {
            return card.getArmor(_game);
        }

        public string[] getTags()
        {
            return card.getTags(_game);
        }

        public IEnumerable<Buff> getBuffs()
        {
            return (card as Card)?.getBuffs() ?? (card as CardSnapshot)?.getBuffs() ?? new Buff[0];
        }

        /// <summary>
        /// Used this turn (a skill).
        /// </summary>
        public bool isUsed => card.getProp<bool>(_game, THHCard.PROP_IS_USED);

        /// <summary>
        /// Made unplayable by a change of its keywords; an unplayable define shows no cost instead.
        /// </summary>
        public bool isModifiedUnplayable => card.hasKeyword(_game, "unplayable");

        public bool hasShield => card.getProp<bool>(_game, THHCard.PROP_HAS_SHIELD);

        public bool isStealth => card.getProp<bool>(_game, THHCard.PROP_HAS_STEALTH);

        public bool isFrozen => card.getProp<bool>(_game, THHCard.PROP_IS_FROZEN);

        public bool isTaunt => card.hasKeyword(_game, "taunt");

        public bool hasDeathRattle => card.hasDeathRattle(_game);

        public bool isLethal => card.hasKeyword(_game, "poisonous");

        public bool isDrain => card.hasKeyword(_game, "drain");

        public bool isSilenced => card.isSilenced(_game);
    }
}
