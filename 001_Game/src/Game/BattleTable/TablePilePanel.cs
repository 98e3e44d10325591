/*
 * Binds its title text and close button by child name in Awake, forwards the close click as
 * onCloseButtonClicked, and wraps the base list's clear, add and item lookup so callers work with
 * piles in terms of TableCard.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.BattleTable
{
    /// <summary>
    /// Lists the cards of a deck or a grave, under a title, with a close button.
    /// </summary>
    public class TablePilePanel : CardUIList<PilePanelItem>
    {
        [SerializeField]
        private TextMeshProUGUI _titleText;

        [SerializeField]
        private Button _closeButton;

        public event Action onCloseButtonClicked;

        private void Awake()
        {
            // Binding has to come before AddListener, which reads _closeButton; the children found
            // here overwrite any values set in the inspector.
            autoBind();
            _closeButton.onClick.AddListener(onCloseButtonClickCallback);
        }

        public void autoBind()
        {
            _titleText = transform.Find("Title").GetComponent<TextMeshProUGUI>();
            _closeButton = transform.Find("CloseButton").GetComponent<Button>();
        }

        public void setActive(bool value)
        {
            base.gameObject.SetActive(value);
        }

        public void setTitleText(string text)
        {
            _titleText.text = text;
        }

        public void clearCards()
        {
            clear();
        }

        public PilePanelItem addCard()
        {
            return add();
        }

        public TableCard getCard(int index)
        {
            return getItem(index).card;
        }

        public int indexOf(TableCard card)
        {
            // Compares each item's card with ==, and the first match wins; List.FindIndex returns
            // -1 when no item holds the card.
            return _items.FindIndex(item => item.card == card);
        }

        private void onCloseButtonClickCallback()
        {
            onCloseButtonClicked?.Invoke();
        }
    }
}
