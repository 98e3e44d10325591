using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.BattleTable
{
    /// <summary>
    /// The dialog at the start of a match: the mulligan and, in homebrew mode, the opponent's custom
    /// cards. Raises the events of the mulligan items with their index, and the accept button's
    /// click.
    /// </summary>
    public class StartDialog : MonoBehaviour
    {
        [SerializeField]
        private MulliganDialog _mulliganDialog;

        [SerializeField]
        private CardUIList _opponentCustomCards;

        [SerializeField]
        private Button _acceptButton;

        public event Action<int> onMulliganItemPointerEnter;

        public event Action<int> onMulliganItemPointerExit;

        public event Action<int> onMulliganItemClicked;

        public event Action onMulliganAccept;

        private void Awake()
        {
            autoBind();
            _mulliganDialog.onItemPointerEnter += onMulliganItemPointerEnterCallback;
            _mulliganDialog.onItemPointerExit += onMulliganItemPointerExitCallback;
            _mulliganDialog.onItemClicked += onMulliganItemClickedCallback;
            _acceptButton.onClick.AddListener(onAcceptButtonClickCallback);
        }

        public void autoBind()
        {
            _mulliganDialog = transform.Find("MulliganDialog").GetComponent<MulliganDialog>();
            _opponentCustomCards = transform.Find("OpponentCustomCards").GetComponent<CardUIList>();
            _acceptButton = transform.Find("AcceptButton").GetComponent<Button>();
        }

        public bool isShowing => base.gameObject.activeSelf;

        public void setActive(bool value)
        {
            base.gameObject.SetActive(value);
        }

        public MulliganDialog getMulliganDialog()
        {
            if (_mulliganDialog == null)
                _mulliganDialog = transform.Find("MulliganDialog").GetComponent<MulliganDialog>();
            return _mulliganDialog;
        }

        public CardUIList getOpponentCustomCards()
        {
            if (_opponentCustomCards == null)
                _opponentCustomCards = transform.Find("OpponentCustomCards").GetComponent<CardUIList>();
            return _opponentCustomCards;
        }

        /// <summary>
        /// Empties the mulligan and the opponent's custom cards.
        /// </summary>
        public void clearChoices()
        {
            getMulliganDialog().clear();
            getOpponentCustomCards().clear();
        }

        /// <summary>
        /// Lays the dialog out with the opponent's custom cards beside the mulligan.
        /// </summary>
        public void setHomebrewMode()
        {
            getOpponentCustomCards().gameObject.SetActive(true);
        }

        /// <summary>
        /// Lays the dialog out with the mulligan only.
        /// </summary>
        public void setCustomMode()
        {
            getOpponentCustomCards().gameObject.SetActive(false);
        }

        private void onMulliganItemPointerEnterCallback(int index)
        {
            onMulliganItemPointerEnter?.Invoke(index);
        }

        private void onMulliganItemPointerExitCallback(int index)
        {
            onMulliganItemPointerExit?.Invoke(index);
        }

        private void onMulliganItemClickedCallback(int index)
        {
            onMulliganItemClicked?.Invoke(index);
        }

        private void onAcceptButtonClickCallback()
        {
            onMulliganAccept?.Invoke();
        }
    }
}
