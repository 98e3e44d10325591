using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// One row of a deck's card list: the card's name, image, cost and count. Pointer and drag
    /// events come from CardViewDeckCardListItem.
    /// </summary>
    public class DeckCardListItem : CardViewDeckCardListItem
    {
        [SerializeField]
        private Text _costText;

        public void updateView(DeckCardViewData viewData)
        {
            updateView(viewData.name, viewData.image, viewData.count);
            _costText.text = viewData.cost;
        }
    }
}
