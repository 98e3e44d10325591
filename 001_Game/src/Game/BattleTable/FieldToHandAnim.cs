using TouhouCardEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Takes a previewed servant back from the field to its place in the hand.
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
    }
}
