using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.BattleTable
{
    /// <summary>
    /// Lets the player vote on the opponent's custom cards after a homebrew match. Raises a vote with
    /// the item's index and the accept button's click.
    /// </summary>
    public class CardRatingDialog : CardUIList<RatingCardItem>
    {
        [SerializeField]
        private Button _acceptButton;

        public event Action<int, bool> onItemVoteClick;

        public event Action onAccept;

        private void Awake()
        {
            autoBind();
            _acceptButton.onClick.AddListener(onAcceptButtonClickCallback);
        }

        public void autoBind()
        {
            _acceptButton = transform.Find("AcceptButton").GetComponent<Button>();
        }

        public void setActive(bool value)
        {
            base.gameObject.SetActive(value);
        }

        public RatingCardItem addChoice()
        {
            return add();
        }

        protected override void onItemAdded(RatingCardItem item)
        {
            item.onVoteClick += (i, vote) => onItemVoteClick?.Invoke(indexOf(i), vote);
        }

        private void onAcceptButtonClickCallback()
        {
            onAccept?.Invoke();
        }
    }
}
