/*
 * Game-over dialog: ShowGameResult activates it and shows either the win or the fail images, while
 * setters toggle the replay button, button group and rating dialog. Save-replay and quit clicks
 * are re-raised as events, and the rating dialog is exposed for callers.
 */
using UnityEngine;
using UnityEngine.UI;
using BJSYGameCore.UI;
namespace UI
{
    public class GameResultDialog : UIObject
    {
        [SerializeField] private GameObject[] _winImageObjs;
        [SerializeField] private GameObject[] _failImageObjs;

        [SerializeField] private Game.BattleTable.CardRatingDialog _ratingDialog;

        [SerializeField] private GameObject _buttonGroup;
        [SerializeField] private Button _saveReplayButton;
        [SerializeField] private Button _quitButton;


        /// <summary>
        /// Hides only the replay button; the quit button is left as it is.
        /// </summary>
        public void setReplayButtonVisible(bool visible)
        {
            _saveReplayButton.gameObject.SetActive(visible);
        }
        public void setRatingDialogVisible(bool visible)
        {
            _ratingDialog.setActive(visible);
        }
        public void setButtonGroupVisible(bool visible)
        {
            _buttonGroup.SetActive(visible);
        }
        public void ShowGameResult(bool success)
        {
            // The dialog is activated here, so callers need not show it first; the two image sets
            // are then switched as opposites.
            gameObject.SetActive(true);

            foreach (var winGameObj in _winImageObjs)
            {
                winGameObj.SetActive(success);
            }
            foreach (var failGameObj in _failImageObjs)
            {
                failGameObj.SetActive(!success);
            }
        }

        protected override void Awake()
        {
            // base.Awake runs first so the base class's Awake still runs before the button
            // listeners are added.
            base.Awake();
            _saveReplayButton.onClick.AddListener(onSaveReplayButtonClickedCallback);
            _quitButton.onClick.AddListener(onQuitButtonClickedCallback);
        }


        private void onSaveReplayButtonClickedCallback()
        {
            onSaveReplayButtonClicked?.Invoke();
        }
        private void onQuitButtonClickedCallback()
        {
            onQuitButtonClicked?.Invoke();
        }

        public event System.Action onQuitButtonClicked;
        public event System.Action onSaveReplayButtonClicked;

        public Game.BattleTable.CardRatingDialog ratingDialog => _ratingDialog;
    }
}
