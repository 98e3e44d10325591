using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.BattleTable
{
    /// <summary>
    /// An opponent's custom card in the rating dialog, with its vote buttons, the mark of the vote
    /// given on each, and an "already rated" mark.
    /// </summary>
    public class RatingCardItem : CardUIItem
    {
        [SerializeField]
        private GameObject _alreadyRatedObj;

        [SerializeField]
        private Button _upButton;

        [SerializeField]
        private Button _downButton;

        [SerializeField]
        private GameObject _upMarkObj;

        [SerializeField]
        private GameObject _downMarkObj;

        /// <summary>
        /// A vote button was clicked: true for up, false for down.
        /// </summary>
        public event Action<RatingCardItem, bool> onVoteClick;

        protected override void Awake()
        {
            base.Awake();
            autoBind();
            _upButton.onClick.AddListener(() => onVoteClick?.Invoke(this, true));
            _downButton.onClick.AddListener(() => onVoteClick?.Invoke(this, false));
        }

        public void autoBind()
        {
            _alreadyRatedObj = transform.Find("AlreadyRated").gameObject;
            _upButton = transform.Find("UpButton").GetComponent<Button>();
            _downButton = transform.Find("DownButton").GetComponent<Button>();
            _upMarkObj = transform.Find("UpButton/Mark").gameObject;
            _downMarkObj = transform.Find("DownButton/Mark").gameObject;
        }

        public void setAlreadyRated(bool value)
        {
            _alreadyRatedObj.SetActive(value);
        }

        /// <summary>
        /// Shows the vote given: true for up, false for down.
        /// </summary>
        public void setRating(bool vote)
        {
            _upMarkObj.SetActive(vote);
            _downMarkObj.SetActive(!vote);
        }

        /// <summary>
        /// Shows the card as not voted.
        /// </summary>
        public void cancelRating()
        {
            _upMarkObj.SetActive(false);
            _downMarkObj.SetActive(false);
        }
    }
}
