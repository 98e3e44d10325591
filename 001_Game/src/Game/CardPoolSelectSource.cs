using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine.Shared;

namespace Game
{
    /// <summary>
    /// What a card-pool selection dialog chooses from and what it does with the choice: the pools
    /// offered, the pools selected so far, and Confirm, which applies the selection and answers
    /// whether the dialog may close.
    /// </summary>
    public abstract class CardPoolSelectSource
    {
        public string title;
        private List<ICardPoolReference> _allCardPools;
        protected List<ICardPoolReference> _selectedCardPools = new List<ICardPoolReference>();

        public CardPoolSelectSource(IEnumerable<ICardPoolReference> cardPools)
        {
            _allCardPools = cardPools.ToList();
        }

        public ICardPoolReference[] getAllCardPools()
        {
            return _allCardPools.ToArray();
        }

        public ICardPoolReference[] getSelectedCardPools()
        {
            return _selectedCardPools.ToArray();
        }

        public void select(ICardPoolReference cardPool)
        {
            if (!_selectedCardPools.Contains(cardPool))
            {
                _selectedCardPools.Add(cardPool);
            }
        }

        public void deselect(ICardPoolReference cardPool)
        {
            _selectedCardPools.Remove(cardPool);
        }

        public abstract bool Confirm();
    }
}
