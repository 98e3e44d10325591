/*
 * Shows the deck building page and turns its widget input into public events for a controller.
 * Awake first fills every widget field by child path, then subscribes to buttons and sub-views, so
 * each click or drag reaches the controller as an event, often with an index. The controller
 * drives the page back through the set, update, show and hide methods. Row drags of the deck's
 * card list pass through only while setEnableDragDeckCard(true) is in force. Deck list entries are
 * hooked for name edits once each, and an edit arrives with the entry turned into its index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI
{
    /// <summary>
    /// The deck building page: the list of decks, the master selection, and the deck being edited
    /// with its card list and the card dragged into or out of it. Only shows and forwards; BuildCtrl
    /// decides.
    /// </summary>
    public class BuildCardPanel : MonoBehaviour
    {
        #region 组件
        [SerializeField]
        private Button _returnButton;
        [SerializeField]
        private GameObject _loadingObj;
        [SerializeField]
        private GameObject _errorTipObj;
        [SerializeField]
        private Text _errorTipText;

        [Header("卡组列表")]
        [SerializeField]
        private GameObject _deckListObj;
        [SerializeField]
        private ScrollRect _deckListScrollRect;
        [SerializeField]
        private DeckViewPanel _deckListView;
        [SerializeField]
        private Button _addDeckButton;
        [SerializeField]
        private Button _importDeckButton;
        [SerializeField]
        private Button _uploadDeckButton;
        [SerializeField]
        private Button _downloadDeckButton;

        [Header("选择人物")]
        [SerializeField]
        private GameObject _masterSelectPanelObj;
        [SerializeField]
        private DeckViewPanel _masterSelectionDeckViewPanel;
        [SerializeField]
        private Button _masterSelectPanelCloseButton;

        [Header("编辑卡组")]
        [SerializeField]
        private GameObject _editDeckPanelObj;
        [SerializeField]
        private GameObject _editCardListObj;
        [SerializeField]
        private DeckListItem _deckInfoItem;
        [SerializeField]
        private Text _characterNameText;
        [SerializeField]
        private Text _deckCardCountText;
        [SerializeField]
        private DeckCardList _deckCardList;
        [SerializeField]
        private Button _saveDeckButton;
        [SerializeField]
        private Button _exitEditButton;
        [SerializeField]
        private Button _exportDeckButton;

        [Header("拖动")]
        [SerializeField]
        private Card _dragCard;
        [SerializeField]
        private DeckCardListItem _dragDeckListItem;
        #endregion

        /// <summary>
        /// Whether the rows of the deck's card list report drags.
        /// </summary>
        private bool _enableDragDeckCard;

        /// <summary>
        /// Deck list entries whose name events are already forwarded.
        /// </summary>
        private readonly HashSet<DeckListItem> _listenedDeckItems = new HashSet<DeckListItem>();

        #region 属性
        public Button addDeckButton => _addDeckButton;
        public Button saveDeckButton => _saveDeckButton;
        public DeckViewPanel masterSelectionDeckViewPanel => _masterSelectionDeckViewPanel;
        public DeckCardList deckCardList => _deckCardList;
        public Card dragCard => _dragCard;
        public DeckCardListItem dragDeckListItem => _dragDeckListItem;
        #endregion

        #region 事件
        public event Action onClickReturnButton;
        /// <summary>
        /// Index is the row in the deck's card list; these three drag events are raised only while
        /// drag is enabled.
        /// </summary>
        public event Action<int, PointerEventData> onStartDragDeckCardListItem;
        public event Action<int, PointerEventData> onDragDeckCardListItem;
        public event Action<int, PointerEventData> onEndDragDeckCardListItem;
        public event Action<int, PointerEventData> onDeckCardPointerEnter;
        public event Action<int, PointerEventData> onDeckCardPointerExit;
        public event Action onClickSaveDeckButton;
        public event Action onClickExitEditButton;
        public event Action onClickExportDeckButton;
        public event Action<string> onDeckNameInputFieldValueChanged;
        /// <summary>
        /// Index of the clicked entry in the deck list view.
        /// </summary>
        public event Action<int> onClickDeckListItem;
        public event Action<int> onClickDeckListItemDeleteButton;
        public event Action<int, string> onDeckListItemNameValueChanged;
        public event Action onClickAddDeckButton;
        public event Action onClickImportDeckButton;
        public event Action onClickUploadDeckButton;
        public event Action onClickDownloadDeckButton;
        /// <summary>
        /// Index of the clicked item in the master selection view.
        /// </summary>
        public event Action<int> onClickMasterSelectPanelItem;
        #endregion

        #region 卡组列表
        public void setDeckListActive(bool active)
        {
            _deckListObj.SetActive(active);
        }

        public void setDeckListScrollValue(float value)
        {
            // Unity's normalized scroll position runs from 0 at the bottom to 1 at the top, so 1
            // shows the start of the list.
            _deckListScrollRect.verticalNormalizedPosition = value;
        }

        public void updateDeckList(DeckListItemViewData[] viewData)
        {
            // The view is filled first so that DeckItemList holds the entries for this data before
            // they are hooked.
            _deckListView.update(viewData);
            foreach (var rect in _deckListView.DeckItemList)
            {
                var item = rect.GetComponentInChildren<DeckListItem>();
                // HashSet.Add returns false for an entry already hooked, so an entry the view
                // keeps across several updates gets the handler once, instead of raising
                // onDeckListItemNameValueChanged several times per edit.
                if (_listenedDeckItems.Add(item))
                {
                    item.onNameInputFieldValueChanged += onDeckListItemNameValueChangedCallback;
                }
            }
        }

        public void showMasterSelectPanel(DeckListItemViewData[] viewData)
        {
            _masterSelectPanelObj.SetActive(true);
            _masterSelectionDeckViewPanel.update(viewData);
        }

        public void hideMasterSelectPanel()
        {
            _masterSelectPanelObj.SetActive(false);
        }

        public void setLoadingUIActive(bool active)
        {
            _loadingObj.SetActive(active);
        }
        #endregion

        #region 编辑卡组
        public void setEditDeckPanelActive(bool active)
        {
            _editDeckPanelObj.SetActive(active);
        }

        public void setEditCardListActive(bool active)
        {
            _editCardListObj.SetActive(active);
        }

        public void setEnableDragDeckCard(bool enable)
        {
            _enableDragDeckCard = enable;
        }

        public void setCharacterName(string name)
        {
            _characterNameText.text = name;
        }

        public void setDeckCardCount(int count, int max)
        {
            // Shows count over max, for example 12 and 30 as "12/30".
            _deckCardCountText.text = string.Format("{0}/{1}", count, max);
        }

        public void updateDeckInfo(DeckListItemViewData viewData)
        {
            _deckInfoItem.updateView(viewData);
        }

        public void updateDeckCardList(DeckCardViewData[] viewData)
        {
            _deckCardList.update(viewData);
        }

        /// <summary>
        /// This overload only hides or re-shows the tip, keeping whatever text it last had.
        /// </summary>
        public void showErrorTip(bool visible)
        {
            _errorTipObj.SetActive(visible);
        }

        public void showErrorTip(string tip)
        {
            _errorTipText.text = tip;
            showErrorTip(true);
        }

        /// <summary>
        /// Whether a screen position lies over the deck's card list.
        /// </summary>
        public bool isPositionOverDeckCardList(Vector2 screenPosition)
        {
            // The screen position is taken as a world point, which holds where the list's canvas
            // maps world units one to one onto screen pixels, as a screen space overlay canvas
            // does.
            RectTransform rect = _deckCardList.transform as RectTransform;
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPosition.x, screenPosition.y, 0));
            // The local point is tested against the list's own rect, which sits around its pivot:
            // a 400 by 600 list with a centered pivot covers x from -200 to 200 and y from -300 to
            // 300, so a local point (150, -250) is over it and (250, 0) is not.
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }
        #endregion

        #region 拖动
        /// <summary>
        /// Over the deck's card list the dragged card shows as a row of the list, elsewhere as a
        /// card.
        /// </summary>
        public void showDragCard(bool isDeckListItem)
        {
            // Exactly one of the two drag visuals is active after this call.
            _dragDeckListItem.gameObject.SetActive(isDeckListItem);
            _dragCard.gameObject.SetActive(!isDeckListItem);
        }

        public void hideDragCard()
        {
            _dragDeckListItem.gameObject.SetActive(false);
            _dragCard.gameObject.SetActive(false);
        }

        public void moveDragCard(Vector2 screenPosition)
        {
            // Both visuals move together, so switching between them with showDragCard needs no new
            // position.
            Vector3 position = new Vector3(screenPosition.x, screenPosition.y, 0);
            _dragDeckListItem.transform.position = position;
            _dragCard.transform.position = position;
        }
        #endregion

        private void Awake()
        {
            // Fields are bound before any subscription below, since each subscription reads a
            // field that autoBind has just set; a missing child makes transform.Find return null
            // and the GetComponent call on it throw.
            autoBind();
            _returnButton.onClick.AddListener(() => onClickReturnButton?.Invoke());

            // Deck list clicks arrive as the entry's index and are passed on unchanged.
            _deckListView.onClickItemButton += index => onClickDeckListItem?.Invoke(index);
            _deckListView.onClickItemDeleteButton += index => onClickDeckListItemDeleteButton?.Invoke(index);
            _addDeckButton.onClick.AddListener(() => onClickAddDeckButton?.Invoke());
            _importDeckButton.onClick.AddListener(() => onClickImportDeckButton?.Invoke());
            _uploadDeckButton.onClick.AddListener(() => onClickUploadDeckButton?.Invoke());
            _downloadDeckButton.onClick.AddListener(() => onClickDownloadDeckButton?.Invoke());

            _masterSelectionDeckViewPanel.onClickItemButton += index => onClickMasterSelectPanelItem?.Invoke(index);
            // The close button hides the panel here without raising any event.
            _masterSelectPanelCloseButton.onClick.AddListener(hideMasterSelectPanel);

            // The deck name is edited in place: clicking the name shows its input field, losing
            // focus hides it, and each edit is passed on as the new text alone, without the item.
            _deckInfoItem.onClickNameButton += item => item.setNameInputFieldVisible(true);
            _deckInfoItem.onNameInputFieldValueChanged += (item, value) => onDeckNameInputFieldValueChanged?.Invoke(value);
            _deckInfoItem.onNameInputFieldDeselect += item => item.setNameInputFieldVisible(false);
            _saveDeckButton.onClick.AddListener(() => onClickSaveDeckButton?.Invoke());
            _exitEditButton.onClick.AddListener(() => onClickExitEditButton?.Invoke());
            _exportDeckButton.onClick.AddListener(() => onClickExportDeckButton?.Invoke());

            _deckCardList.onDeckItemPointerEnter += (index, data) => onDeckCardPointerEnter?.Invoke(index, data);
            _deckCardList.onDeckItemPointerExit += (index, data) => onDeckCardPointerExit?.Invoke(index, data);
            // Begin, drag and end are each checked against the flag when they happen. Turning the
            // flag off during a drag drops the remaining events, and turning it on mid-drag passes
            // drag and end events without a begin.
            _deckCardList.onDeckItemBeginDrag += (index, data) =>
            {
                if (_enableDragDeckCard)
                    onStartDragDeckCardListItem?.Invoke(index, data);
            };
            _deckCardList.onDeckItemDrag += (index, data) =>
            {
                if (_enableDragDeckCard)
                    onDragDeckCardListItem?.Invoke(index, data);
            };
            _deckCardList.onDeckItemEndDrag += (index, data) =>
            {
                if (_enableDragDeckCard)
                    onEndDragDeckCardListItem?.Invoke(index, data);
            };
        }

        /// <summary>
        /// Looks up every widget by its path under this object, replacing any reference set in the
        /// inspector; it runs from Awake and, being public, can also be called from outside.
        /// </summary>
        public void autoBind()
        {
            _returnButton = transform.Find("ReturnButton").GetComponent<Button>();
            _loadingObj = transform.Find("Loading").gameObject;
            _errorTipObj = transform.Find("ErrorTip").gameObject;
            _errorTipText = transform.Find("ErrorTip/Text").GetComponent<Text>();

            _deckListObj = transform.Find("DeckList").gameObject;
            _deckListScrollRect = transform.Find("DeckList/ScrollView").GetComponent<ScrollRect>();
            // The scroll rect and the deck list view sit on the same ScrollView object.
            _deckListView = transform.Find("DeckList/ScrollView").GetComponent<DeckViewPanel>();
            _addDeckButton = transform.Find("DeckList/AddDeckButton").GetComponent<Button>();
            _importDeckButton = transform.Find("DeckList/ImportDeckButton").GetComponent<Button>();
            _uploadDeckButton = transform.Find("DeckList/UploadDeckButton").GetComponent<Button>();
            _downloadDeckButton = transform.Find("DeckList/DownloadDeckButton").GetComponent<Button>();

            _masterSelectPanelObj = transform.Find("MasterSelectPanel").gameObject;
            _masterSelectionDeckViewPanel = transform.Find("MasterSelectPanel/DeckViewPanel").GetComponent<DeckViewPanel>();
            _masterSelectPanelCloseButton = transform.Find("MasterSelectPanel/CloseButton").GetComponent<Button>();

            _editDeckPanelObj = transform.Find("EditDeckPanel").gameObject;
            _editCardListObj = transform.Find("EditCardList").gameObject;
            _deckInfoItem = transform.Find("EditDeckPanel/DeckInfo").GetComponent<DeckListItem>();
            _characterNameText = transform.Find("EditDeckPanel/CharacterName").GetComponent<Text>();
            _deckCardCountText = transform.Find("EditDeckPanel/CardCount").GetComponent<Text>();
            _deckCardList = transform.Find("EditDeckPanel/DeckCardList").GetComponent<DeckCardList>();
            _saveDeckButton = transform.Find("EditDeckPanel/SaveButton").GetComponent<Button>();
            _exitEditButton = transform.Find("EditDeckPanel/ExitButton").GetComponent<Button>();
            _exportDeckButton = transform.Find("EditDeckPanel/ExportButton").GetComponent<Button>();

            _dragCard = transform.Find("DragCard").GetComponent<Card>();
            _dragDeckListItem = transform.Find("DragDeckListItem").GetComponent<DeckCardListItem>();
        }

        private void onDeckListItemNameValueChangedCallback(DeckListItem item, string value)
        {
            // The entry is found by scanning the list for the rect whose child is this entry, so
            // the index is its current position; an entry no longer in the list gives -1, which is
            // passed on as is.
            int index = _deckListView.DeckItemList.FindIndex(rect => rect.GetComponentInChildren<DeckListItem>() == item);
            onDeckListItemNameValueChanged?.Invoke(index, value);
        }
    }
}
