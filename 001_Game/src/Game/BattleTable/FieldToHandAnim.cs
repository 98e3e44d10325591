using System.Collections;
using TouhouCardEngine;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Takes a previewed servant back from the field to its place in the hand; the hand card glides
    /// back from where the servant stood.
    /// </summary>
    public class FieldToHandAnim : TableAnimation
    {
        private int _cardId;
        private Pile _from;
        private Pile _to;
        private int _position;

        public FieldToHandAnim(int cardId, Pile from, Pile to, int position)
        {
            _cardId = cardId;
            _from = from;
            _to = to;
            _position = position;
        }

        protected override IEnumerator play(BattleTableManager table)
        {
            if (!table.tryGetServant(_cardId, out Servant servant))
                yield break;
            Vector3 position = servant.positionLerp.transform.position;
            table.removeServant(_cardId);
            HandItem hand = table.createHand(table.getCardDescriptor(_cardId), _to.owner, _position);
            hand.card.positionLerp.transform.position = position;
        }
    }
}
