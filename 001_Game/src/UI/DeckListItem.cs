/*
 * Shows one deck or card-pool entry and turns its controls into events that carry the item itself,
 * so one handler can serve a whole list. updateView with view data sets the name, image, status
 * marks, toggle state and mode, and the mode decides which of the delete button, select toggle or
 * labelled button shows. The name switches between a text and a LocalizedInputField through
 * setNameInputFieldVisible. Edits are reported when editing ends, on deselect and on a change of
 * language. The input field starts hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BJSYGameCore.UI;

namespace UI
{
    /// <summary>
    /// One entry of a deck or card-pool list: an image and a name, with status marks, and the
    /// controls its mode shows (a delete button, a selection toggle or a labelled button). The name
    /// can be edited in place, per language.
    /// </summary>
    public class DeckListItem : UIObject
    {
        /// <summary>
        /// Which control the entry shows besides itself.
        /// </summary>
        public enum Mode
        {
            /// <summary>
            /// Only the entry itself, which can be clicked.
            /// </summary>
            Default,
            /// <summary>
            /// With a delete button.
            /// </summary>
            CanDelete,
            /// <summary>
            /// With a selection toggle.
            /// </summary>
            CanSelect,
            /// <summary>
            /// With a button labelled by the view data's buttonText.
            /// </summary>
            Button
        }

        #region 组件
        [SerializeField]
        private Button _button;
        [SerializeField]
        private Image _image;
        [SerializeField]
        private Text _nameText;
        /// <summary>
        /// _nameButton is on the same Name object as _nameText, so the name itself is the button.
        /// It is clickable only while the view data's canEditName is true.
        /// </summary>
        [SerializeField]
        private Button _nameButton;
        [SerializeField]
        private LocalizedInputField _nameInputField;
        [SerializeField]
        private Button _deleteButton;
        [SerializeField]
        private Toggle _selectToggle;
        [SerializeField]
        private Button _modeButton;
        [SerializeField]
        private Text _modeButtonText;
        [SerializeField]
        private GameObject _warningObj;
        [SerializeField]
        private GameObject _errorObj;
        [SerializeField]
        private GameObject _privatePoolsObj;
        [SerializeField]
        private GameObject _waitingObj;
        [SerializeField]
        private GameObject _bannedObj;
        #endregion

        #region 事件
        public event Action<DeckListItem> onClick;
        public event Action<DeckListItem> onClickDeleteButton;
        public event Action<DeckListItem, bool> onToggleValueChanged;
        public event Action<DeckListItem> onClickNameButton;
        public event Action<DeckListItem, string> onNameInputFieldValueChanged;
        public event Action<DeckListItem> onNameInputFieldDeselect;
        public event Action<DeckListItem, int> onNameInputFieldLanguageChanged;
        #endregion

        public void updateView(DeckListItemViewData viewData)
        {
            updateView(viewData.name, viewData.image);
            // Each mark shows exactly when its flag is set, so an item filled again drops marks
            // left from earlier data.
            _warningObj.SetActive(viewData.isWarning);
            _errorObj.SetActive(viewData.isError);
            _privatePoolsObj.SetActive(viewData.hasPrivatePools);
            _waitingObj.SetActive(viewData.isWaiting);
            _bannedObj.SetActive(viewData.banned);
            // Set without notify, so filling the view does not fire onToggleValueChanged as if the
            // user had clicked.
            _selectToggle.SetIsOnWithoutNotify(viewData.selected);
            _nameButton.interactable = viewData.canEditName;
            // The label is set in every mode but is seen only in Mode.Button.
            _modeButtonText.text = viewData.buttonText;
            SetMode(viewData.mode);
        }

        /// <summary>
        /// The name also goes into the input field without notify, so opening the editor starts
        /// from the name currently shown.
        /// </summary>
        public void updateView(string name, Sprite image)
        {
            _nameText.text = name;
            _nameInputField.inputField.SetTextWithoutNotify(name);
            _image.sprite = image;
        }

        public void SetMode(Mode mode)
        {
            // Default shows none of the three controls; each other mode shows exactly one.
            _deleteButton.gameObject.SetActive(mode == Mode.CanDelete);
            _selectToggle.gameObject.SetActive(mode == Mode.CanSelect);
            _modeButton.gameObject.SetActive(mode == Mode.Button);
        }

        public void initLanguages(string[] languageCodes)
        {
            // Languages must be set here before setLanguageIndex, whose index refers to this
            // array.
            _nameInputField.setLanguages(languageCodes);
        }

        public void setLanguageIndex(int index)
        {
            // Switches the shown language without raising OnLanguageChanged, so a change made from
            // code is not reported back.
            _nameInputField.setLanguageWithoutNotify(index);
        }

        /// <summary>
        /// While the name is edited the input field replaces the name text.
        /// </summary>
        public void setNameInputFieldVisible(bool visible)
        {
            _nameInputField.gameObject.SetActive(visible);
            _nameText.gameObject.SetActive(!visible);
        }

        protected override void Awake()
        {
            base.Awake();
            autoBind();
            _button.onClick.AddListener(() => onClick?.Invoke(this));
            // The mode button raises the same onClick as the entry itself, so listeners cannot
            // tell which of the two was pressed.
            _modeButton.onClick.AddListener(() => onClick?.Invoke(this));
            _deleteButton.onClick.AddListener(() => onClickDeleteButton?.Invoke(this));
            _selectToggle.onValueChanged.AddListener(value => onToggleValueChanged?.Invoke(this, value));
            _nameButton.onClick.AddListener(() => onClickNameButton?.Invoke(this));
            // onNameInputFieldValueChanged is raised from the input field's onEndEdit, not from a
            // change on every keystroke.
            _nameInputField.onEndEdit += value => onNameInputFieldValueChanged?.Invoke(this, value);
            _nameInputField.onDeselect += () => onNameInputFieldDeselect?.Invoke(this);
            _nameInputField.OnLanguageChanged += index => onNameInputFieldLanguageChanged?.Invoke(this, index);
            // The name text shows first; only setNameInputFieldVisible(true) brings up the input
            // field.
            setNameInputFieldVisible(false);
        }

        public void autoBind()
        {
            _button = transform.Find("Button").GetComponent<Button>();
            _image = transform.Find("Image").GetComponent<Image>();
            _nameText = transform.Find("Name").GetComponent<Text>();
            // Name carries both the Text and the Button, so both fields refer to one object.
            _nameButton = transform.Find("Name").GetComponent<Button>();
            _nameInputField = transform.Find("NameInputField").GetComponent<LocalizedInputField>();
            _deleteButton = transform.Find("DeleteButton").GetComponent<Button>();
            _selectToggle = transform.Find("SelectToggle").GetComponent<Toggle>();
            _modeButton = transform.Find("ModeButton").GetComponent<Button>();
            _modeButtonText = transform.Find("ModeButton/Text").GetComponent<Text>();
            _warningObj = transform.Find("Warning").gameObject;
            _errorObj = transform.Find("Error").gameObject;
            _privatePoolsObj = transform.Find("PrivatePools").gameObject;
            _waitingObj = transform.Find("Waiting").gameObject;
            _bannedObj = transform.Find("Banned").gameObject;
        }
    }
}
