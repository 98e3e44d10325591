using System;
using System.Collections;
using TouhouCardEngine;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Moves one card from startPosition toward the pile to; MoveCardAnim picks the subclass by the
    /// target pile. startUpdate plays when the move starts, logicUpdate after the engine moved the
    /// card.
    /// </summary>
    public abstract class CardMoveAnim
    {
        protected CardDescriptor _card;
        protected Vector3 _startPosition;
        protected Pile _from;
        protected Pile _to;
        protected bool _visible;

        protected CardMoveAnim(CardDescriptor card, Vector3 startPosition, Pile from, Pile to, bool visible)
        {
            _card = card;
            _startPosition = startPosition;
            _from = from;
            _to = to;
            _visible = visible;
        }

        public virtual IEnumerator startUpdate(BattleTableManager table, float deltaTime)
        {
            throw new NotImplementedException();
        }

        public virtual IEnumerator logicUpdate(BattleTableManager table, float deltaTime)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Table position of the moving card now.
        /// </summary>
        public virtual Vector3 getCurrentPosition(BattleTableManager table)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Move into a deck or a grave.
    /// </summary>
    public class MoveToDeckAnim : CardMoveAnim
    {
        private float _cardHeight;

        public MoveToDeckAnim(CardDescriptor card, Vector3 startPosition, Pile from, Pile to, float cardHeight, bool visible)
            : base(card, startPosition, from, to, visible)
        {
            _cardHeight = cardHeight;
        }
    }

    /// <summary>
    /// Move into the hand at position.
    /// </summary>
    public class MoveToHandAnim : CardMoveAnim
    {
        private int _position;

        public MoveToHandAnim(CardDescriptor card, Vector3 startPosition, Pile from, Pile to, int position, bool visible)
            : base(card, startPosition, from, to, visible)
        {
            _position = position;
        }
    }

    /// <summary>
    /// Move onto the field at position; enterFieldSoundPlayed tells that the group already played
    /// its enter sound.
    /// </summary>
    public class MoveToFieldAnim : CardMoveAnim
    {
        private int _position;
        private float _cardHeight;
        private bool _enterFieldSoundPlayed;

        public MoveToFieldAnim(CardDescriptor card, Vector3 startPosition, Pile from, Pile to, int position, float cardHeight, bool visible, bool enterFieldSoundPlayed)
            : base(card, startPosition, from, to, visible)
        {
            _position = position;
            _cardHeight = cardHeight;
            _enterFieldSoundPlayed = enterFieldSoundPlayed;
        }
    }

    /// <summary>
    /// Move into the head slots (secrets) at position.
    /// </summary>
    public class MoveToHeadAnim : CardMoveAnim
    {
        private int _position;

        public MoveToHeadAnim(CardDescriptor card, Vector3 startPosition, Pile from, Pile to, int position, bool visible)
            : base(card, startPosition, from, to, visible)
        {
            _position = position;
        }
    }

    /// <summary>
    /// Move into the item (weapon) slot.
    /// </summary>
    public class MoveToItemAnim : CardMoveAnim
    {
        public MoveToItemAnim(CardDescriptor card, Vector3 startPosition, Pile from, Pile to, bool visible)
            : base(card, startPosition, from, to, visible)
        {
        }
    }

    /// <summary>
    /// Move into a pile that has no view on the table.
    /// </summary>
    public class MoveToNullAnim : CardMoveAnim
    {
        public MoveToNullAnim(CardDescriptor card, Vector3 startPosition, Pile from, Pile to, bool visible)
            : base(card, startPosition, from, to, visible)
        {
        }
    }
}
