using System.Collections;
using TouhouCardEngine;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Moves one card from startPosition toward the pile to; MoveCardAnim picks the subclass by the
    /// target pile. startUpdate plays when the move starts: the card leaves its view in the source
    /// pile for a moving card where it was. logicUpdate plays after the engine moved the card: the
    /// card takes its view in the target pile, which glides in from the moving card, or the moving
    /// card flies to a pile without views and goes.
    /// </summary>
    public abstract class CardMoveAnim
    {
        protected CardDescriptor _card;
        protected Vector3 _startPosition;
        protected Pile _from;
        protected Pile _to;
        protected bool _visible;
        protected TableCard _movingCard;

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
            takeOut(table);
            yield break;
        }

        public virtual IEnumerator logicUpdate(BattleTableManager table, float deltaTime)
        {
            takeOut(table);
            Transform view = createView(table);
            if (view)
            {
                if (_movingCard)
                    view.position = _movingCard.positionLerp.transform.position;
                table.removeMovingCard(_card.id);
                float end = Time.time + duration(table.cardShowCurve);
                while (Time.time < end)
                    yield return null;
                yield break;
            }
            Transform target = getTarget(table);
            if (target && _movingCard)
            {
                Vector3 from = _movingCard.transform.position;
                float start = Time.time;
                AnimationCurve curve = table.toDeckCurveStart;
                while (_movingCard)
                {
                    float time = Time.time - start;
                    _movingCard.transform.position = Vector3.Lerp(from, target.position, curve.Evaluate(time));
                    if (time >= duration(curve))
                        break;
                    yield return null;
                }
            }
            table.removeMovingCard(_card.id);
        }

        /// <summary>
        /// Table position of the moving card now.
        /// </summary>
        public virtual Vector3 getCurrentPosition(BattleTableManager table)
        {
            if (_movingCard)
                return table.WorldToTablePosition(_movingCard.transform.position);
            return _startPosition;
        }

        /// <summary>
        /// Height of the moving card, -1 to keep the template's.
        /// </summary>
        protected virtual float height => -1;

        /// <summary>
        /// Makes or finds the card's view in the target pile and returns the transform that glides to
        /// its place; null for a pile without views.
        /// </summary>
        protected virtual Transform createView(BattleTableManager table)
        {
            return null;
        }

        /// <summary>
        /// Where the moving card flies to before it goes, when the target pile has no views.
        /// </summary>
        protected virtual Transform getTarget(BattleTableManager table)
        {
            return null;
        }

        /// <summary>
        /// Removes the card's view in the source pile and puts a moving card at the start position,
        /// unless one moves already (an earlier move of the same card has not ended).
        /// </summary>
        private void takeOut(BattleTableManager table)
        {
            if (_movingCard || table.tryGetMovingCard(_card.id, out _movingCard))
                return;
            switch (_from?.name)
            {
                case "Hand":
                    table.removeHand(_card.id);
                    break;
                case "Field":
                    table.removeServant(_card.id);
                    break;
                case "Item":
                    table.removeItem(_card.id);
                    break;
                case "Head":
                    table.removeSecret(_card.id);
                    break;
                case "Deck":
                    table.removeCardFromDeck(_card.id);
                    break;
                case "Grave":
                    table.removeCardFromGrave(_card.id);
                    break;
            }
            _movingCard = table.createMovingCard(_card, _startPosition, height);
            _movingCard.setFaceup(_visible, true);
        }

        private static float duration(AnimationCurve curve)
        {
            return curve.length > 0 ? curve[curve.length - 1].time : 0;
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

        protected override float height => _cardHeight;

        protected override Transform getTarget(BattleTableManager table)
        {
            return table.getDeckUI(_to).HoverTransform;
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

        protected override Transform createView(BattleTableManager table)
        {
            if (!table.tryGetHand(_card.id, out HandItem hand))
                hand = table.createHand(_card, _to.owner, _position);
            return hand.card.positionLerp.transform;
        }
    }

    /// <summary>
    /// Move onto the field at position; enterFieldSoundPlayed tells that the group already played
    /// its enter sound. A servant already shown for the card (the preview while its targets were
    /// chosen) is kept and updated.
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

        protected override float height => _cardHeight;

        protected override Transform createView(BattleTableManager table)
        {
            if (table.tryGetServant(_card.id, out Servant servant))
                table.setServant(servant, _card);
            else
                servant = table.createServant(_card, _to.owner, _position);
            if (!_enterFieldSoundPlayed)
            {
                _enterFieldSoundPlayed = true;
                _ = table.playCustomSound(_card.define, "OnEnter");
            }
            return servant.positionLerp.transform;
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

        protected override Transform createView(BattleTableManager table)
        {
            if (!table.tryGetSecret(_card.id, out Secret secret))
                secret = table.createSecret(_card, _to.owner);
            return secret.positionLerp.transform;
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

        protected override Transform createView(BattleTableManager table)
        {
            Item item = table.getItem(_to);
            table.setItem(item, _card);
            return item.positionLerp.transform;
        }
    }

    /// <summary>
    /// Move into a pile that has no view on the table: the moving card goes where it is.
    /// </summary>
    public class MoveToNullAnim : CardMoveAnim
    {
        public MoveToNullAnim(CardDescriptor card, Vector3 startPosition, Pile from, Pile to, bool visible)
            : base(card, startPosition, from, to, visible)
        {
        }
    }
}
