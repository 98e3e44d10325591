/*
 * Shows a list of card choices with confirm, skip and quit buttons, and turns the clicks into
 * plain C# events for other code. updateCards sizes the item list to the card count through
 * UIHelper.updateList, filling each item's PVECardChoice without awaiting it, while the other two
 * callbacks attach and detach the choice click handler. A choice click is reported as that item's
 * position in _cardList.
 */
namespace UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using BJSYGameCore.UI;
    using TouhouCardEngine;
    using Game;
using UIHelper = BJSYGameCore.UI.UIHelper;

    public class PVESelectCardPanel : MonoBehaviour
    {
        public event Action<int> onChoiceClicked;
        public event Action onConfirmClicked;
        public event Action onSkipClicked;
        public event Action onQuitClicked;

        [SerializeField] RectTransform _cardListRoot;
        [SerializeField] RectTransform _cardItemTemplate;
        [SerializeField] List<RectTransform> _cardList = new List<RectTransform>();
        [SerializeField] Button _confirmButton;
        [SerializeField] Button _skipButton;
        [SerializeField] Button _quitButton;
        
        public void updateCards(CardDefine[] cards, CardManager cardManager)
        {
            // The fill callback is async, so a card's display may finish after this call returns.
            UIHelper.updateList(_cardListRoot, _cardItemTemplate, _cardList, cards.Length, async (int i, RectTransform item) =>
            {
                var panel = item.GetComponent<PVECardChoice>();
                await panel.update(cards[i], cardManager);
            }, item =>
            {
                var panel = item.GetComponent<PVECardChoice>();
                panel.onClicked += onChoiceClickedCallback;
            }, item =>
            {
                var panel = item.GetComponent<PVECardChoice>();
                panel.onClicked -= onChoiceClickedCallback;
            }, false, false);
        }

        void Awake()
        {
            // Each button is optional; an unassigned one is skipped and its event never fires from
            // a click.
            if (_confirmButton) _confirmButton.onClick.AddListener(onConfirmButtonClickedCallback);
            if (_skipButton) _skipButton.onClick.AddListener(onSkipButtonClickedCallback);
            if (_quitButton) _quitButton.onClick.AddListener(onQuitButtonClickedCallback);
        }

        void onChoiceClickedCallback(PVECardChoice choice)
        {
            // The index is the item's position in _cardList, e.g. the third item gives 2; an item
            // not found there gives -1.
            onChoiceClicked?.Invoke(_cardList.IndexOf(choice.transform as RectTransform));
        }

        void onConfirmButtonClickedCallback()
        {
            onConfirmClicked?.Invoke();
        }

        void onSkipButtonClickedCallback()
        {
            onSkipClicked?.Invoke();
        }

        void onQuitButtonClickedCallback()
        {
            onQuitClicked?.Invoke();
        }
    }
}
