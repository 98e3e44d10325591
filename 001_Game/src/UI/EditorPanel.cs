/*
 * Unity view for a card pool editor. It has two screens: a list of card pools, and an edit panel
 * for a single pool. The edit panel has two tabs, one for rules and one for card pool
 * dependencies. Awake connects the buttons, header, dropdown and dialog to public C# events. A
 * controller subscribes to those events and pushes state back through the init, set, update and
 * display methods. The two tab buttons and the name button are handled inside the panel: they
 * switch pages or show and hide the name field. Rows in the rule and dependency lists are reported
 * by their position in the owning ElementList.
 */
using BJSYGameCore.UI;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    class EditorPanel : MonoBehaviour
    {
        /// <summary>
        /// setCardPoolListWaiting toggles _cardPoolListRoot and _cardPoolListWaitingObj as a pair.
        /// _cardPoolListPanel is the whole list screen and is switched separately.
        /// </summary>
        [Header("卡池列表")]
        [SerializeField]
        private GameObject _cardPoolListRoot;
        [SerializeField]
        private GameObject _cardPoolListWaitingObj;
        [SerializeField]
        private GameObject _cardPoolListPanel;
        [SerializeField]
        private DeckViewPanel _cardPoolList;
        [SerializeField]
        private Button _returnButton;
        [SerializeField]
        private Button _addCardPoolButton;
        [SerializeField]
        private Button _importCardPoolButton;

        [Header("编辑器")]
        [SerializeField]
        private GameObject _cardPoolEditPanel;
        [SerializeField]
        private DeckListItem _cardPoolHeader;
        [SerializeField]
        private Button _saveCardPoolButton;
        [SerializeField]
        private Button _returnToCardPoolViewButton;
        [SerializeField]
        private Text _editorTitle;
        [SerializeField]
        private Button _newCardButton;
        [SerializeField]
        private Button _pasteCardButton;
        [SerializeField]
        private Button _exportCardPoolButton;

        [Header("选项卡")]
        [SerializeField]
        private Button _ruleTabButton;
        [SerializeField]
        private Button _cardPoolDepTabButton;
        [SerializeField]
        private GameObject _ruleTabPage;
        [SerializeField]
        private GameObject _cardPoolDepTabPage;

        [Header("规则编辑器")]
        [SerializeField]
        private DropdownMenu _addRuleLogicDropdown;
        [SerializeField]
        private ElementList _ruleLogicElementList;
        [SerializeField]
        private GameObject _createEventRuleDialogObj;
        [SerializeField]
        private CreateEventEffectDialog _createEventRuleDialog;

        [Header("卡池依赖")]
        [SerializeField]
        private Button _addCardPoolDepButton;
        [SerializeField]
        private ElementList _cardPoolDepList;
        [SerializeField]
        private Button _updateCardPoolDepsButton;

        /// <summary>
        /// Carries the row index that _cardPoolList reports for the clicked item or for its delete
        /// button.
        /// </summary>
        public event Action<int> onClickCardPoolListItem;
        public event Action<int> onClickCardPoolListItemDeleteButton;

        public event Action onClickReturnButton;

        public event Action onClickReturnToCardPoolViewButton;
        public event Action onClickDeleteCurCardPoolButton;
        public event Action onClickEditCardPoolImageButton;
        /// <summary>
        /// Awake subscribes this to the header's onNameInputFieldValueChanged, so it is raised with
        /// the current text on every change reported by the header.
        /// </summary>
        public event Action<string> onCardPoolNameInputFieldValueChanged;
        public event Action<int> onCardPoolNameInputFieldLanguageChanged;
        public event Action onClickAddCardPoolButton;
        public event Action onClickSaveCardPoolButton;
        public event Action onClickNewCardButton;
        public event Action onClickPasteCardButton;
        public event Action onClickExportCardPoolButton;
        public event Action onClickImportCardPoolButton;

        /// <summary>
        /// onClickAddRuleItem carries the index that _addRuleLogicDropdown reports for the chosen
        /// option. The rule item events carry the row's position in _ruleLogicElementList.
        /// </summary>
        public event Action<int> onClickAddRuleItem;
        public event Action<int> onClickRuleItem;
        public event Action<int> onClickRemoveRuleItem;
        /// <summary>
        /// Carries the index passed by the create-event dialog's onConfirm. That dialog's type list
        /// is filled by initEventNames.
        /// </summary>
        public event Action<int> onConfrimCreateEventRule;

        public event Action onClickAddCardPoolDepButton;
        public event Action<int> onClickRemoveCardPoolDepButton;
        public event Action<int> onClickReplaceCardPoolDepButton;
        public event Action onClickUpdateCardPoolDepsButton;

        public void setTitleText(string text)
        {
            _editorTitle.text = text;
        }

        public void setPasteButtonInteractable(bool value)
        {
            _pasteCardButton.interactable = value;
        }

        public void initLanguages(string[] languageCodes)
        {
            _cardPoolHeader.initLanguages(languageCodes);
        }

        public void setCardPoolNameLanguage(int value)
        {
            _cardPoolHeader.setLanguageIndex(value);
        }

        public void initEventNames(string[] names)
        {
            _createEventRuleDialog.setTypes(names);
        }

        /// <summary>
        /// Activates only the tab page that is the same object as page and deactivates the other.
        /// For example, displayTabPage(_cardPoolDepTabPage) hides the rule page and shows the
        /// dependency page. Passing null, or any object that is neither page, hides both.
        /// </summary>
        public void displayTabPage(GameObject page)
        {
            setTabPageActive(_ruleTabPage, page);
            setTabPageActive(_cardPoolDepTabPage, page);
        }

        public void setCardPoolListActive(bool value)
        {
            _cardPoolListPanel.SetActive(value);
        }

        /// <summary>
        /// The list panel and the edit panel are switched independently, so changing screens takes
        /// one call to each setter.
        /// </summary>
        public void setEditCardPoolPanelActive(bool value)
        {
            _cardPoolEditPanel.SetActive(value);
        }

        public void updateCurCardPoolInfo(string name, Sprite image)
        {
            // Builds new view data on each call. canEditName is always true for the current pool's
            // header.
            _cardPoolHeader.updateView(
                new DeckListItemViewData
                {
                    name = name,
                    image = image,
                    canEditName = true,
                }
            );
        }

        public void updateCardPoolList(DeckListItemViewData[] deckViewData)
        {
            _cardPoolList.update(deckViewData);
        }

        /// <summary>
        /// The two objects are always opposite. For example, true shows the waiting object and
        /// hides the list root; false does the reverse.
        /// </summary>
        public void setCardPoolListWaiting(bool value)
        {
            _cardPoolListWaitingObj.SetActive(value);
            _cardPoolListRoot.SetActive(!value);
        }

        public void initRuleNames(string[] names)
        {
            // Clears before adding, so the list is replaced rather than appended. Calling twice
            // with two names leaves two options, not four.
            _addRuleLogicDropdown.ClearOptions();
            _addRuleLogicDropdown.AddOptions(names.ToList());
        }

        public void openCreateEventRuleDialog()
        {
            _createEventRuleDialogObj.SetActive(true);
        }

        public void hideCreateEventRuleDialog()
        {
            _createEventRuleDialogObj.SetActive(false);
        }

        public void updateRules(string[] names)
        {
            // Hands ElementList the row count and three callbacks. The first fills row i with
            // names[i]. The second subscribes the row's edit and remove handlers, and the third
            // unsubscribes exactly those same handlers. Keep the second and third in step, or a
            // row may stay subscribed and report a click more than once.
            _ruleLogicElementList.updateList(names.Length, (i, rect) =>
            {
                var name = names[i];
                rect.GetComponent<EffectListItem>().update(name);
            }, rect => 
            {
                var item = rect.GetComponent<EffectListItem>();
                item.onEditButtonClick += onClickRuleItemCallback;
                item.onRemoveButtonClick += onClickRemoveRuleItemCallback;
            }, rect =>
            {
                var item = rect.GetComponent<EffectListItem>();
                item.onEditButtonClick -= onClickRuleItemCallback;
                item.onRemoveButtonClick -= onClickRemoveRuleItemCallback;
            });
        }

        public void setAutoUpdateDepButtonInteractable(bool interactable)
        {
            _updateCardPoolDepsButton.interactable = interactable;
        }

        /// <summary>
        /// Each tuple fills one row. Its fields go to CardPoolDependencyItem.update in the order
        /// name, missing, variant. Subscription and unsubscription work as in updateRules.
        /// </summary>
        public void updateCardPoolDependencies((string name, bool missing, bool variant)[] viewdata)
        {
            _cardPoolDepList.updateList(viewdata.Length, (i, rect) =>
            {
                rect.GetComponent<CardPoolDependencyItem>().update(viewdata[i].name, viewdata[i].missing, viewdata[i].variant);
            }, (rect) =>
            {
                var item = rect.GetComponent<CardPoolDependencyItem>();
                item.onRemoveButtonClick += onClickRemoveDependencyItemCallback;
                item.onReplaceButtonClick += onClickReplaceDependencyItemCallback;
            }, (rect) =>
            {
                var item = rect.GetComponent<CardPoolDependencyItem>();
                item.onRemoveButtonClick -= onClickRemoveDependencyItemCallback;
                item.onReplaceButtonClick -= onClickReplaceDependencyItemCallback;
            });
        }

        /// <summary>
        /// Everything is wired once here. An unassigned serialized reference throws at its line,
        /// and every control wired after it stays unconnected.
        /// </summary>
        void Awake()
        {
            _returnButton.onClick.AddListener(() =>
            {
                onClickReturnButton?.Invoke();
            });
            // These anonymous lambdas cannot be removed later. They only forward the index that
            // _cardPoolList supplies.
            _cardPoolList.onClickItemButton += (index) => onClickCardPoolListItem?.Invoke(index);
            _cardPoolList.onClickItemDeleteButton += (index) => onClickCardPoolListItemDeleteButton?.Invoke(index);
            _addCardPoolButton.onClick.AddListener(onClickAddCardPoolButtonCallback);
            _saveCardPoolButton.onClick.AddListener(onClickSaveCardPoolButtonCallback);
            _returnToCardPoolViewButton.onClick.AddListener(onClickReturnToCardPoolViewButtonCallback);
            _cardPoolHeader.onClickDeleteButton += onClickDeleteCurCardPoolButtonCallback;
            _cardPoolHeader.onClick += onClickEditCardPoolImageButtonCallback;
            // Clicking the name shows the input field and deselecting it hides it again. Neither
            // step raises a public event; only value and language changes are forwarded.
            _cardPoolHeader.onClickNameButton += onClickEditCardPoolNameButtonCallback;
            _cardPoolHeader.onNameInputFieldValueChanged += onEndEditCardPoolNameInputFieldCallback;
            _cardPoolHeader.onNameInputFieldDeselect += onCardPoolNameInputFieldDeselectCallback;
            _cardPoolHeader.onNameInputFieldLanguageChanged += onCardPoolNameInputFieldLanguageChangedCallback;
            _newCardButton.onClick.AddListener(onClickNewCardButtonCallback);
            _pasteCardButton.onClick.AddListener(onClickPasteCardButtonCallback);
            _exportCardPoolButton.onClick.AddListener(onClickExportCardPoolButtonCallback);
            _importCardPoolButton.onClick.AddListener(onClickImportCardPoolButtonCallback);

            _addRuleLogicDropdown.onClickItem.AddListener(onClickAddRuleItemCallback);
            _createEventRuleDialog.onConfirm += onConfirmCreateEventRuleCallback;

            // The tab buttons never leave the panel. They call displayTabPage directly with their
            // own page.
            _ruleTabButton.onClick.AddListener(() => displayTabPage(_ruleTabPage));
            _cardPoolDepTabButton.onClick.AddListener(() => displayTabPage(_cardPoolDepTabPage));

            _addCardPoolDepButton.onClick.AddListener(() => onClickAddCardPoolDepButton?.Invoke());
            _updateCardPoolDepsButton.onClick.AddListener(() => onClickUpdateCardPoolDepsButton?.Invoke());
        }

        void onClickAddCardPoolButtonCallback()
        {
            onClickAddCardPoolButton?.Invoke();
        }

        void onClickSaveCardPoolButtonCallback()
        {
            onClickSaveCardPoolButton?.Invoke();
        }

        void onClickReturnToCardPoolViewButtonCallback()
        {
            onClickReturnToCardPoolViewButton?.Invoke();
        }

        /// <summary>
        /// The header passes itself as item. It is ignored because the event always refers to the
        /// current pool.
        /// </summary>
        void onClickDeleteCurCardPoolButtonCallback(DeckListItem item)
        {
            onClickDeleteCurCardPoolButton?.Invoke();
        }

        void onClickEditCardPoolImageButtonCallback(DeckListItem item)
        {
            onClickEditCardPoolImageButton?.Invoke();
        }

        void onClickEditCardPoolNameButtonCallback(DeckListItem item)
        {
            _cardPoolHeader.setNameInputFieldVisible(true);
        }

        void onEndEditCardPoolNameInputFieldCallback(DeckListItem item, string value)
        {
            onCardPoolNameInputFieldValueChanged?.Invoke(value);
        }

        void onCardPoolNameInputFieldDeselectCallback(DeckListItem item)
        {
            _cardPoolHeader.setNameInputFieldVisible(false);
        }

        void onCardPoolNameInputFieldLanguageChangedCallback(DeckListItem item, int value)
        {
            onCardPoolNameInputFieldLanguageChanged?.Invoke(value);
        }

        void onClickNewCardButtonCallback()
        {
            onClickNewCardButton?.Invoke();
        }

        void onClickPasteCardButtonCallback()
        {
            onClickPasteCardButton?.Invoke();
        }

        void onClickExportCardPoolButtonCallback()
        {
            onClickExportCardPoolButton?.Invoke();
        }

        void onClickImportCardPoolButtonCallback()
        {
            onClickImportCardPoolButton?.Invoke();
        }

        void onClickAddRuleItemCallback(int index)
        {
            onClickAddRuleItem?.Invoke(index);
        }

        void onClickRuleItemCallback(EffectListItem ruleItem)
        {
            // The position is looked up at click time rather than captured when the row is
            // subscribed, so the index reflects where the row sits in _ruleLogicElementList now.
            onClickRuleItem?.Invoke(_ruleLogicElementList.indexOf(ruleItem));
        }

        void onClickRemoveRuleItemCallback(EffectListItem ruleItem)
        {
            onClickRemoveRuleItem?.Invoke(_ruleLogicElementList.indexOf(ruleItem));
        }

        void onConfirmCreateEventRuleCallback(int index)
        {
            onConfrimCreateEventRule?.Invoke(index);
        }

        void onClickRemoveDependencyItemCallback(CardPoolDependencyItem item)
        {
            // The row index comes from _cardPoolDepList at click time, as for the rule rows.
            onClickRemoveCardPoolDepButton?.Invoke(_cardPoolDepList.indexOf(item));
        }

        void onClickReplaceDependencyItemCallback(CardPoolDependencyItem item)
        {
            onClickReplaceCardPoolDepButton?.Invoke(_cardPoolDepList.indexOf(item));
        }

        void setTabPageActive(GameObject page, GameObject opening)
        {
            // Compares GameObject references. Exactly one tab is active when opening is one of the
            // two pages.
            page.SetActive(opening == page);
        }
    }
}
