/*
 * Unity editor panel for one card: a controller fills it through the public setters and reacts to
 * its public events. Setters write values into both the preview `_card` and the matching widget.
 * They use the "WithoutNotify" variants, so pushing state in does not echo back out as an event.
 * `Awake` wires every widget once to a private callback, and each callback only re-raises a public
 * event with an index, text or flag; the outside listener decides and pushes the result back in
 * through a setter. Name, subname, description, cost, attack and life are edited by swapping the
 * card-face text for an input field and back. The custom property rows and the sound rows are
 * rebuilt from arrays, attaching handlers when a row is created and detaching them when it is
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BJSYGameCore.UI;
using Game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Adds the card and property pages to the base panel's page handling (see `getPages`), and
    /// relies on `base.Awake` running before its own wiring.
    /// </summary>
    public class CardEditorPanel : EditorPanelBase
    {
        /// <summary>
        /// Live preview card with three faces (item, servant, spell). The edit handlers hide and
        /// show text on all of these faces, and the setters write values straight into it.
        /// </summary>
        [Header("编辑内容")] [SerializeField] private Card _card;

        [SerializeField] private Text _idText;

        [SerializeField] private Dropdown _typeDropdown;

        [SerializeField] private Toggle _isTokenToggle;

        /// <summary>
        /// Container for the skill reference row; only its visibility is controlled, through
        /// `setSkillRefVisible`.
        /// </summary>
        [SerializeField] private GameObject _skillIdGameObject;
        [SerializeField] private CardViewDeckCardListItem _skillRef;
        [SerializeField] private Button _skillRefEditButton;

        /// <summary>
        /// Keyword properties; their button and value events are re-raised with `isCustomField` set
        /// to false.
        /// </summary>
        [SerializeField] private CardPropertiesFoldout _keywordsFoldout;

        [SerializeField] private Dropdown _characterDropdown;
        [SerializeField] private Dropdown _skinDropdown;
        [SerializeField] private Button _changeSkinNameButton;
        [SerializeField] private Button _deleteSkinButton;
        [SerializeField] private InputField _skinNameInputField;

        /// <summary>
        /// Sound rows rebuilt by `updateSoundItems`; a clicked row is turned back into its position
        /// with `indexOf`.
        /// </summary>
        [SerializeField] private ElementList _sounds;

        [SerializeField] private EffectList _effectList;

        [Header("Edit Buttons")]
        [SerializeField] private Button _editNameButton;

        [SerializeField] private Button _editSubnameButton;

        [SerializeField] private Button _editDescButton;

        [SerializeField] private Button _editCostButton;

        [SerializeField] private Button _editAttackButton;

        [SerializeField] private Button _editLifeButton;

        [SerializeField] private Button _editImageButton;

        [SerializeField] private Button _saveToImageButton;
        [Header("Fields")]
        [SerializeField] private LocalizedInputField _nameInputField;

        [SerializeField] private LocalizedInputField _subnameInputField;

        [SerializeField] private Button _descEndEditButton;

        [SerializeField] private LocalizedInputField _descInputField;

        [SerializeField] private Dropdown _tagDropdown;

        [SerializeField] private InputField _costInputField;

        [SerializeField] private InputField _attackInputField;

        [SerializeField] private InputField _lifeInputField;

        [SerializeField] private Button _copyCardButton;

        [SerializeField] private InputField _tagInputField;

        [Header("Pages")]
        [SerializeField] private Button _cardPageButton;

        [SerializeField] private Button _propertyPageButton;

        [SerializeField] private GameObject _cardPage;

        [SerializeField] private GameObject _propertyPage;

        [SerializeField] private GameObject _cardPageIndicator;

        [SerializeField] private GameObject _propertyPageIndicator;

        [Header("Custom Properties")]
        [SerializeField] private Button _addCustomPropertyButton;

        [SerializeField]
        private CreatePropertyItemDialog _createCustomPropDialog;

        [SerializeField]
        private RectTransform _customPropertiesRoot;

        [SerializeField]
        private RectTransform _customPropertyItemTemplate;

        [Header("Misc")]
        public GameObject _copyHintTextObj;

        /// <summary>
        /// Rows currently built for custom properties, kept in step with the last array passed to
        /// `updateCustomProperties` by `UIHelper.updateList`; row i shows item i.
        /// </summary>
        private List<RectTransform> _customPropertyItemList = new List<RectTransform>();

        public event Action<int> onChangeSkin;

        public event Action<string> onChangeSkinName;

        public event Action onClickDeleteSkinButton;


        public event Action<int> onChangeType;

        public event Action<bool> onIsTokenToggleValueChanged;

        public event Action<int> onChangeCharacter;

        public event Action<string> onChangeCost;

        public event Action<string> onChangeName;

        public event Action<string> onChangeSubName;

        /// <summary>
        /// Asked for a sprite when the image edit button is clicked. If several handlers subscribe,
        /// only the task returned by the last one is awaited, as with any multicast delegate that
        /// returns a value.
        /// </summary>
        public event Func<Task<Sprite>> onNeedSelectImage;

        public event Action<string> onChangeDesc;

        public event Action<string> onChangeAttack;

        public event Action<string> onChangeLife;

        public event Action<string> onChangeTag;
        public event Action onSaveCardFaceToImage;
        public event Action<int> onChangeRace;

        public event Action<int> onClickEditEffectButton;

        public event Action<int> onClickRemoveEffectButton;

        public event Action<int> onClickAddEffectMenu;

        public event Action<int, string> onEffectListItemInputFieldEndEdit;

        public event Action onClickCopyCardButton;

        public event Action onClickSkillRefButton;

        public event Action onSkillRefEditButtonClicked;

        public event Action<int, SoundItem.Buttons> onSoundButtonClicked;

        /// <summary>
        /// Carries the new language index, which refers to the codes array given to
        /// `initLanguages`, plus which of the three localized fields changed.
        /// </summary>
        public event Action<int, CardInputField> onInputFieldLanguageChanged;

        public event Action<CardInputField> onInputFieldDeselect;

        public event Action<PropertyItemInfo> onConfirmCreateCustomProperty;

        /// <summary>
        /// (isCustomField, name, value)
        /// </summary>
        public event Action<bool, string, object> onPropertyValueChanged;

        /// <summary>
        /// (isCustomField, name, indexes, button)
        /// </summary>
        public event Action<bool, string, int[], ValueInputFieldButton>
            onClickPropertyButton;

        public event Action<string> onDeleteCustomProperty;

        /// <summary>
        /// Exposes the preview so callers can read the values it currently shows.
        /// </summary>
        public Card card => _card;

        public CardPropertiesFoldout keywordsFoldout => _keywordsFoldout;

        public void setId(int id)
        {
            _idText.text = id.ToString();
        }

        /// <summary>
        /// Replaces all options, so the indexes used by `setCharacter` and reported by
        /// `onChangeCharacter` are positions in this array.
        /// </summary>
        public void setSelectableCharacters(string[] charactersName)
        {
            _characterDropdown.ClearOptions();
            _characterDropdown.AddOptions(new List<string>(charactersName));
        }

        public void setCharacter(int index)
        {
            // Does not raise `onChangeCharacter`, so a controller can sync the dropdown without
            // re-entering its own handler.
            _characterDropdown.SetValueWithoutNotify(index);
        }

        /// <summary>
        /// The dropdown ends up with one more option than there are skins, because a fixed entry is
        /// appended last. With two skins, indexes 0 and 1 are skins and 2 is the appended entry;
        /// `onChangeSkin` reports that raw index and leaves the meaning to the listener.
        /// </summary>
        public void setSkinNames(string[] skinNames)
        {
            _skinDropdown.ClearOptions();
            var options = new List<string>(skinNames);
            options.Add("新建皮肤");
            _skinDropdown.AddOptions(options);
        }

        public void setSkin(int skinIndex)
        {
            _skinDropdown.SetValueWithoutNotify(skinIndex);
        }

        /// <summary>
        /// All three localized fields get the same code list, so a language index means the same
        /// language in each of them.
        /// </summary>
        public void initLanguages(string[] codes)
        {
            _nameInputField.setLanguages(codes);
            _subnameInputField.setLanguages(codes);
            _descInputField.setLanguages(codes);
        }

        /// <summary>
        /// Index 0 is the first code passed to `initLanguages`.
        /// </summary>
        public void resetInputFieldLanguages()
        {
            _nameInputField.setLanguageWithoutNotify(0);
            _subnameInputField.setLanguageWithoutNotify(0);
            _descInputField.setLanguageWithoutNotify(0);
        }

        public void initTypes(string[] types)
        {
            _typeDropdown.ClearOptions();
            _typeDropdown.AddOptions(new List<string>(types));
        }

        /// <summary>
        /// The index only moves the dropdown and the name only changes the preview, so a caller has
        /// to pass a matching pair.
        /// </summary>
        public void setType(int typeIndex,string typeName)
        {
            _typeDropdown.SetValueWithoutNotify(typeIndex);
            _card.setTypeByName(typeName);
        }

        public void setIsToken(bool value)
        {
            _isTokenToggle.SetIsOnWithoutNotify(value);
        }

        /// <summary>
        /// Drops null and empty entries, then joins the rest with commas; {"a", "", "b"} becomes
        /// "a,b". The preview card is not touched. This field is listened to only through
        /// `onEndEdit`, so setting its text here raises no `onChangeTag`.
        /// </summary>
        public void setTags(string[] tags)
        {
            var _tags = new List<string>(tags);
            _tags.RemoveAll(s => string.IsNullOrEmpty(s));
            tags = _tags.ToArray();
            _tagInputField.text = string.Join(",",tags);
        }

        /// <summary>
        /// Updates the preview first and then the input field, so both show the same string; no
        /// event is raised.
        /// </summary>
        public void setCost(string cost)
        {
            _card.setCost(cost);
            _costInputField.SetTextWithoutNotify(cost);
        }

        public void setName(string name)
        {
            _card.setName(name);
            _nameInputField.inputField.SetTextWithoutNotify(name);
        }

        /// <summary>
        /// Display mode and edit mode are always opposite. When the input field is active, the edit
        /// button and the name text on all three faces are hidden, and the other way round.
        /// </summary>
        public void setNameInputFieldActive(bool active)
        {
            _nameInputField.gameObject.SetActive(active);
            _editNameButton.gameObject.SetActive(!active);
            _card.itemCardFace.nameText.gameObject.SetActive(!active);
            _card.servantCardFace.nameText.gameObject.SetActive(!active);
            _card.spellCardFace.nameText.gameObject.SetActive(!active);
        }

        public void setSubName(string subName)
        {
            _card.setSubname(subName);
            _subnameInputField.inputField.SetTextWithoutNotify(subName);
        }

        /// <summary>
        /// Only the servant face has a subname text, so only that face is switched.
        /// </summary>
        public void setSubnameInputFieldActive(bool active)
        {
            _subnameInputField.gameObject.SetActive(active);
            _editSubnameButton.gameObject.SetActive(!active);
            _card.servantCardFace.subNameText.gameObject.SetActive(!active);
        }

        public void setImage(Sprite sprite)
        {
            _card.setImage(sprite);
        }

        public void setDesc(string text)
        {
            _card.setDesc(text);
            _descInputField.inputField.SetTextWithoutNotify(text);
        }

        /// <summary>
        /// The extra end-edit button for the description is shown and hidden together with its
        /// input field.
        /// </summary>
        public void setDescInputFieldActive(bool active)
        {
            _descEndEditButton.gameObject.SetActive(active);
            _descInputField.gameObject.SetActive(active);
            _editDescButton.gameObject.SetActive(!active);
            _card.itemCardFace.descText.gameObject.SetActive(!active);
            _card.servantCardFace.descText.gameObject.SetActive(!active);
            _card.spellCardFace.descText.gameObject.SetActive(!active);
        }

        public void setAttack(string attack)
        {
            _card.setAttack(attack);
            _attackInputField.SetTextWithoutNotify(attack);
        }

        public void setLife(string life)
        {
            _card.setLife(life);
            _lifeInputField.SetTextWithoutNotify(life);
        }

        /// <summary>
        /// Options for the tag dropdown; `setRace` selects among them by index and its change is
        /// reported as `onChangeRace`.
        /// </summary>
        public void initTags(string[] tags)
        {
            _tagDropdown.ClearOptions();
            _tagDropdown.AddOptions(new List<string>(tags));
        }

        /// <summary>
        /// The name goes to the preview through `setTag` and the index goes to the dropdown without
        /// notification; both must describe the same entry.
        /// </summary>
        public void setRace(int index, string name)
        {
            _card.setTag(name);
            _tagDropdown.SetValueWithoutNotify(index);
        }

        public void setSkillRef(Sprite spr, string name)
        {
            _skillRef.updateView(name, spr);
        }

        public void setEffectTypes(string[] effectTypeNames)
        {
            _effectList.setAddEffectMenu(effectTypeNames);
        }

        public void setEffectScrollValue(float value)
        {
            _effectList.setScrollValue(value);
        }

        /// <summary>
        /// Applied to the template as well as to every existing row. Rows that
        /// `updateCustomProperties` later builds from this template then carry the same settings as
        /// the ones already present.
        /// </summary>
        public void initValueInputFieldProperties(ValueInputFieldProperties props)
        {
            _customPropertyItemTemplate.GetComponent<PropertyItemField>().initInputFieldProperties(props);
            foreach (var item in _customPropertyItemList)
            {
                item.GetComponent<PropertyItemField>().initInputFieldProperties(props);
            }
        }

        /// <summary>
        /// An `activeIndex` of -1 is the default passed on to the effect list when no item is meant
        /// to be active.
        /// </summary>
        public void setEffects(string[] effectNames, int activeIndex = -1)
        {
            _effectList.updateList(effectNames, activeIndex);
        }

        public void setSkillRefVisible(bool visible)
        {
            _skillIdGameObject.SetActive(visible);
        }

        /// <summary>
        /// Returns quietly when the list has no row at that index (Unity's bool conversion treats a
        /// missing or destroyed component as false).
        /// </summary>
        public void setSoundItemInteractable(int index, bool interactable)
        {
            var item = _sounds.getElement<LabeledSoundItem>(index);
            if (!item) return;
            item.soundItem.interactable = interactable;
        }

        /// <summary>
        /// Row i is filled from `viewDatas[i]`. The add callback subscribes
        /// `onSoundButtonClickedCallback` when a row is created and the remove callback
        /// unsubscribes it, so a row dropped from the list stops reporting clicks.
        /// </summary>
        public void updateSoundItems((string imageTmpName, Sprite image)[] viewDatas)
        {
            _sounds.updateList(viewDatas.Length, (i, rect) =>
            {
                var item = rect.GetComponent<LabeledSoundItem>();
                var (s, sprite) = viewDatas[i];
                item.updateView(s, sprite);
            }, rect => rect.GetComponent<LabeledSoundItem>().onSoundItemClick += onSoundButtonClickedCallback,
                rect => rect.GetComponent<LabeledSoundItem>().onSoundItemClick -= onSoundButtonClickedCallback);
        }

        /// <summary>
        /// Spell faces hide the subname, attack and life edit buttons. Item faces hide only the
        /// subname button. Only Servant shows the tag dropdown.
        /// </summary>
        public void switchCardFace(CardFaceType type)
        {
            _editSubnameButton.gameObject.SetActive(type != CardFaceType.Spell && type != CardFaceType.Item);
            _tagDropdown.gameObject.SetActive(type == CardFaceType.Servant);

            _editAttackButton.gameObject.SetActive(type != CardFaceType.Spell);
            _editLifeButton.gameObject.SetActive(type != CardFaceType.Spell);

            Vector3 namePos;
            // Spell and Item use their own face's name position; Servant and any other value fall
            // to the servant face.
            switch (type) {
                case CardFaceType.Spell:
                    namePos = _card.spellCardFace.nameText.transform.position;
                    break;
                case CardFaceType.Item:
                    namePos = _card.itemCardFace.nameText.transform.position;
                    break;
                default:
                    namePos = _card.servantCardFace.nameText.transform.position;
                    break;
            }

            // Both the edit button and the input field are placed over the active face's name
            // text, so edit mode overlays the text it replaces.
            _editNameButton.transform.position = namePos;
            _nameInputField.transform.position = namePos;
            _nameInputField.inputField.textComponent.alignment = TextAnchor.MiddleCenter;
        }

        /// <summary>
        /// Returns the panel to display mode. It shows the card page with its indicator, puts
        /// language index 0 on all localized fields, hides the copy hint, closes open dropdown
        /// lists, and for each numeric and text field deactivates and hides the input and shows its
        /// edit button.
        /// </summary>
        public override void reset()
        {
            displayPage(_cardPage, _cardPageIndicator);

            resetInputFieldLanguages();

            hideCopyHint();

            _skinDropdown.Hide();
            _characterDropdown.Hide();
            _typeDropdown.Hide();

            _tagDropdown.Hide();
            // Shows the tag dropdown whatever the face type; a following `switchCardFace` call
            // hides it again for non-servant faces.
            _tagDropdown.gameObject.SetActive(true);

            // Each field is deactivated before it is hidden, so it does not stay focused while
            // invisible.
            _costInputField.DeactivateInputField();
            _editCostButton.gameObject.SetActive(true);
            _costInputField.gameObject.SetActive(false);

            _attackInputField.DeactivateInputField();
            _editAttackButton.gameObject.SetActive(true);
            _attackInputField.gameObject.SetActive(false);

            _lifeInputField.DeactivateInputField();
            _editLifeButton.gameObject.SetActive(true);
            _lifeInputField.gameObject.SetActive(false);

            // The skin name field is only deactivated here; its visibility is switched by the skin
            // rename handlers.
            _skinNameInputField.DeactivateInputField();
            _editNameButton.gameObject.SetActive(true);
            _nameInputField.inputField.DeactivateInputField();
            _nameInputField.gameObject.SetActive(false);
            _editSubnameButton.gameObject.SetActive(true);
            _subnameInputField.inputField.DeactivateInputField();
            _subnameInputField.gameObject.SetActive(false);
            _editDescButton.gameObject.SetActive(true);
            _descEndEditButton.gameObject.SetActive(false);
            _descInputField.inputField.DeactivateInputField();
            _descInputField.gameObject.SetActive(false);
        }

        public void showEffectListItemInputField(int index, string value)
        {
            _effectList.showItemInputField(index, value);
        }

        public void hideEffectListItemInputField(int index)
        {
            _effectList.hideItemInputField(index);
        }

        /// <summary>
        /// `types` and `names` are handed together to the create dialog, which pairs them by
        /// position.
        /// </summary>
        public void setCustomPropertyTypes(ActionNodeValueType[] types, string[] names)
        {
            _createCustomPropDialog.setTypes(types, names);
        }

        /// <summary>
        /// The dialog is hidden only when a caller passes false; confirming it does not close it
        /// from this class.
        /// </summary>
        public void displayCustomPropertyDialog(bool display)
        {
            if (display) _createCustomPropDialog.display();
            else _createCustomPropDialog.hide();
        }

        /// <summary>
        /// Reuses, adds or removes rows so their count matches `items.Length`, and refreshes row i
        /// from `items[i]`. New rows get the value, button and delete handlers; removed rows lose
        /// all three, so they stop raising panel events.
        /// </summary>
        public void updateCustomProperties(PropertyItemInfo[] items)
        {
            var count = items.Length;
            BJSYGameCore.UI.UIHelper.updateList(_customPropertiesRoot, _customPropertyItemTemplate, _customPropertyItemList,
                count, (i, rect) =>
                {
                    rect.GetComponent<PropertyItemField>().updateItem(items[i]);
                }, rect =>
                {
                    var prop = rect.GetComponent<PropertyItemField>();
                    prop.onValueChanged += onCustomPropertyValueChangedCallback;
                    prop.onClickButton += onClickCustomPropertyButtonCallback;
                    prop.onClickDelete += onDeleteCustomPropertyCallback;
                }, rect =>
                {
                    var prop = rect.GetComponent<PropertyItemField>();
                    prop.onClickButton -= onClickCustomPropertyButtonCallback;
                    prop.onValueChanged -= onCustomPropertyValueChangedCallback;
                    prop.onClickDelete -= onDeleteCustomPropertyCallback;
                });
        }

        /// <summary>
        /// Returns one entry per current row in list order. An entry is null for a row that has no
        /// `PropertyItemField`.
        /// </summary>
        public PropertyItemField[] getCustomPropertyItemFields()
        {
            return _customPropertyItemList
                .Select(i => i.GetComponent<PropertyItemField>()).ToArray();
        }

        /// <summary>
        /// Linear search by exact string equality. It skips destroyed rows and rows without the
        /// component, returns the first match, and returns null when nothing matches.
        /// </summary>
        public PropertyItemField getCustomPropertyItemField(string name)
        {
            foreach (var item in _customPropertyItemList)
            {
                if (item == null) continue;
                var field = item.GetComponent<PropertyItemField>();
                if (field == null) continue;
                if (field.propertyName == name)
                {
                    return field;
                }
            }

            return null;
        }

        public void showCustomPropertyDialogError(string message)
        {
            _createCustomPropDialog.showErrorTip(message);
        }

        /// <summary>
        /// Switching off and then on makes Unity run the object's `OnEnable` again, so the hint
        /// restarts even if it is already showing.
        /// </summary>
        public void showCopyHint()
        {
            _copyHintTextObj.SetActive(false);
            _copyHintTextObj.SetActive(true);
        }

        public void hideCopyHint()
        {
            _copyHintTextObj.SetActive(false);
        }

        /// <summary>
        /// Subscribes each widget once for the panel's lifetime; nothing here unsubscribes. Every
        /// handler only forwards to a public event or toggles visibility.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // Falls back to a fixed child path when the inspector reference is empty. If that path
            // is missing, `Find` returns null and the `GetComponent` call throws.
            if (_typeDropdown == null)
                _typeDropdown = transform.Find("DetailPanel/TypeDropdownField/DropdownLight").GetComponent<Dropdown>();
            
            _typeDropdown.onValueChanged.AddListener(onTypeDropdownValueChanged);

            _skillRef.onClick += onSkillIDInputFieldEndEdit;
            _skillRefEditButton.onClick.AddListener(onSkillRefEditButtonClickedCallback);

            _characterDropdown.onValueChanged.AddListener(onCharacterDropdownValueChanged);

            _isTokenToggle.onValueChanged.AddListener(onIsTokenToggleValueChangedCallback);

            // Initial skin controls: the dropdown and both buttons are visible and the rename
            // field is hidden, matching the state `onSkinNameInputFieldEndEdit` restores.
            _skinDropdown.gameObject.SetActive(true);
            _skinDropdown.onValueChanged.AddListener(onSkinDropdownValueChanged);

            _changeSkinNameButton.gameObject.SetActive(true);
            _changeSkinNameButton.onClick.AddListener(onChangeSkinNameButtonClicked);

            _deleteSkinButton.gameObject.SetActive(true);
            _deleteSkinButton.onClick.AddListener(onDeleteSkinButtonClicked);

            _skinNameInputField.gameObject.SetActive(false);
            _skinNameInputField.onEndEdit.AddListener(onSkinNameInputFieldEndEdit);

            _editNameButton.onClick.AddListener(onEditNameButtonClicked);

            _editSubnameButton.onClick.AddListener(onEditSubnameButtonClicked);

            _editDescButton.onClick.AddListener(onEditDescButtonClicked);

            _editImageButton.onClick.AddListener(onEditImageButtonClicked);

            _editCostButton.onClick.AddListener(onEditCostButtonClicked);

            _editAttackButton.onClick.AddListener(onEditAttackButtonClicked);

            _editLifeButton.onClick.AddListener(onEditLifeButtonClicked);
            
            _saveToImageButton.onClick.AddListener(onSaveToImageButtonClickedCallback);

            // Each lambda tags the shared deselect and language events with the field it came
            // from, so a listener can tell the three localized fields apart.
            _nameInputField.onDeselect += () => onInputFieldDeselect?.Invoke(CardInputField.Name);
            _nameInputField.onEndEdit += onNameInputFieldEndEdit;
            _nameInputField.OnLanguageChanged += (value) => onInputFieldLanguageChanged?.Invoke(value,CardInputField.Name);

            _subnameInputField.onDeselect += ()=>onInputFieldDeselect?.Invoke(CardInputField.Subname);
            _subnameInputField.onEndEdit += onSubNameInputFieldEndEdit;
            _subnameInputField.OnLanguageChanged += (value) => onInputFieldLanguageChanged?.Invoke(value, CardInputField.Subname);

            _descInputField.onDeselect += () => onInputFieldDeselect?.Invoke(CardInputField.Description);
            _descInputField.onEndEdit += onDescInputFieldEndEdit;
            _descInputField.OnLanguageChanged +=(value) => onInputFieldLanguageChanged?.Invoke(value, CardInputField.Description);

            _descEndEditButton.onClick.AddListener(onDescEndEditButtonClicked);

            _tagDropdown.onValueChanged.AddListener(onTagDropdownValueChangedCallback);

            _tagInputField.onEndEdit.AddListener(onTagInputFieldEndEdit);

            _costInputField.onEndEdit.AddListener(onCostInputFieldEndEdit);

            _attackInputField.onEndEdit.AddListener(onAttackInputFieldEndEdit);

            _lifeInputField.onEndEdit.AddListener(onLifeInputFieldEndEdit);

            _effectList.onClickAddEffect += onAddEffectButtonClicked;
            _effectList.onClickItemEditButton += onClickEffectListItemEditButton;
            _effectList.onClickItemRemoveButton += onClickEffectListItemRemoveButton;
            _effectList.onItemInputFieldEndEdit += onEffectListItemInputFieldEndEditCallback;

            _copyCardButton.onClick.AddListener(onClickCopyCardButtonCallback);

            _cardPageButton.onClick.AddListener(onClickCardPageButtonCallback);

            _propertyPageButton.onClick.AddListener(onClickPropertyPageButtonCallback);

            // Only opens the dialog; the controller closes it with
            // `displayCustomPropertyDialog(false)` or reports problems with
            // `showCustomPropertyDialogError`.
            _addCustomPropertyButton.onClick.AddListener(() => { displayCustomPropertyDialog(true); });

            // The confirmed item is forwarded as it is; validation and creation are left to
            // `onConfirmCreateCustomProperty` listeners.
            _createCustomPropDialog
                .onConfirm += (item) => onConfirmCreateCustomProperty?.Invoke(item);

            _keywordsFoldout.onClickPropButton += onClickKeywordButtonCallback;
            _keywordsFoldout.onPropValueChanged += onKeywordValueChangedCallback;
        }

        private void onTypeDropdownValueChanged(int value)
        {
            onChangeType?.Invoke(value);
        }

        private void onIsTokenToggleValueChangedCallback(bool value)
        {
            onIsTokenToggleValueChanged?.Invoke(value);
        }

        private void onCharacterDropdownValueChanged(int value)
        {
            onChangeCharacter?.Invoke(value);
        }

        private void onSkinDropdownValueChanged(int value)
        {
            onChangeSkin?.Invoke(value);
        }

        /// <summary>
        /// Enters rename mode: the dropdown and skin buttons are hidden, and the name field is
        /// shown empty and focused so typing starts right away.
        /// </summary>
        private void onChangeSkinNameButtonClicked()
        {
            _skinDropdown.gameObject.SetActive(false);
            _changeSkinNameButton.gameObject.SetActive(false);
            _deleteSkinButton.gameObject.SetActive(false);
            _skinNameInputField.gameObject.SetActive(true);
            _skinNameInputField.SetTextWithoutNotify(null);
            _skinNameInputField.Select();
        }

        /// <summary>
        /// Restores the skin controls before raising the event, so a listener that refreshes the
        /// skins works on the normal layout. Empty text is forwarded as it is.
        /// </summary>
        private void onSkinNameInputFieldEndEdit(string text)
        {
            _skinDropdown.gameObject.SetActive(true);
            _changeSkinNameButton.gameObject.SetActive(true);
            _deleteSkinButton.gameObject.SetActive(true);
            _skinNameInputField.gameObject.SetActive(false);
            onChangeSkinName?.Invoke(text);
        }

        /// <summary>
        /// Deletion itself, and which skin it affects, is left to the listener.
        /// </summary>
        private void onDeleteSkinButtonClicked()
        {
            onClickDeleteSkinButton?.Invoke();
        }

        /// <summary>
        /// Prefills the field from the preview's current name so editing starts from the shown
        /// text, then hides the name text on the faces. The end-edit handler only raises
        /// `onChangeName`; the texts come back through `setNameInputFieldActive(true→false)` or
        /// `reset`.
        /// </summary>
        private void onEditNameButtonClicked()
        {
            _editNameButton.gameObject.SetActive(false);
            _nameInputField.gameObject.SetActive(true);
            _nameInputField.inputField.SetTextWithoutNotify(_card.getName());
            _nameInputField.inputField.Select();

            _card.spellCardFace.nameText.gameObject.SetActive(false);
            _card.itemCardFace.nameText.gameObject.SetActive(false);
            _card.servantCardFace.nameText.gameObject.SetActive(false);
            _card.servantCardFace.nameText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Mirrors the name edit, but only the servant face carries a subname text.
        /// </summary>
        private void onEditSubnameButtonClicked()
        {
            _editSubnameButton.gameObject.SetActive(false);
            _subnameInputField.gameObject.SetActive(true);
            _subnameInputField.inputField.SetTextWithoutNotify(_card.getSubname());
            _subnameInputField.inputField.Select();

            _card.servantCardFace.subNameText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Also shows the explicit end-edit button, which is the one way this panel offers to leave
        /// description editing besides the field's own end of editing.
        /// </summary>
        private void onEditDescButtonClicked()
        {
            _editDescButton.gameObject.SetActive(false);
            _descEndEditButton.gameObject.SetActive(true);
            _descInputField.gameObject.SetActive(true);
            _descInputField.inputField.SetTextWithoutNotify(_card.getDesc());
            _descInputField.inputField.Select();

            _card.itemCardFace.descText.gameObject.SetActive(false);
            _card.servantCardFace.descText.gameObject.SetActive(false);
            _card.spellCardFace.descText.gameObject.SetActive(false);
        }

        /// <summary>
        /// The button is hidden for the whole selection so a second pick cannot start while one is
        /// pending. A missing handler or a null sprite leaves the image unchanged, and the chosen
        /// sprite goes straight into the preview without raising an event.
        /// </summary>
        private async void onEditImageButtonClicked()
        {
            _editImageButton.gameObject.SetActive(false);

            try
            {
                var task = onNeedSelectImage?.Invoke();
                var sprite = task != null ? (await task) : null;
                if (sprite != null)
                {
                    _card.setImage(sprite);
                }
            }
            catch (Exception e)
            {
                // Any failure is rethrown wrapped with a message. Because the method is async
                // void, the exception goes to the synchronization context rather than to a caller.
                throw new InvalidOperationException($"设置卡牌图像失败：{e}",e);
            }
            finally
            {
                // Runs on success, on a null result and on failure alike, so the button always
                // comes back.
                _editImageButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// No text is prefilled; the field keeps whatever `setCost` last put into it.
        /// </summary>
        private void onEditCostButtonClicked()
        {
            _editCostButton.gameObject.SetActive(false);
            _costInputField.gameObject.SetActive(true);
            _costInputField.Select();

            _card.itemCardFace.costPropNumber.text.gameObject.SetActive(false);
            _card.servantCardFace.costPropNumber.text.gameObject.SetActive(false);
            _card.spellCardFace.costPropNumber.text.gameObject.SetActive(false);
        }

        /// <summary>
        /// Spell faces have no attack number, so only the item and servant faces are hidden here;
        /// `onEditLifeButtonClicked` follows the same pattern for life.
        /// </summary>
        private void onEditAttackButtonClicked()
        {
            _editAttackButton.gameObject.SetActive(false);
            _attackInputField.gameObject.SetActive(true);
            _attackInputField.Select();

            _card.itemCardFace.attackPropNumber.text.gameObject.SetActive(false);
            _card.servantCardFace.attackPropNumber.text.gameObject.SetActive(false);
        }

        private void onEditLifeButtonClicked()
        {
            _editLifeButton.gameObject.SetActive(false);
            _lifeInputField.gameObject.SetActive(true);
            _lifeInputField.Select();

            _card.itemCardFace.lifePropNumber.text.gameObject.SetActive(false);
            _card.servantCardFace.lifePropNumber.text.gameObject.SetActive(false);
        }

        private void onNameInputFieldEndEdit(string text)
        {
            onChangeName?.Invoke(text);
        }

        private void onSubNameInputFieldEndEdit(string text)
        {
            onChangeSubName?.Invoke(text);
        }

        private void onDescEndEditButtonClicked()
        {
            // Raises nothing itself; `onChangeDesc` comes only from `onDescInputFieldEndEdit`.
            _descInputField.inputField.DeactivateInputField();
        }

        private void onDescInputFieldEndEdit(string text)
        {
            onChangeDesc?.Invoke(text);
        }

        private void onTagDropdownValueChangedCallback(int value)
        {
            onChangeRace?.Invoke(value);
        }

        /// <summary>
        /// Order matters: the field is hidden and the button shown, the listener runs (typically
        /// calling `setCost`, which updates the preview), and only then are the face numbers shown
        /// again. This way they reappear with the new value.
        /// </summary>
        private void onCostInputFieldEndEdit(string text)
        {
            _costInputField.gameObject.SetActive(false);
            _editCostButton.gameObject.SetActive(true);
            onChangeCost?.Invoke(text);
            _card.itemCardFace.costPropNumber.text.gameObject.SetActive(true);
            _card.servantCardFace.costPropNumber.text.gameObject.SetActive(true);
            _card.spellCardFace.costPropNumber.text.gameObject.SetActive(true);
        }

        /// <summary>
        /// Same sequence as cost, limited to the item and servant faces.
        /// </summary>
        private void onAttackInputFieldEndEdit(string text)
        {
            _attackInputField.gameObject.SetActive(false);
            _editAttackButton.gameObject.SetActive(true);
            onChangeAttack?.Invoke(text);
            _card.itemCardFace.attackPropNumber.text.gameObject.SetActive(true);
            _card.servantCardFace.attackPropNumber.text.gameObject.SetActive(true);
        }

        private void onLifeInputFieldEndEdit(string text)
        {
            _lifeInputField.gameObject.SetActive(false);
            _editLifeButton.gameObject.SetActive(true);
            onChangeLife?.Invoke(text);
            _card.itemCardFace.lifePropNumber.text.gameObject.SetActive(true);
            _card.servantCardFace.lifePropNumber.text.gameObject.SetActive(true);
        }

        private void onClickEffectListItemEditButton(int index)
        {
            onClickEditEffectButton?.Invoke(index);
        }

        private void onClickEffectListItemRemoveButton(int index)
        {
            onClickRemoveEffectButton?.Invoke(index);
        }

        private void onEffectListItemInputFieldEndEditCallback(int index, string value)
        {
            onEffectListItemInputFieldEndEdit?.Invoke(index, value);
        }

        private void onAddEffectButtonClicked(int index)
        {
            onClickAddEffectMenu?.Invoke(index);
        }

        private void onClickCopyCardButtonCallback()
        {
            onClickCopyCardButton?.Invoke();
        }

        private void onClickCardPageButtonCallback()
        {
            displayPage(_cardPage, _cardPageIndicator);
        }

        private void onClickPropertyPageButtonCallback()
        {
            displayPage(_propertyPage, _propertyPageIndicator);
        }

        private void onTagInputFieldEndEdit(string text)
        {
            onChangeTag?.Invoke(text);
        }

        /// <summary>
        /// Subscribed to `_skillRef.onClick`; both arguments are ignored and only
        /// `onClickSkillRefButton` is raised.
        /// </summary>
        private void onSkillIDInputFieldEndEdit(CardViewDeckCardListItem item, UnityEngine.EventSystems.PointerEventData data)
        {
            onClickSkillRefButton?.Invoke();
        }

        private void onSkillRefEditButtonClickedCallback()
        {
            onSkillRefEditButtonClicked?.Invoke();
        }

        private void onSaveToImageButtonClickedCallback()
        {
            onSaveCardFaceToImage?.Invoke();
        }

        /// <summary>
        /// Turns the clicked row back into its list position, so listeners get the same index used
        /// in `updateSoundItems` and `setSoundItemInteractable`.
        /// </summary>
        private void onSoundButtonClickedCallback(LabeledSoundItem soundItem, SoundItem.Buttons button)
        {
            var index = _sounds.indexOf(soundItem);
            onSoundButtonClicked?.Invoke(index, button);
        }

        /// <summary>
        /// Keyword events and custom property events share the same public events; the leading flag
        /// is false for keywords and true for custom properties.
        /// </summary>
        private void onClickKeywordButtonCallback(string name, int[] itemIndexes, ValueInputFieldButton button)
        {
            onClickPropertyButton?.Invoke(false, name, itemIndexes, button);
        }

        private void onKeywordValueChangedCallback(string name, object value)
        {
            onPropertyValueChanged?.Invoke(false, name, value);
        }

        /// <summary>
        /// Custom property rows report with the flag set to true.
        /// </summary>
        private void onClickCustomPropertyButtonCallback(string name, int[] itemIndexes, ValueInputFieldButton button)
        {
            onClickPropertyButton?.Invoke(true, name, itemIndexes, button);
        }

        private void onCustomPropertyValueChangedCallback(string name, object value)
        {
            onPropertyValueChanged?.Invoke(true, name, value);
        }

        /// <summary>
        /// Only the property name is forwarded; removing the row waits for the next
        /// `updateCustomProperties` call.
        /// </summary>
        private void onDeleteCustomPropertyCallback(string name)
        {
            onDeleteCustomProperty?.Invoke(name);
        }

        /// <summary>
        /// Appends this panel's two pages after those of the base class; the indicators below are
        /// appended in the same order, so they line up position by position.
        /// </summary>
        protected override IEnumerable<GameObject> getPages() => base.getPages().Append(_cardPage).Append(_propertyPage);

        protected override IEnumerable<GameObject> getPageIndicators() => base.getPageIndicators().Append(_cardPageIndicator).Append(_propertyPageIndicator);

        /// <summary>
        /// Identifies which localized field raised `onInputFieldDeselect` or
        /// `onInputFieldLanguageChanged`.
        /// </summary>
        public enum CardInputField
        {
            Name = 0,
            Subname = 1,
            Description = 2,
        }
    }
}
