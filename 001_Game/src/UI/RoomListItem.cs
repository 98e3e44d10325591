/*
 * One row of a room list. update copies view data into the row's widgets. The row's two button
 * clicks are re-raised as events that carry this row, so the owner can tell which room was chosen.
 */
using System;
using BJSYGameCore.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class RoomListItem : UIObject
    {
        [SerializeField] private Button _itemButton;
        [SerializeField] private Button _joinButton;
        [SerializeField] private Text _roomNameText;
        [SerializeField] private GameObject _lockedIcon;
        [SerializeField] private GameObject _homebrewIcon;

        public event Action<RoomListItem> onItemClicked;
        public event Action<RoomListItem> onJoinButtonClicked;

        /// <summary>
        /// When canJoin is false the join button is disabled, but the row's own item button stays
        /// clickable.
        /// </summary>
        public void update(RoomItemViewData viewData)
        {
            _roomNameText.text = viewData.roomName;
            _joinButton.interactable = viewData.canJoin;
            _lockedIcon.SetActive(viewData.locked);
            _homebrewIcon.SetActive(viewData.homebrew);
        }
        
        /// <summary>
        /// Both button listeners are added once here and never removed, so the events can fire only
        /// after Awake has run.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _itemButton.onClick.AddListener(onItemClickedCallback);
            _joinButton.onClick.AddListener(onJoinButtonClickedCallback);
        }

        private void onItemClickedCallback()
        {
            onItemClicked?.Invoke(this);
        }

        private void onJoinButtonClickedCallback()
        {
            onJoinButtonClicked?.Invoke(this);
        }
    }
}
