/*
 * Shows a workshop card pool by reusing a DeckListItem for the shared fields and filling in the
 * number, rating and author text itself. Clicks on the inner deck item are raised again as this
 * item's onClick.
 */
using System;
using TMPro;
using UnityEngine;

namespace UI
{
    public class WorkshopCardPoolItem : MonoBehaviour
    {
        public event Action<WorkshopCardPoolItem> onClick;
        public DeckListItem _deckListItem;
        public GameObject _numberTextObj;
        public TextMeshProUGUI _numberText;
        public TextMeshProUGUI _ratingText;
        public TextMeshProUGUI _authorText;

        public void updateView(WorkshopCardPoolItemViewData viewData)
        {
            // Name editing is always off and the mode is always Default here, whatever the pool
            // data holds.
            var subViewData = new DeckListItemViewData
            {
                hasPrivatePools = viewData.hasPrivatePools,
                canEditName = false, // 总是false
                name = viewData.name,
                image = viewData.image,
                isError = viewData.isError,
                isWaiting = viewData.isWaiting,
                isWarning = viewData.isWarning,
                mode = DeckListItem.Mode.Default
            };
            _deckListItem.updateView(subViewData);
            // Only the number's visibility follows numberVisible; its text is set either way.
            _numberTextObj.SetActive(viewData.numberVisible);
            _numberText.text = viewData.number.ToString();
            _ratingText.text = viewData.rating.ToString();
            _authorText.text = viewData.author;
        }
        private void Awake()
        {
            _deckListItem.onClick += (DeckListItem item) =>
            {
                onClick?.Invoke(this);
            };
        }
    }
}
