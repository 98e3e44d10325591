using System.Threading.Tasks;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The game's rules about putting cards in piles. Also callable as extension methods.
    /// </summary>
    public static class THHPile
    {
        /// <summary>
        /// Puts the card on top of the pile.
        /// </summary>
        public static Task<EventArg> add(this Pile pile, CardEngine game, Card card)
        {
            return card.moveCardFromPileToPile(game, card.pile, pile);
        }
        public static Task<EventArg> insert(this Pile pile, CardEngine game, Card card, int position)
        {
            return card.moveCardFromPileToPile(game, card.pile, pile, position);
        }
    }
}
