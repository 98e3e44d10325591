using System;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// An opponent's custom card in the rating dialog, with its vote and an "already rated" mark.
    /// </summary>
    public class RatingCardItem : CardUIItem
    {
        [SerializeField]
        private GameObject _alreadyRatedObj;

        protected override void Awake()
        {
            base.Awake();
            autoBind();
        }

        public void autoBind()
        {
            _alreadyRatedObj = transform.Find("AlreadyRated").gameObject;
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
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shows the card as not voted.
        /// </summary>
        public void cancelRating()
        {
            throw new NotImplementedException();
        }
    }
}
