using System;
using System.Collections.Generic;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;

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
            throw new NotImplementedException();
        }

        public bool isVisibleTo(Player player)
        {
            throw new NotImplementedException();
        }

        public bool isSkill()
        {
            throw new NotImplementedException();
        }

        public int getCost()
        {
            throw new NotImplementedException();
        }

        public int getAttack()
        {
            throw new NotImplementedException();
        }

        public int getLife()
        {
            throw new NotImplementedException();
        }

        public int getCurrentLife()
        {
            throw new NotImplementedException();
        }

        public int getArmor()
        {
            throw new NotImplementedException();
        }

        public string[] getTags()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Buff> getBuffs()
        {
            throw new NotImplementedException();
        }

        public bool isUsed => throw new NotImplementedException();

        public bool isModifiedUnplayable => throw new NotImplementedException();

        public bool hasShield => throw new NotImplementedException();

        public bool isStealth => throw new NotImplementedException();

        public bool isFrozen => throw new NotImplementedException();

        public bool isTaunt => throw new NotImplementedException();

        public bool hasDeathRattle => throw new NotImplementedException();

        public bool isLethal => throw new NotImplementedException();

        public bool isDrain => throw new NotImplementedException();

        public bool isSilenced => throw new NotImplementedException();
    }
}
