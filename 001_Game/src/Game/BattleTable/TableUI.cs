/*
 * Exposes the table's screen-space parts as properties. Each property resolves its child by a
 * fixed name on first read and caches it, so a reference set in the inspector is used as it is and
 * a missing one is looked up; none of them has a setter.
 */
using Controllers;
using TMPro;
using UI;
using UnityEngine;

namespace Game.BattleTable.UI
{
    /// <summary>
    /// The screen-space part of the battle table: dialogs, tips and popups. Each part is a child,
    /// bound on first use, so the manager can read them in its own Awake.
    /// </summary>
    public class TableUI : MonoBehaviour
    {
        [SerializeField]
        private CardDisplayer _cardDisplayer;

        [SerializeField]
        private GameObject _cardDisplayerObj;

        [SerializeField]
        private CardPopUpUI _cardPopUp;

        [SerializeField]
        private TextMeshProUGUI _errorTipText;

        [SerializeField]
        private GameResultDialog _gameResultDialog;

        [SerializeField]
        private GameLogCtrl _logCtrl;

        [SerializeField]
        private GameObject _opponentWaitingObj;

        [SerializeField]
        private TablePilePanel _pilePanel;

        [SerializeField]
        private StartDialog _startDialog;

        [SerializeField]
        private TipBox _tipBox;

        [SerializeField]
        private TurnTipImage _turnTipImage;

        [SerializeField]
        private WaitingBlocker _waitingBlocker;

        /// <summary>
        /// The null check uses Unity's overloaded ==, so a reference to a destroyed component also
        /// counts as unset and is looked up again; transform.Find with a plain name searches direct
        /// children only, and a missing child makes GetComponent throw on the null result.
        /// </summary>
        public CardDisplayer CardDisplayer
        {
            get
            {
                if (_cardDisplayer == null)
                    _cardDisplayer = transform.Find("CardDisplayer").GetComponent<CardDisplayer>();
                return _cardDisplayer;
            }
        }

        /// <summary>
        /// Uses the same child as CardDisplayer but keeps its GameObject; the two fields cache
        /// independently, so either can be resolved without the other.
        /// </summary>
        public GameObject CardDisplayerObj
        {
            get
            {
                if (_cardDisplayerObj == null)
                    _cardDisplayerObj = transform.Find("CardDisplayer").gameObject;
                return _cardDisplayerObj;
            }
        }

        public CardPopUpUI CardPopUp
        {
            get
            {
                if (_cardPopUp == null)
                    _cardPopUp = transform.Find("CardPopUp").GetComponent<CardPopUpUI>();
                return _cardPopUp;
            }
        }

        /// <summary>
        /// The child is named ErrorTip, not ErrorTipText, so the lookup string has to follow the
        /// child's name, not the property's.
        /// </summary>
        public TextMeshProUGUI ErrorTipText
        {
            get
            {
                if (_errorTipText == null)
                    _errorTipText = transform.Find("ErrorTip").GetComponent<TextMeshProUGUI>();
                return _errorTipText;
            }
        }

        public GameResultDialog GameResultDialog
        {
            get
            {
                if (_gameResultDialog == null)
                    _gameResultDialog = transform.Find("GameResultDialog").GetComponent<GameResultDialog>();
                return _gameResultDialog;
            }
        }

        /// <summary>
        /// Resolved from the child named Log; the GameLogCtrl has to sit on that object itself,
        /// since GetComponent does not search its children.
        /// </summary>
        public GameLogCtrl LogCtrl
        {
            get
            {
                if (_logCtrl == null)
                    _logCtrl = transform.Find("Log").GetComponent<GameLogCtrl>();
                return _logCtrl;
            }
        }

        /// <summary>
        /// Returns the GameObject itself, not a component, so callers toggle it with SetActive; a
        /// missing OpponentWaiting child throws on .gameObject.
        /// </summary>
        public GameObject OpponentWaitingObj
        {
            get
            {
                if (_opponentWaitingObj == null)
                    _opponentWaitingObj = transform.Find("OpponentWaiting").gameObject;
                return _opponentWaitingObj;
            }
        }

        public TablePilePanel PilePanel
        {
            get
            {
                if (_pilePanel == null)
                    _pilePanel = transform.Find("PilePanel").GetComponent<TablePilePanel>();
                return _pilePanel;
            }
        }

        /// <summary>
        /// Reading this property does not run StartDialog's Awake, so its mulligan and accept
        /// events are only hooked up once that object has been active.
        /// </summary>
        public StartDialog StartDialog
        {
            get
            {
                if (_startDialog == null)
                    _startDialog = transform.Find("StartDialog").GetComponent<StartDialog>();
                return _startDialog;
            }
        }

        public TipBox TipBox
        {
            get
            {
                if (_tipBox == null)
                    _tipBox = transform.Find("TipBox").GetComponent<TipBox>();
                return _tipBox;
            }
        }

        public TurnTipImage TurnTipImage
        {
            get
            {
                if (_turnTipImage == null)
                    _turnTipImage = transform.Find("TurnTipImage").GetComponent<TurnTipImage>();
                return _turnTipImage;
            }
        }

        public WaitingBlocker WaitingBlocker
        {
            get
            {
                if (_waitingBlocker == null)
                    _waitingBlocker = transform.Find("WaitingBlocker").GetComponent<WaitingBlocker>();
                return _waitingBlocker;
            }
        }
    }
}
