/*
 * Room lobby screen view that shows state and reports input but holds no room rules of its own.
 * Callers push view data through the public set, update and display methods. Awake wires buttons,
 * input fields, toggles and sub-lists to private callbacks that re-raise plain C# events, mostly
 * carrying an index, a string or a bool instead of the widget. Some regions are swapped in pairs:
 * the title and the name editor, and the right region and the card view. The card-pools panel is
 * reused for both viewing and editing. Awake also sets the starting visibility of every panel.
 */
using System;
using BJSYGameCore.UI;
using Game;
using TMPro;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace UI
{
    public class RoomPanel : UIObject
    {
        #region Inspector Bindings

        /// <summary>
        /// Exactly one of these two regions is visible at a time. setViewingCard flips them, and
        /// Awake starts with the right region shown.
        /// </summary>
        [SerializeField] private GameObject _rightRegionObj;
        [SerializeField] private GameObject _cardViewRegionObj;

        [SerializeField] private Text _ipText;

        /// <summary>
        /// Awake only puts this into default mode; nothing else in this panel touches it.
        /// </summary>
        [SerializeField] private DeckListItem _deckSelectionItem;

        /// <summary>
        /// Rows are RoomPlayerListItem components. A row's position in this list is the index
        /// passed by the three player-row events and expected by setCardPoolLoadProgress.
        /// </summary>
        [Header("玩家列表")]
        [SerializeField] private ElementList _playerElementList;
        [SerializeField] private Button _addAIPlayerButton;
        
        /// <summary>
        /// _titleObj and _editRoomNameObj are shown alternately. onDisplay, and a room whose name
        /// is not editable, both reset the view to the plain title.
        /// </summary>
        [Header("房间名编辑")]
        [SerializeField] private GameObject _titleObj;
        [SerializeField] private GameObject _editRoomNameObj;
        [SerializeField] private Text _title;
        [SerializeField] private Button _titleEditButton;
        [SerializeField] private InputField _titleEditInputField;
        [SerializeField] private Button _confirmTitleEditButton;
        
        /// <summary>
        /// The description object is shown only while the pointer is over the icon, through an
        /// EventTrigger added in Awake.
        /// </summary>
        [Header("私酿模式")] 
        [SerializeField] private GameObject _homebrewIcon;
        [SerializeField] private GameObject _homebrewDescriptionObj;

        /// <summary>
        /// This list shows the cards of a viewed deck. Its close button only raises
        /// onCloseViewDeckButtonClick and does not switch regions itself.
        /// </summary>
        [Header("查看卡组")]
        [SerializeField] private DeckCardList _deckViewCardList;
        [SerializeField] private Button _closeViewDeckCardsButton;

        [Header("卡组")]
        [SerializeField] private Text _localPlayerDeckNameText;
        [SerializeField] private Image _localPlayerDeckImage;
        [SerializeField] private Button _selectDeckButton;
        
        [Header("按钮")]
        [SerializeField] private Button _startButton;
        [SerializeField] private Button _readyButton;
        [SerializeField] private Button _cancelReadyButton;
        [SerializeField] private Button _quitButton;
        
        /// <summary>
        /// Text fields here report when editing ends, not on each keystroke. The two toggles report
        /// every value change, including changes made by updateRoomProps.
        /// </summary>
        [Header("房间设置")]
        [SerializeField] private InputField _passwordInputField;
        [SerializeField] private InputField _randomSeedInputField;
        [SerializeField] private Toggle _shuffleToggle;
        [SerializeField] private InputField _initReplaceTimeInputField;
        [SerializeField] private InputField _turnTimeInputField;
        [SerializeField] private Toggle _disableRandomPlayerActOrderToggle;
        [SerializeField] private Button _viewCardPoolsButton;

        [Header("ViewPanels")] 
        
        [Header("Deck Selection")]
        [SerializeField] private GameObject _deckPanel;
        [SerializeField] private DeckViewPanel _deckViewPanel;
        [SerializeField] private ButtonBlack _closeDeckPanelButton;
        
        /// <summary>
        /// One panel serves both read-only viewing and editing; the only difference is whether the
        /// confirm button object is shown.
        /// </summary>
        [Header("Card Pools")]
        [SerializeField] private Text _cardPoolsPanelTitle;
        [SerializeField] private GameObject _cardPoolsPanel;
        [SerializeField] private DeckViewPanel _cardPoolsViewPanel;
        [SerializeField] private Button _closeCardPoolsPanelButton;
        [SerializeField] private GameObject _confirmEditCardPoolButtonObj;
        [SerializeField] private Button _confirmEditCardPoolsPanelButton;

        #endregion

        #region View Functions

        public void setIPTextVisible(bool value)
        {
            _ipText.gameObject.SetActive(value);
        }
        
        public void setIPText(string text)
        {
            _ipText.text = text;
        }
        
        /// <summary>
        /// Looks up the row by its index. If no row comes back for that index, the call does
        /// nothing.
        /// </summary>
        public void setCardPoolLoadProgress(int playerIndex, float progress)
        {
            var item = _playerElementList.getElement<RoomPlayerListItem>(playerIndex);
            item?.SetProgress(progress);
        }

        /// <summary>
        /// Rebuilds the rows to match viewDatas.Length and fills row i from viewDatas[i]. The
        /// second lambda subscribes this panel's three handlers to a row and the third removes the
        /// same three, so the two sets of handlers must stay identical.
        /// </summary>
        public void updatePlayerList(RoomPlayerItemViewData[] viewDatas)
        {
            _playerElementList.updateList(viewDatas.Length, (i, itemRect) =>
                {
                    var item = itemRect.GetComponent<RoomPlayerListItem>();
                    var viewData = viewDatas[i];
                    item.update(viewData);
                },
                (itemRect) =>
                {
                    var item = itemRect.GetComponent<RoomPlayerListItem>();
                    item.onClickViewDeckButton += onClickPlayerListItemViewDeckButtonCallback;
                    item.onClickSetDeckButton += onClickPlayerListItemSetDeckButtonCallback;
                    item.onClickRemoveButton += onClickPlayerListItemRemoveButtonCallback;
                },
                (itemRect) =>
                {
                    var item = itemRect.GetComponent<RoomPlayerListItem>();
                    item.onClickViewDeckButton -= onClickPlayerListItemViewDeckButtonCallback;
                    item.onClickSetDeckButton -= onClickPlayerListItemSetDeckButtonCallback;
                    item.onClickRemoveButton -= onClickPlayerListItemRemoveButtonCallback;
                }, false, false);
        }

        public void displayAddAIButton(bool value)
        {
            _addAIPlayerButton.gameObject.SetActive(value);
        }

        /// <summary>
        /// Fills the deck list first, then shows the panel. The close button wired in Awake hides
        /// this panel directly and raises no event.
        /// </summary>
        public void displayDeckSelectPanel(DeckListItemViewData[] viewData)
        {
            _deckViewPanel.update(viewData);
            _deckPanel.SetActive(true);
        }
        
        public void hideDeckSelectPanel()
        {
            _deckPanel.SetActive(false);
        }

        public void displayStartButton(bool value)
        {
            _startButton.gameObject.SetActive(value);
        }
        
        /// <summary>
        /// Changes only whether the button can be clicked; whether it is visible is set separately
        /// by displayStartButton.
        /// </summary>
        public void enableStartButton(bool value)
        {
            _startButton.interactable = value;
        }

        public void displayReadyButton(bool value)
        {
            _readyButton.gameObject.SetActive(value);
        }

        public void displayCancelReadyButton(bool value)
        {
            _cancelReadyButton.gameObject.SetActive(value);
        }

        /// <summary>
        /// Read-only mode, which hides the confirm button. It uses the same panel and list as
        /// openAddCardPoolsPanel.
        /// </summary>
        public void viewCardPools(DeckListItemViewData[] viewDatas, string title)
        {
            _cardPoolsViewPanel.update(viewDatas);
            _cardPoolsPanel.SetActive(true);
            _confirmEditCardPoolButtonObj.SetActive(false);
            _cardPoolsPanelTitle.text = title;
        }

        /// <summary>
        /// Checks activeSelf, so it reports the panel's own flag even when a parent object is
        /// inactive.
        /// </summary>
        public bool isViewingCardPools()
        {
            return _cardPoolsPanel.activeSelf;
        }

        /// <summary>
        /// The panel's close button does not call this; it only raises onCloseCardPoolsPanel. A
        /// listener must call this method to actually close the panel.
        /// </summary>
        public void closeViewCardPoolsPanel()
        {
            _cardPoolsPanel.SetActive(false);
        }

        /// <summary>
        /// Edit mode: the same fill and show steps as viewCardPools, but the confirm button is
        /// shown, so onConfirmAddCardPools can be raised.
        /// </summary>
        public void openAddCardPoolsPanel(DeckListItemViewData[] viewDatas, string title)
        {
            _cardPoolsViewPanel.update(viewDatas);
            _cardPoolsPanel.SetActive(true);
            _confirmEditCardPoolButtonObj.SetActive(true);
            _cardPoolsPanelTitle.text = title;
        }

        /// <summary>
        /// true shows the card view region and hides the right region; false does the reverse.
        /// </summary>
        public void setViewingCard(bool viewingCard)
        {
            _rightRegionObj.SetActive(!viewingCard);
            _cardViewRegionObj.SetActive(viewingCard);
        }
        
        public void updateViewingDeckCards(DeckCardViewData[] viewDatas)
        {
            _deckViewCardList.update(viewDatas);
        }

        /// <summary>
        /// Applies editability first and values second. If the room name is not editable, the title
        /// is forced out of edit mode. If it is editable, the current editing state is left as it
        /// is. Setting InputField.text raises no onEndEdit. Setting Toggle.isOn to a different
        /// value does raise onValueChanged, so this method can fire the shuffle and
        /// disable-random-order events back to listeners.
        /// </summary>
        public void updateRoomProps(RoomOptionsViewData viewData)
        {
            try
            {
                _titleEditButton.interactable = viewData.roomNameEditable;
                _confirmTitleEditButton.interactable = viewData.roomNameEditable;
                _titleEditInputField.interactable = viewData.roomNameEditable;
                if (!viewData.roomNameEditable)
                {
                    _titleObj.SetActive(true);
                    _editRoomNameObj.SetActive(false);
                }
                    
                
                _passwordInputField.interactable = viewData.passwordEditable;
                _randomSeedInputField.interactable = viewData.seedEditable;
                _shuffleToggle.interactable = viewData.shuffleEditable;
                _initReplaceTimeInputField.interactable = viewData.initReplaceTimeEditable;
                _turnTimeInputField.interactable = viewData.turnTimeEditable;
                _disableRandomPlayerActOrderToggle.interactable = viewData.disableRandomPlayerOrderEditable;

                _title.text = viewData.roomName;
                _passwordInputField.text = viewData.password;
                _homebrewIcon.SetActive(viewData.homebrew);
                _randomSeedInputField.text = viewData.seed;
                _shuffleToggle.isOn = viewData.shuffle;
                _initReplaceTimeInputField.text = viewData.initReplaceTime;
                _turnTimeInputField.text = viewData.turnTime;
                _disableRandomPlayerActOrderToggle.isOn = viewData.disableRandomPlayerOrder;
            }
            catch(Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// true hides the title and shows the name editor; false does the reverse. Confirming an
        /// edit does not call this by itself.
        /// </summary>
        public void setEditingRoomName(bool editing)
        {
            _titleObj.SetActive(!editing);
            _editRoomNameObj.SetActive(editing);
        }

        public void setRoomNameInputFieldText(string text)
        {
            _titleEditInputField.text = text;
        }

        public void setLocalPlayerDeck(string deckName, Sprite deckImage)
        {
            _localPlayerDeckNameText.text = deckName;
            _localPlayerDeckImage.sprite = deckImage;
        }
        #endregion
        #region Events

        /// <summary>
        /// Player-row events carry the row index from indexOf, not the row component.
        /// </summary>
        public event Action<int> onClickPlayerItemViewDeckButton;
        public event Action<int> onClickPlayerItemSetDeckButton;
        public event Action<int> onClickPlayerItemRemoveButton;
        public event Action onClickAddAIPlayerButton;
        public event Action onClickSelectDeckButton;
        
        public event Action<int> onClickDeckSelectPanelItem;
        /// <summary>
        /// Despite their names, the four string ValueChanged events fire when editing ends and
        /// carry the field's final text.
        /// </summary>
        public event Action<string> onPasswordInputFieldValueChanged;
        public event Action onClickTitleEditButton;
        public event Action<string> onClickTitleConfirmEditButton;
        public event Action<string> onRandomSeedInputFieldValueChanged;
        public event Action<bool> onShuffleToggleValueChanged;
        public event Action<string> onInitReplaceTimeInputFieldValueChanged;
        public event Action<string> onTurnTimeInputFieldValueChanged;
        public event Action<bool> onDisableRandomPlayerActOrderToggleValueChanged;
        public event Action onCloseViewDeckButtonClick;
        /// <summary>
        /// These carry only the card index in the viewed deck list; the pointer data is dropped.
        /// </summary>
        public event Action<int> onViewDeckItemPointerEnter;
        public event Action<int> onViewDeckItemPointerExit;
        public event Action onViewCardPoolsClick;
        /// <summary>
        /// Raised only by the confirm button, which is visible only after openAddCardPoolsPanel.
        /// </summary>
        public event Action onConfirmAddCardPools;
        public event Action onCloseCardPoolsPanel;
        public event Action<int> onClickCardPoolsSelectPanelItem;
        /// <summary>
        /// Carries the item index and that item's new toggle state.
        /// </summary>
        public event Action<int, bool> onAddCardPoolsSelectItemToggle;
        
        public event Action onClickStartButton;
        public event Action onClickReadyButton;
        public event Action onClickCancelReadyButton;
        public event Action onClickQuitButton;
        

        #endregion


        public DeckCardList deckCardList => _deckViewCardList;
        /// <summary>
        /// Sets the starting layout (deck panel, card view and card pools hidden; right region
        /// shown) and wires all listeners. Listeners are added here and never removed, so this
        /// relies on Awake running once per instance.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            
            _startButton.setSelectable(false);
            _deckSelectionItem.SetMode(DeckListItem.Mode.Default);
            _closeDeckPanelButton.asButton.onClick.AddListener(onClickCloseDeckPanelButtonCallback);

            _closeViewDeckCardsButton.onClick.AddListener(onClickCloseCardPanelButtonCallback);
            _closeCardPoolsPanelButton.onClick.AddListener(onClickCloseCardPoolsPanelButtonCallback);
            _titleEditButton.onClick.AddListener(onClickTitleEditButtonCallback);
            _confirmTitleEditButton.onClick.AddListener(onClickConfirmTitleEditButtonCallback);
            
            // The EventTrigger is added at runtime with two entries: pointer enter shows the
            // homebrew description and pointer exit hides it.
            var trigger = _homebrewIcon.AddComponent<EventTrigger>();
            
            var entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            entry.callback.AddListener(onHomebrewIconPointerEnterCallback);
            trigger.triggers.Add(entry);
            
            var entry2 = new EventTrigger.Entry();
            entry2.eventID = EventTriggerType.PointerExit;
            entry2.callback.AddListener(onHomebrewIconPointerExitCallback);
            trigger.triggers.Add(entry2);

            _deckPanel.SetActive(false);
            _rightRegionObj.SetActive(true);
            _cardViewRegionObj.SetActive(false);
            _cardPoolsPanel.SetActive(false);
            _addAIPlayerButton.onClick.AddListener(onClickAddAIPlayerButtonCallback);
            _selectDeckButton.onClick.AddListener(onClickSelectDeckButtonCallback);

            _deckViewPanel.onClickItemButton += onClickDeckSelectItemCallback;
            _cardPoolsViewPanel.onClickItemButton += onClickCardPoolsSelectItemCallback;
            _cardPoolsViewPanel.onItemToggleValueChanged += onAddCardPoolsSelectItemToggleCallback;
            _deckViewCardList.onDeckItemPointerEnter += onDeckItemPointerEnterCallback;
            _deckViewCardList.onDeckItemPointerExit += onDeckItemPointerExitCallback;
            
            // onEndEdit fires when the user finishes editing, for example by submitting or moving
            // focus away, so listeners see only the final text.
            _passwordInputField.onEndEdit.AddListener(onPasswordInputFieldValueChangedCallback);
            _randomSeedInputField.onEndEdit.AddListener(onRandomSeedInputFieldValueChangedCallback);
            _shuffleToggle.onValueChanged.AddListener(onShuffleToggleValueChangedCallback);
            _initReplaceTimeInputField.onEndEdit.AddListener(onInitReplaceTimeInputFieldValueChangedCallback);
            _turnTimeInputField.onEndEdit.AddListener(onTurnTimeInputFieldValueChangedCallback);
            _disableRandomPlayerActOrderToggle.onValueChanged.AddListener(onDisableRandomPlayerActOrderValueChangedCallback);
            _viewCardPoolsButton.onClick.AddListener(onViewCardPoolsClickCallback);
            _confirmEditCardPoolsPanelButton.onClick.AddListener(onClickConfirmAddCardPoolsPanelButtonCallback);


            _startButton.onClick.AddListener(onClickStartButtonCallback);
            _readyButton.onClick.AddListener(onClickReadyButtonCallback);
            _cancelReadyButton.onClick.AddListener(onClickCancelReadyButtonCallback);
            _quitButton.onClick.AddListener(onClickQuitButtonCallback);
        }

        private void onClickTitleEditButtonCallback()
        {
            onClickTitleEditButton?.Invoke();
        }

        /// <summary>
        /// Sends the input field's current text. The panel stays in edit mode; callers switch back
        /// with setEditingRoomName.
        /// </summary>
        private void onClickConfirmTitleEditButtonCallback()
        {
            onClickTitleConfirmEditButton?.Invoke(_titleEditInputField.text);
        }

        private void onPasswordInputFieldValueChangedCallback(string value)
        {
            onPasswordInputFieldValueChanged?.Invoke(value);
        }

        private void onRandomSeedInputFieldValueChangedCallback(string value)
        {
            onRandomSeedInputFieldValueChanged?.Invoke(value);
        }

        private void onShuffleToggleValueChangedCallback(bool value)
        {
            onShuffleToggleValueChanged?.Invoke(value);
        }

        private void onInitReplaceTimeInputFieldValueChangedCallback(string text)
        {
            onInitReplaceTimeInputFieldValueChanged?.Invoke(text);
        }

        private void onTurnTimeInputFieldValueChangedCallback(string text)
        {
            onTurnTimeInputFieldValueChanged?.Invoke(text);
        }

        private void onDisableRandomPlayerActOrderValueChangedCallback(bool value)
        {
            onDisableRandomPlayerActOrderToggleValueChanged?.Invoke(value);
        }

        private void onHomebrewIconPointerEnterCallback(BaseEventData pointer)
        {
            _homebrewDescriptionObj.SetActive(true);
        }

        private void onHomebrewIconPointerExitCallback(BaseEventData pointer)
        {
            _homebrewDescriptionObj.SetActive(false);
        }

        /// <summary>
        /// indexOf maps the clicked row back to its position in _playerElementList, which is the
        /// index listeners receive.
        /// </summary>
        private void onClickPlayerListItemViewDeckButtonCallback(RoomPlayerListItem item)
        {
            onClickPlayerItemViewDeckButton?.Invoke(_playerElementList.indexOf(item));
        }
        
        private void onClickPlayerListItemSetDeckButtonCallback(RoomPlayerListItem item)
        {
            onClickPlayerItemSetDeckButton?.Invoke(_playerElementList.indexOf(item));
        }
        
        private void onClickPlayerListItemRemoveButtonCallback(RoomPlayerListItem item)
        {
            onClickPlayerItemRemoveButton?.Invoke(_playerElementList.indexOf(item));
        }

        private void onClickAddAIPlayerButtonCallback()
        {
            onClickAddAIPlayerButton?.Invoke();
        }
        
        private void onClickSelectDeckButtonCallback()
        {
            onClickSelectDeckButton?.Invoke();
        }
        
        private void onClickDeckSelectItemCallback(int index)
        {
            onClickDeckSelectPanelItem?.Invoke(index);
        }

        /// <summary>
        /// Closes the panel locally and raises no event, unlike the card-pools close button.
        /// </summary>
        private void onClickCloseDeckPanelButtonCallback()
        {
            _deckPanel.SetActive(false);
        }
        
        private void onClickCardPoolsSelectItemCallback(int index)
        {
            onClickCardPoolsSelectPanelItem?.Invoke(index);
        }
        
        private void onAddCardPoolsSelectItemToggleCallback(int index, bool value)
        {
            onAddCardPoolsSelectItemToggle?.Invoke(index, value);
        }

        private void onViewCardPoolsClickCallback()
        {
            onViewCardPoolsClick?.Invoke();
        }

        /// <summary>
        /// Only raises the event. The panel stays open until a listener calls
        /// closeViewCardPoolsPanel.
        /// </summary>
        private void onClickCloseCardPoolsPanelButtonCallback()
        {
            onCloseCardPoolsPanel?.Invoke();
        }

        private void onClickConfirmAddCardPoolsPanelButtonCallback()
        {
            onConfirmAddCardPools?.Invoke();
        }
        
        private void onClickStartButtonCallback()
        {
            onClickStartButton?.Invoke();
        }

        private void onClickReadyButtonCallback()
        {
            onClickReadyButton?.Invoke();
        }

        private void onClickCancelReadyButtonCallback()
        {
            onClickCancelReadyButton?.Invoke();
        }

        private void onClickQuitButtonCallback()
        {
            onClickQuitButton?.Invoke();
        }
        
        private void onClickCloseCardPanelButtonCallback()
        {
            onCloseViewDeckButtonClick?.Invoke();
        }

        /// <summary>
        /// Forwards only the card index; the pointer position and button data are discarded.
        /// </summary>
        private void onDeckItemPointerEnterCallback(int index, PointerEventData pointerData)
        {
            onViewDeckItemPointerEnter?.Invoke(index);
        }

        private void onDeckItemPointerExitCallback(int index, PointerEventData pointerData)
        {
            onViewDeckItemPointerExit?.Invoke(index);
        }

        /// <summary>
        /// Each time the panel is shown, the title goes back to display mode and any open name
        /// editor is hidden.
        /// </summary>
        protected override void onDisplay()
        {
            base.onDisplay();
            _titleObj.SetActive(true);
            _editRoomNameObj.SetActive(false);
        }
    }

}
