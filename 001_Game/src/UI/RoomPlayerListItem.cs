/*
 * One player row in the room. update draws the name, character, load state, readiness and button
 * states from a view record, and SetProgress drives the load bar. The three button clicks are
 * raised as events that carry this row, so the parent list can map it to an index.
 */
using System;
using BJSYGameCore.UI;
using Game;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class RoomPlayerListItem : UIObject
    {
        public enum PlayerListMode
        {
            Player,
            AIPlayer
        }
        
        [Header("Texts")]
        [SerializeField] private Text _nameText;
        [SerializeField] private Text _characterText;
        
        [Header("GameObjects")]
        [SerializeField] private GameObject _setDeckButtonObj;
        [SerializeField] private GameObject _viewDeckButtonObj;
        
        [Header("Buttons")]
        [SerializeField] private Button _setDeckButton;
        [SerializeField] private Button _viewDeckButton;
        [SerializeField] private Button _removePlayerButton;
        
        [Header("Images")]
        [SerializeField] private Image _readyIconImage;
        [SerializeField] private Image _uploadIconImage;
        [SerializeField] private Image _downloadIconImage;
        [SerializeField] private Image _checkingIconImage;
        [SerializeField] private Image _progressBar;
        
        
        public event Action<RoomPlayerListItem> onClickViewDeckButton;
        public event Action<RoomPlayerListItem> onClickSetDeckButton;
        public event Action<RoomPlayerListItem> onClickRemoveButton;

        /// <summary>
        /// Load-state icons: the upload, download and checking icons are each shown only for their
        /// own state, and the progress bar for any state other than None. The ready icon is shown
        /// only when the state is None and isReady is true. For example, Download with isReady true
        /// shows the download icon and the bar but hides the ready icon.
        /// </summary>
        public void update(RoomPlayerItemViewData viewData)
        {
            _nameText.text = viewData.name;
            _characterText.text = viewData.characterName;
            var playerLoadState = viewData.loadState; 
            _uploadIconImage.gameObject.SetActive(playerLoadState == PlayerLoadState.Upload);
            _downloadIconImage.gameObject.SetActive(playerLoadState == PlayerLoadState.Download);
            _checkingIconImage.gameObject.SetActive(playerLoadState == PlayerLoadState.Checking);
            _progressBar.gameObject.SetActive(playerLoadState != PlayerLoadState.None);
            _readyIconImage.gameObject.SetActive(playerLoadState == PlayerLoadState.None && viewData.isReady);
            _viewDeckButtonObj.SetActive(!viewData.canSetDeck);
            _setDeckButtonObj.SetActive(viewData.canSetDeck);
            _viewDeckButton.interactable = viewData.canViewDeck;
            _viewDeckButtonObj.SetActive(!viewData.isAI);
            _setDeckButtonObj.SetActive(viewData.isAI);
            _removePlayerButton.interactable = viewData.canRemove;
        }

        /// <summary>
        /// Overrides the remove button's clickability until the next update call resets it from
        /// canRemove.
        /// </summary>
        public void SetRemoveable(bool val)
        {
            _removePlayerButton.interactable = val;
        }

        /// <summary>
        /// Scales only along x, clamped to 0..1: 1.4 gives full width and -0.2 gives zero. Which
        /// side the bar grows from depends on its pivot.
        /// </summary>
        public void SetProgress(float progress)
        {
            _progressBar.transform.localScale = new Vector3(Mathf.Clamp01(progress), 1, 1);
        }
        
        /// <summary>
        /// Button listeners are bound once here, so the events can fire only after Awake.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _viewDeckButton.onClick.AddListener(onClickViewDeckButtonCallback);
            _setDeckButton.onClick.AddListener(onClickSetDeckButtonCallback);
            _removePlayerButton.onClick.AddListener(onClickRemoveButtonCallback);
        }


        private void onClickViewDeckButtonCallback()
        {
            onClickViewDeckButton?.Invoke(this);
        }

        private void onClickSetDeckButtonCallback()
        {
            onClickSetDeckButton?.Invoke(this);
        }

        private void onClickRemoveButtonCallback()
        {
            onClickRemoveButton?.Invoke(this);
        }
    }
}
