using System.Collections;
using TouhouCardEngine;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Preview of a hand card entering the field at position while its targets are chosen: the hand
    /// card makes way for a servant in that slot, which glides in from where the card was dropped.
    /// </summary>
    public class HandToFieldAnim : TableAnimation
    {
        private CardDescriptor _card;
        private Vector3 _startPosition;
        private Pile _from;
        private Pile _to;
        private int _position;
        private bool _visible;

        public HandToFieldAnim(CardDescriptor card, Vector3 startPosition, Pile from, Pile to, int position, bool visible)
        {
            _card = card;
            _startPosition = startPosition;
            _from = from;
            _to = to;
            _position = position;
            _visible = visible;
        }

        protected override IEnumerator play(BattleTableManager table)
        {
            table.removeHand(_card.id);
            Servant servant = table.createServant(_card, _to.owner, _position);
            servant.positionLerp.transform.position = table.TableToWorldPosition(_startPosition);
            yield break;
        }
    }
}
