/*
 * Builds its choices on CardUIList, copying the template for each addChoice, and maps a TableCard
 * back to its choice's index. The hide button only raises onHideButtonClicked, while setting
 * isShowing toggles the choices but leaves the dialog itself active.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.BattleTable
{
    /// <summary>
    /// Offers cards to choose one from. The hide button lets the player look at the table while the
    /// choice stays open.
    /// </summary>
    public class DiscoverDialog : CardUIList<DiscoverItem>
    {
        [SerializeField]
        private TextMeshProUGUI _titleText;

        [SerializeField]
        private Button _hideButton;

        [SerializeField]
        private TextMeshProUGUI _hideButtonText;

        private bool _isShowing = true;

        public event Action onHideButtonClicked;

        private void Awake()
        {
            // autoBind must run before AddListener, because it replaces the serialized fields with
            // the children Title, HideButton and HideButton/Text, and throws if one is missing.
            autoBind();
            _hideButton.onClick.AddListener(onHideButtonClickCallback);
        }

        public void autoBind()
        {
            _titleText = transform.Find("Title").GetComponent<TextMeshProUGUI>();
            _hideButton = transform.Find("HideButton").GetComponent<Button>();
            _hideButtonText = transform.Find("HideButton/Text").GetComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// False while the choices are hidden.
        /// </summary>
        public bool isShowing
        {
            get { return _isShowing; }
            set
            {
                _isShowing = value;
                // Only the choices already in the list are toggled; add always activates a new
                // choice, whatever the flag holds.
                foreach (DiscoverItem item in _items)
                    item.gameObject.SetActive(value);
            }
        }

        public void setActive(bool value)
        {
            base.gameObject.SetActive(value);
        }

        public void setTitleText(string text)
        {
            _titleText.text = text;
        }

        public void setHideButtonText(string text)
        {
            _hideButtonText.text = text;
        }

        public void clearChoices()
        {
            clear();
        }

        public DiscoverItem addChoice()
        {
            return add();
        }

        public TableCard getCard(int index)
        {
            // An index outside the list throws from the list lookup.
            return getItem(index).card;
        }

        public int indexOf(TableCard card)
        {
            // Returns the first choice holding this exact card, or -1 when none does.
            return _items.FindIndex(item => item.card == card);
        }

        private void onHideButtonClickCallback()
        {
            onHideButtonClicked?.Invoke();
        }
    }
}
