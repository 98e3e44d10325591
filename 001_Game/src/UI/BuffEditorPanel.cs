/*
 * Acts as the view layer of a buff editor. It pushes controller-supplied data into Unity UI
 * widgets and turns user actions on those widgets into public events that carry list indices or
 * raw values. It holds no buff data beyond what the widgets show, so every edit goes out through
 * an event and comes back through a setter or update method. Modifier, exist-limit and
 * custom-property rows are rebuilt by list helpers whose callbacks attach the panel's handlers to
 * each row and detach them again. Row handlers then turn a row into its position in the live list
 * before raising the panel event. The skin area swaps between a dropdown with two buttons and a
 * rename input field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BJSYGameCore.UI;
using TMPro;
using TouhouCardEngine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// 增益编辑面板
    /// </summary>
    public class BuffEditorPanel : EditorPanelBase
    {
        #region 界面元素

        /// <summary>
        /// Shows the numeric id given to setId.
        /// </summary>
        [SerializeField]
        private Text _idText = default;

        /// <summary>
        /// Hidden while an image selection is awaited, so a second selection cannot start before
        /// the first one ends.
        /// </summary>
        [SerializeField]
        private Button _editBuffImageButton = default;

        [SerializeField]
        private Image _buffImage = default;

        /// <summary>
        /// Parent transform that holds the live modifier rows.
        /// </summary>
        [Header("Property Modifiers")]
        [SerializeField]
        private RectTransform _propertyModifierRoot = default;
        /// <summary>
        /// Template row; the init methods configure it so rows made from it later start with the
        /// same options.
        /// </summary>
        [SerializeField]
        private RectTransform _propertyModifierItemTemplate = default;
        /// <summary>
        /// Live modifier rows; a row's position here is the index reported by every modifier event.
        /// </summary>
        [SerializeField]
        private List<RectTransform> _propertyModifierList = default;
        /// <summary>
        /// Raises onAddModifier only; the controller adds the data and calls updateModifiers.
        /// </summary>
        [SerializeField]
        private Button _addPropertyModifierButton = default;

        /// <summary>
        /// Parent transform of the exist-limit rows; this group mirrors the modifier group above.
        /// </summary>
        [Header("Exist Limits")]
        [SerializeField]
        private RectTransform _existLimitRoot = default;
        /// <summary>
        /// Template row for exist limits, configured by initEventTriggerTimeNames.
        /// </summary>
        [SerializeField]
        private RectTransform _existLimitItemTemplate = default;
        /// <summary>
        /// Live exist-limit rows; a row's position here is the index sent by the exist-limit
        /// events.
        /// </summary>
        [SerializeField]
        private List<RectTransform> _existLimitList = default;
        /// <summary>
        /// Raises onAddExistLimit; the controller then refreshes the rows with updateExistLimits.
        /// </summary>
        [SerializeField]
        private Button _addExistLimitButton = default;

        [Header("Custom Propertiess")]
        [SerializeField]
        private ElementList _customPropertyList = default;
        /// <summary>
        /// Forwarded directly as onAddCustomProperty; opening the dialog is left to the listener
        /// through setCustomPropertyDialogVisible.
        /// </summary>
        [SerializeField]
        private Button _addCustomPropertyButton = default;
        /// <summary>
        /// Dialog for creating a custom property; its confirm result is forwarded as
        /// onConfirmCreateCustomProperty.
        /// </summary>
        [SerializeField]
        private CreatePropertyItemDialog _customPropertyDialog = default;

        [Header("Skin")]
        [SerializeField]
        private Dropdown _skinDropdown = default;
        /// <summary>
        /// Enters rename mode, which hides the dropdown and both buttons and shows the name input.
        /// </summary>
        [SerializeField]
        private Button _changeSkinNameButton = default;
        /// <summary>
        /// Raises onClickDeleteSkinButton; the panel itself changes nothing.
        /// </summary>
        [SerializeField]
        private Button _deleteSkinButton = default;
        /// <summary>
        /// Visible only during rename mode; ending the edit switches back and reports the text.
        /// </summary>
        [SerializeField]
        private InputField _skinNameInputField = default;

        /// <summary>
        /// Effect list that owns its own rows; its events already carry item indices, so they are
        /// forwarded unchanged.
        /// </summary>
        [SerializeField]
        private EffectList _effectList = default;

        [SerializeField]
        private GameObject _cardPoolViewPanelObj = default;

        /// <summary>
        /// Name input with a language selector; text changes and language changes are reported as
        /// separate events.
        /// </summary>
        [SerializeField]
        private LocalizedInputField _nameInputField = default;
        /// <summary>
        /// Description input; it works the same way as the name input.
        /// </summary>
        [SerializeField]
        private LocalizedInputField _descInputField = default;

        /// <summary>
        /// Shows the name given to setPersistentAnim.
        /// </summary>
        [SerializeField]
        private Text _persistentAnimLabel = default;
        /// <summary>
        /// Raises onEditPersistentAnimClick so the listener can choose the animation.
        /// </summary>
        [SerializeField]
        private Button _persistentAnimEditButton = default;

        /// <summary>
        /// Animation reference rows; their index-based events are forwarded unchanged.
        /// </summary>
        [SerializeField]
        private AnimationRefList _animationRefList = default;

        /// <summary>
        /// Switches to the buff page; the two page buttons call displayPage with their page and
        /// matching indicator.
        /// </summary>
        [Header("Pages")]
        [SerializeField]
        private Button _buffPageButton = default;
        [SerializeField]
        private Button _propertyPageButton = default;
        [SerializeField]
        private GameObject _buffPage = default;
        [SerializeField]
        private GameObject _propertyPage = default;
        /// <summary>
        /// Indicator paired with the buff page; getPageIndicators lists it at the same position as
        /// the page in getPages.
        /// </summary>
        [SerializeField]
        private GameObject _buffPageIndicator = default;
        [SerializeField]
        private GameObject _propertyPageIndicator = default;
        #endregion

        #region 事件

        /// <summary>
        /// 更换皮肤时
        /// </summary>
        public event Action<int> onChangeSkin;

        /// <summary>
        /// 更改皮肤名称时
        /// </summary>
        public event Action<string> onChangeSkinName;

        /// <summary>
        /// 删除皮肤按钮点击时
        /// </summary>
        public event Action onClickDeleteSkinButton;

        /// <summary>
        /// 名称输入框改变时
        /// </summary>
        public event Action<string> onChangeName;

        /// <summary>
        /// 当需要选择图像时
        /// </summary>
        public event Func<Task<Sprite>> onNeedSelectImage;

        /// <summary>
        /// 增益图像改变时
        /// </summary>
        public event Action<Sprite> onChangeBuffImage;

        /// <summary>
        /// 描述输入框改变时
        /// </summary>
        public event Action<string> onChangeDesc;

        /// <summary>
        /// 编辑持续时间动画按钮被点击时
        /// </summary>
        public event Action onEditPersistentAnimClick;

        /// <summary>
        /// 输入框语种改变时
        /// </summary>
        public event Action<int, BuffInputField> onInputFieldLanguageChanged;

        /// <summary>
        /// 移除修改器
        /// </summary>
        public event Action<int> OnRemoveModifier;

        /// <summary>
        /// 添加修改器
        /// </summary>
        public event Action onAddModifier;

        /// <summary>
        /// 修改器修改的属性被改变
        /// </summary>
        public event Action<int, int> OnChangeModifierProperty;
        /// <summary>
        /// 修改器修改的自定义属性名称被改变
        /// </summary>
        public event Action<int, string> OnChangeModifierCustomPropName;

        /// <summary>
        /// 修改器修改的运算方式被改变
        /// </summary>
        public event Action<int, int> OnChangeModifierOperator;

        /// <summary>
        /// 修改器修改的操作值被改变
        /// </summary>
        public event Action<int, object> OnChangeModifierValue;

        /// <summary>
        /// 移除存续限制时
        /// </summary>
        public event Action<int> onRemoveExistLimit;
        /// <summary>
        /// 添加存续限制时
        /// </summary>
        public event Action onAddExistLimit;
        /// <summary>
        /// 存续限制时机被改变时
        /// </summary>
        public event Action<int, int> onChangeExistLimitEvent;
        /// <summary>
        /// 存续限制作用的次数被改变时
        /// </summary>
        public event Action<int, int> onChangeExistLimitCount;

        /// <summary>
        /// 添加自定义属性时
        /// </summary>
        public event Action onAddCustomProperty;
        /// <summary>
        /// 确认创建自定义属性时
        /// </summary>
        public event Action<PropertyItemInfo> onConfirmCreateCustomProperty;
        /// <summary>
        /// 点击自定义属性按钮时
        /// </summary>
        public event Action<string, int[], ValueInputFieldButton> onClickCustomPropertyButton;
        /// <summary>
        /// 点击自定义属性的删除按钮时
        /// </summary>
        public event Action<string> onRemoveCustomProperty;
        /// <summary>
        /// 自定义属性值改变时
        /// </summary>
        public event Action<string, object> onCustomPropertyChanged;

        /// <summary>
        /// 在特效列表项中点击编辑按钮时
        /// </summary>
        public event Action<int> onClickEditEffectButton;
        /// <summary>
        /// 在特效列表项中点击移除按钮时
        /// </summary>
        public event Action<int> onClickRemoveEffectButton;
        /// <summary>
        /// 点击添加特效时
        /// </summary>
        public event Action<int> onClickAddEffectMenu;
        /// <summary>
        /// 特效列表项输入框结束输入时
        /// </summary>
        public event Action<int, string> onEffectListItemInputFieldEndEdit;

        /// <summary>
        /// 点击添加动画引用按钮时
        /// </summary>
        public event Action onAddAnimationRefButtonClicked;
        /// <summary>
        /// 当动画引用项的动画下拉框的值发生改变时
        /// </summary>
        public event Action<int, int> onAnimationRefAnimationChanged;
        /// <summary>
        /// 当动画引用项的源点下拉框的值发生改变时
        /// </summary>
        public event Action<int, int> onAnimationRefSourcePositionChanged;
        /// <summary>
        /// 当动画引用项的目标点下拉框的值发生改变时
        /// </summary>
        public event Action<int, int> onAnimationRefTargetPositionChanged;
        /// <summary>
        /// 点击移除动画引用项按钮时
        /// </summary>
        public event Action<int> onRemoveAnimationRefButtonClicked;
        #endregion

        #region 公开接口

        /// <summary>
        /// Tells listeners of onInputFieldLanguageChanged which localized input switched language.
        /// </summary>
        public enum BuffInputField
        {

            Name,
            Description
        }

        /// <summary>
        /// 设置图像
        /// </summary>
        public void setImage(Sprite sprite) => _buffImage.sprite = sprite;

        /// <summary>
        /// 设置ID
        /// </summary>
        public void setId(int id) => _idText.text = id.ToString();

        /// <summary>
        /// 初始化修改器修改的属性类型字段
        /// </summary>
        public void initModifierPropertyTypes(string[] typeNames)
        {
            // The template gets the property type names first, so rows created from it later show
            // the same choices.
            _propertyModifierItemTemplate.GetComponent<PropertyModifierListItem>()
                .updateSelectableValues(typeNames);
            // Rows that already exist are updated in place, without waiting for a rebuild.
            foreach (var item in _propertyModifierList)
            {
                item.GetComponent<PropertyModifierListItem>().updateSelectableValues(typeNames);
            }
        }

        /// <summary>
        /// 初始化触发时机名称
        /// </summary>
        public void initEventTriggerTimeNames(string[] eventTriggerTimeNames)
        {
            // Same pattern as initModifierPropertyTypes: the template first, then every existing
            // exist-limit row.
            _existLimitItemTemplate.GetComponent<ExistLimitListItem>().initEvents(eventTriggerTimeNames);
            foreach (var item in _existLimitList)
                item.GetComponent<ExistLimitListItem>().initEvents(eventTriggerTimeNames);
        }

        /// <summary>
        /// 初始化输入字段选项
        /// </summary>
        /// <param name="properties"></param>
        public void initValueFields(ValueInputFieldProperties properties)
        {
            // Only the modifier template receives the input field properties here; existing
            // modifier rows are not touched.
            _propertyModifierItemTemplate.GetComponent<PropertyModifierListItem>().initInputFieldProperties(properties);

            // Custom property rows use the same properties, starting with the element list's
            // template.
            _customPropertyList.getTemplate<PropertyItemField>()
                .initInputFieldProperties(properties);

            // Existing custom property rows receive them too, so rows already shown match new
            // ones.
            foreach (var item in _customPropertyList.getElements<PropertyItemField>())
                item.initInputFieldProperties(properties);
        }

        /// <summary>
        /// 更新修改器列表
        /// </summary>
        public void updateModifiers(BuffModifierInfo[] modifierInfos)
        {
            // Rebuilds the rows to modifierInfos.Length. The first callback fills row i from
            // modifierInfos[i]. The second attaches the five row handlers and the third detaches
            // them, so a row that leaves the list stops raising panel events.
            UIHelper.updateList(_propertyModifierRoot, _propertyModifierItemTemplate, _propertyModifierList,
                modifierInfos.Length,
                (i, rect) =>
                {
                    var item = rect.GetComponent<PropertyModifierListItem>();
                    var info = modifierInfos[i];
                    // The row's value field expects an ActionNodeValueInfo, so the raw value and
                    // its type are wrapped together.
                    var value = new ActionNodeValueInfo()
                    {
                        value = info.value,
                        type = new NodeValueType(info.valueType)
                    };
                    // Passes the selected property and operator indices with the operator choices,
                    // so the row restores its dropdowns from data.
                    item.updateValues(info.propertyTypeIndex, info.customPropertyName,
                        info.modifyTypes, info.modifyTypeIndex, value);
                    // The custom property name field is shown only for modifiers that target a
                    // custom property.
                    item.setCustomPropertyFieldVisible(info.isCustomProperty);
                }, rect =>
                {
                    var item = rect.GetComponent<PropertyModifierListItem>();
                    item.onClickRemoveButton += onClickRemoveModifierButton;
                    item.onPropertyDropdownValueChanged += onModifierPropertyChanged;
                    item.onCustomPropFieldValueChanged += onModifierCustomPropNameChanged;
                    item.onModifyDropdownValueChanged += onModifierOperatorChanged;
                    item.onValueFieldValueChanged += onModifierValueChanged;
                }, rect =>
                {
                    var item = rect.GetComponent<PropertyModifierListItem>();
                    item.onClickRemoveButton -= onClickRemoveModifierButton;
                    item.onPropertyDropdownValueChanged -= onModifierPropertyChanged;
                    item.onCustomPropFieldValueChanged -= onModifierCustomPropNameChanged;
                    item.onModifyDropdownValueChanged -= onModifierOperatorChanged;
                    item.onValueFieldValueChanged -= onModifierValueChanged;
                },
                false, false);
        }

        /// <summary>
        /// 更新存续限制列表
        /// </summary>
        public void updateExistLimits(BuffExistLimitInfo[] modifierInfos)
        {
            // Rebuilds exist-limit rows in the same way as updateModifiers: fill, attach the three
            // handlers, detach on removal.
            UIHelper.updateList(_existLimitRoot, _existLimitItemTemplate, _existLimitList,
                modifierInfos.Length,
                (i, rect) =>
                {
                    var item = rect.GetComponent<ExistLimitListItem>();
                    var info = modifierInfos[i];
                    // Each row receives its header text, selected event index and count straight
                    // from the info.
                    item.update(info.header, info.eventIndex, info.count);
                }, rect =>
                {
                    var item = rect.GetComponent<ExistLimitListItem>();
                    item.onClickRemoveButton += onClickRemoveExistLimitButton;
                    item.onEventDropdownValueChanged += onExistLimitEventChanged;
                    item.onCountValueChanged += onExistLimitCountChanged;
                }, rect =>
                {
                    var item = rect.GetComponent<ExistLimitListItem>();
                    item.onClickRemoveButton -= onClickRemoveExistLimitButton;
                    item.onEventDropdownValueChanged -= onExistLimitEventChanged;
                    item.onCountValueChanged -= onExistLimitCountChanged;
                },
                false, false);
        }

        /// <summary>
        /// 设置自定义属性对话框的显示隐藏状态
        /// </summary>
        public void setCustomPropertyDialogVisible(bool visible)
        {
            // Only shows or hides the dialog; filling its types is done separately through
            // setCustomPropertyTypes.
            if (visible)
                _customPropertyDialog.display();
            else _customPropertyDialog.hide();
        }

        public void showCustomPropertyDialogError(string message)
        {
            // Lets the controller reject a confirmed property, such as a bad name, by showing the
            // message in the dialog.
            _customPropertyDialog.showErrorTip(message);
        }

        public PropertyItemField getCustomPropertyItemField(string name)
        {
            // Matches rows by propertyName; returns null when none match and the first row when
            // names repeat.
            return _customPropertyList.getElements<PropertyItemField>().FirstOrDefault(f => f.propertyName == name);
        }

        /// <summary>
        /// 刷新自定义增益属性列表
        /// </summary>
        public void updateCustomProperties(PropertyItemInfo[] propertyInfos)
        {
            // Same pattern for custom properties; the handlers report property names, not row
            // positions.
            _customPropertyList.updateList(propertyInfos.Length, (i, rect) =>
                {
                    // Each row redraws itself entirely from its PropertyItemInfo.
                    rect.GetComponent<PropertyItemField>().updateItem(propertyInfos[i]);
                }, rect =>
                {
                    var item = rect.GetComponent<PropertyItemField>();
                    item.onClickButton += onClickCustomPropertyButtonCallback;
                    item.onClickDelete += onCustomPropertyDeletedCallback;
                    item.onValueChanged += onCustomPropertyChangedCallback;
                },
                rect =>
                {
                    var item = rect.GetComponent<PropertyItemField>();
                    item.onClickButton -= onClickCustomPropertyButtonCallback;
                    item.onClickDelete -= onCustomPropertyDeletedCallback;
                    item.onValueChanged -= onCustomPropertyChangedCallback;
                }, false, false);
        }

        /// <summary>
        /// 获取自定义增益属性列表
        /// </summary>
        public PropertyItemField[] getCustomPropertyItemFields()
        {
            // Returns a new array snapshot of the current rows, in list order.
            return _customPropertyList.getElements<PropertyItemField>().ToArray();
        }

        /// <summary>
        /// 设置自定义属性的类型
        /// </summary>
        public void setCustomPropertyTypes(ActionNodeValueType[] types, string[] names)
        {
            // Types and names are passed as parallel arrays.
            _customPropertyDialog.setTypes(types, names);
        }

        /// <summary>
        /// 设置皮肤选择的名称
        /// </summary>
        public void setSkinNames(string[] skinNames)
        {
            // Clears before adding, so repeated calls replace the options instead of adding to
            // them.
            _skinDropdown.ClearOptions();
            // The extra entry sits at index skinNames.Length. With two skins the options are 0 and
            // 1 for the skins and 2 for the extra entry, and picking it raises onChangeSkin(2).
            var options = new List<string>(skinNames) { "新建皮肤" };
            _skinDropdown.AddOptions(options);
        }

        /// <summary>
        /// 设置当前显示的皮肤
        /// </summary>
        public void setSkin(int skinIndex)
        {
            // Sets the value without notify, so syncing from the controller does not raise
            // onChangeSkin back.
            _skinDropdown.SetValueWithoutNotify(skinIndex);
        }

        /// <summary>
        /// 设置名称
        /// </summary>
        /// <param name="name"></param>
        public void setName(string name) => _nameInputField.inputField.SetTextWithoutNotify(name);

        /// <summary>
        /// 设置描述
        /// </summary>
        /// <param name="text"></param>
        public void setDesc(string text) => _descInputField.inputField.SetTextWithoutNotify(text);

        /// <summary>
        /// 设置语种选项
        /// </summary>
        public void initLanguages(string[] codes)
        {
            // Both localized fields get the same language codes, so index 0 refers to the same
            // language in each.
            _nameInputField.setLanguages(codes);
            _descInputField.setLanguages(codes);
        }

        /// <summary>
        /// Selects language 0 in both fields.
        /// </summary>
        public void resetInputFieldLanguages()
        {
            // Sets the language without notify, so a reset does not raise
            // onInputFieldLanguageChanged.
            _nameInputField.setLanguageWithoutNotify(0);
            _descInputField.setLanguageWithoutNotify(0);
        }


        /// <summary>
        /// 设置持续时间动画名称
        /// </summary>
        public void setPersistentAnim(string name)
        {
            // Only the label changes; choosing the animation is started by
            // onEditPersistentAnimClick.
            _persistentAnimLabel.text = name;
        }

        /// <summary>
        /// 显示特效列表项中的输入框
        /// </summary>
        public void showEffectListItemInputField(int index, string value)
        {
            // Opens an inline input on effect row index, prefilled with value; finishing it raises
            // onEffectListItemInputFieldEndEdit.
            _effectList.showItemInputField(index, value);
        }

        /// <summary>
        /// 隐藏特效列表项中的输入框
        /// </summary>
        public void hideEffectListItemInputField(int index)
        {
            // Closes the inline input on that row.
            _effectList.hideItemInputField(index);
        }

        /// <summary>
        /// 设置添加特效菜单选项
        /// </summary>
        public void setEffectTypes(string[] effectTypeNames)
        {
            // Entries appear in the add menu in the given order; picking one raises
            // onClickAddEffectMenu with its index.
            _effectList.setAddEffectMenu(effectTypeNames);
        }


        /// <summary>
        /// 设置特效列表的滚动值
        /// </summary>
        public void setEffectScrollValue(float value)
        {
            // Lets the controller restore the list's scroll position, for example after a rebuild.
            _effectList.setScrollValue(value);
        }

        /// <summary>
        /// 设置特效列表
        /// </summary>
        public void setEffects(string[] effectNames, int activeIndex = -1)
        {
            // activeIndex defaults to -1.
            _effectList.updateList(effectNames, activeIndex);
        }

        /// <summary>
        /// Returns the panel to its starting view: buff page, language 0, dropdown closed, inputs
        /// out of focus.
        /// </summary>
        public override void reset()
        {
            // Shows the buff page and its indicator, the same pair the buff page button selects.
            displayPage(_buffPage, _buffPageIndicator);
            // Language selectors go back to index 0 without raising language events.
            resetInputFieldLanguages();
            // Closes the skin dropdown's option list if it is open.
            _skinDropdown.Hide();
            // Ends any typing in the skin name input.
            _skinNameInputField.DeactivateInputField();

            // Ends any typing in the name and description inputs.
            _nameInputField.inputField.DeactivateInputField();
            _descInputField.inputField.DeactivateInputField();
        }

        /// <summary>
        /// 更新动画引用列表
        /// </summary>
        /// <param name="viewDatas"></param>
        /// <param name="anims"></param>
        /// <param name="positions"></param>
        public void updateAnimationRefs(AnimationRefViewData[] viewDatas, string[] anims, string[] positions)
        {
            // The animation and position name arrays fill each row's dropdowns, and viewDatas
            // gives the rows.
            _animationRefList.update(viewDatas, anims, positions);
        }

        #endregion

        /// <summary>
        /// Wires every widget to its handler once; base.Awake runs first so the base setup is done.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Add buttons only raise events; new rows appear after the controller calls the
            // matching update method.
            _addPropertyModifierButton.onClick.AddListener(onClickAddModifierButton);

            _addExistLimitButton.onClick.AddListener(onClickAddExistLimitButton);

            // Async handler; see onEditImageButtonClicked.
            _editBuffImageButton.onClick.AddListener(onEditImageButtonClicked);

            // Initial skin state: dropdown and both buttons shown, rename input hidden, same as
            // after a rename ends.
            _skinDropdown.gameObject.SetActive(true);
            _skinDropdown.onValueChanged.AddListener(onSkinDropdownValueChanged);

            _changeSkinNameButton.gameObject.SetActive(true);
            _changeSkinNameButton.onClick.AddListener(onChangeSkinNameButtonClicked);

            _deleteSkinButton.gameObject.SetActive(true);
            _deleteSkinButton.onClick.AddListener(onDeleteSkinButtonClicked);

            // The rename input starts hidden until rename mode is entered.
            _skinNameInputField.gameObject.SetActive(false);
            _skinNameInputField.onEndEdit.AddListener(onSkinNameInputFieldEndEdit);

            _persistentAnimEditButton.onClick.AddListener(onPersistentAnimEditButtonCallback);

            // Uses end-edit rather than each keystroke, so listeners get one event per edit.
            _nameInputField.onEndEdit += onNameInputFieldEndEdit;
            _descInputField.onEndEdit += onDescInputFieldEndEdit;

            // ReSharper disable once PossibleNullReferenceException
            _nameInputField.OnLanguageChanged += value =>
                onInputFieldLanguageChanged?.Invoke(value,
                    BuffInputField.Name);
            // ReSharper disable once PossibleNullReferenceException
            _descInputField.OnLanguageChanged += value =>
                onInputFieldLanguageChanged?.Invoke(value,
                    BuffInputField.Description);

            // ReSharper disable once PossibleNullReferenceException
            _effectList.onClickAddEffect += onAddEffectButtonClicked;
            // Effect list events already carry row indices, so these handlers only forward them.
            _effectList.onClickItemEditButton += onClickEffectListItemEditButton;
            _effectList.onClickItemRemoveButton += onClickEffectListItemRemoveButton;
            _effectList.onItemInputFieldEndEdit+= onEffectListItemInputFieldEndEditCallback;

            // Each page button shows its page together with the matching indicator.
            _buffPageButton.onClick.AddListener(() =>
            {
                displayPage(_buffPage, _buffPageIndicator);
            });
            _propertyPageButton.onClick.AddListener(() =>
            {
                displayPage(_propertyPage, _propertyPageIndicator);
            });

            // Forwarded with no parameters; the dialog is shown only if the listener calls
            // setCustomPropertyDialogVisible.
            _addCustomPropertyButton.onClick.AddListener(() => onAddCustomProperty?.Invoke());

            // Passes the dialog's PropertyItemInfo on unchanged.
            _customPropertyDialog.onConfirm += info => onConfirmCreateCustomProperty?.Invoke(info);

            // Animation reference events are forwarded with the same index and value arguments.
            _animationRefList.onAddButtonClicked += onAddAnimationRefButtonClickedCallback;
            _animationRefList.onAnimationChanged += onAnimationRefAnimationChangedCallback;
            _animationRefList.onSourcePositionChanged += onAnimationRefSourcePositionChangedCallback;
            _animationRefList.onTargetPositionChanged += onAnimationRefTargetPositionChangedCallback;
            _animationRefList.onRemoveButtonClicked += onRemoveAnimationRefButtonClickedCallback;
        }

        #region 私有方法

        /// <summary>
        /// The index may be the trailing extra entry added by setSkinNames.
        /// </summary>
        private void onSkinDropdownValueChanged(int value) => onChangeSkin?.Invoke(value);
        /// <summary>
        /// Swaps the dropdown and buttons for an empty, focused name input.
        /// </summary>
        private void onChangeSkinNameButtonClicked()
        {
            _skinDropdown.gameObject.SetActive(false);
            _changeSkinNameButton.gameObject.SetActive(false);
            _deleteSkinButton.gameObject.SetActive(false);
            _skinNameInputField.gameObject.SetActive(true);
            // Clears the text without notify so the input starts empty.
            _skinNameInputField.SetTextWithoutNotify(null);
            _skinNameInputField.Select();
        }
        /// <summary>
        /// Restores the normal skin view first, then reports the text as typed, which may be empty.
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
        /// Forwards the click; the panel does not change the skin list itself.
        /// </summary>
        private void onDeleteSkinButtonClicked()
        {
            onClickDeleteSkinButton?.Invoke();
        }

        /// <summary>
        /// async void, so a caller cannot await it. The button stays hidden until selection ends.
        /// With no subscriber, or a null sprite result, nothing changes.
        /// </summary>
        private async void onEditImageButtonClicked()
        {
            _editBuffImageButton.gameObject.SetActive(false);
            try
            {
                // Yields null when there is no subscriber, so the await below is skipped.
                var selectTask = onNeedSelectImage?.Invoke();
                var image = selectTask != null ? await selectTask : null;
                // A null result is taken as a cancelled selection, and onChangeBuffImage is not
                // raised.
                if (image != null)
                    onChangeBuffImage?.Invoke(image);
            }
            catch (Exception ex)
            {
                // Wraps the failure with a buff image message. Because the method is async void,
                // the exception does not return to a caller.
                throw new InvalidOperationException($"设置增益图像失败：{ex}", ex);
            }
            finally
            {
                // Runs on success, cancellation and failure alike, so the button always comes
                // back.
                _editBuffImageButton.gameObject.SetActive(true);
            }
        }


        /// <summary>
        /// Reports the text only; which language it belongs to is set by the language events.
        /// </summary>
        private void onNameInputFieldEndEdit(string text)
        {
            onChangeName?.Invoke(text);
        }
        private void onDescInputFieldEndEdit(string text)
        {
            onChangeDesc?.Invoke(text);
        }

        /// <summary>
        /// Forwards the click.
        /// </summary>
        private void onPersistentAnimEditButtonCallback() => onEditPersistentAnimClick?.Invoke();

        /// <summary>
        /// Forwards the add click.
        /// </summary>
        private void onClickAddModifierButton() => onAddModifier?.Invoke();
        /// <summary>
        /// Converts the row to its position in _propertyModifierList; the third row gives 2, and a
        /// row not in the list gives -1.
        /// </summary>
        private void onClickRemoveModifierButton(PropertyModifierListItem item)
        {
            OnRemoveModifier?.Invoke(
                _propertyModifierList.IndexOf(item.transform as RectTransform));
        }
        /// <summary>
        /// Same row-to-index conversion, reported with the new property dropdown index.
        /// </summary>
        private void onModifierPropertyChanged(PropertyModifierListItem item, int propertyIndex)
        {
            OnChangeModifierProperty?.Invoke(
                _propertyModifierList.IndexOf(item.transform as RectTransform),
                propertyIndex);
        }
        /// <summary>
        /// Same conversion, reported with the new custom property name.
        /// </summary>
        private void onModifierCustomPropNameChanged(PropertyModifierListItem item, string name)
        {
            OnChangeModifierCustomPropName?.Invoke(
                _propertyModifierList.IndexOf(item.transform as RectTransform),
                name);
        }
        /// <summary>
        /// Same conversion, reported with the new operator index.
        /// </summary>
        private void onModifierOperatorChanged(PropertyModifierListItem item, int operatorIndex)
        {
            OnChangeModifierOperator?.Invoke(
                _propertyModifierList.IndexOf(item.transform as RectTransform),
                operatorIndex);
        }
        /// <summary>
        /// Same conversion, reported with the value object the row produced.
        /// </summary>
        private void onModifierValueChanged(PropertyModifierListItem item, object value)
        {
            OnChangeModifierValue?.Invoke(
                _propertyModifierList.IndexOf(item.transform as RectTransform),
                value);
        }

        /// <summary>
        /// Forwards the add click.
        /// </summary>
        private void onClickAddExistLimitButton() => onAddExistLimit?.Invoke();

        /// <summary>
        /// Uses the same row-to-index conversion as the modifier handlers, over _existLimitList.
        /// </summary>
        private void onClickRemoveExistLimitButton(ExistLimitListItem item)
        {
            onRemoveExistLimit?.Invoke(_existLimitList.IndexOf(item.transform as RectTransform));
        }
        /// <summary>
        /// Reports the row index and the new event dropdown index.
        /// </summary>
        private void onExistLimitEventChanged(ExistLimitListItem item, int eventIndex)
        {
            onChangeExistLimitEvent?.Invoke(_existLimitList.IndexOf(item.transform as RectTransform), eventIndex);
        }
        /// <summary>
        /// Reports the row index and the new count.
        /// </summary>
        private void onExistLimitCountChanged(ExistLimitListItem item, int count)
        {
            onChangeExistLimitCount?.Invoke(_existLimitList.IndexOf(item.transform as RectTransform), count);
        }

        /// <summary>
        /// Passes name, indexes and the clicked button unchanged.
        /// </summary>
        private void onClickCustomPropertyButtonCallback(string name, int[] indexes, ValueInputFieldButton button)
        {
            onClickCustomPropertyButton?.Invoke(name, indexes, button);
        }

        /// <summary>
        /// Custom properties are identified by name, so the name is forwarded.
        /// </summary>
        private void onCustomPropertyDeletedCallback(string name)
        {
            onRemoveCustomProperty?.Invoke(name);
        }

        /// <summary>
        /// Forwards name and new value.
        /// </summary>
        private void onCustomPropertyChangedCallback(string name, object value)
        {
            onCustomPropertyChanged?.Invoke(name, value);
        }


        /// <summary>
        /// Indices come from the effect list itself.
        /// </summary>
        private void onClickEffectListItemEditButton(int index) => onClickEditEffectButton?.Invoke(index);

        private void onClickEffectListItemRemoveButton(int index) => onClickRemoveEffectButton?.Invoke(index);

        /// <summary>
        /// The index is the chosen entry in the menu set by setEffectTypes.
        /// </summary>
        private void onAddEffectButtonClicked(int index) => onClickAddEffectMenu?.Invoke(index);

        /// <summary>
        /// Forwards the row index and the finished text.
        /// </summary>
        private void onEffectListItemInputFieldEndEditCallback(int index, string value)
        {
            onEffectListItemInputFieldEndEdit?.Invoke(index, value);
        }


        /// <summary>
        /// Forwards the click.
        /// </summary>
        private void onAddAnimationRefButtonClickedCallback() => onAddAnimationRefButtonClicked?.Invoke();
        /// <summary>
        /// Forwards the row index and the animation dropdown index.
        /// </summary>
        private void onAnimationRefAnimationChangedCallback(int index, int animationIndex)
        {
            onAnimationRefAnimationChanged?.Invoke(index, animationIndex);
        }
        /// <summary>
        /// Forwards the row index and the source position index.
        /// </summary>
        private void onAnimationRefSourcePositionChangedCallback(int index, int sourcePosition)
        {
            onAnimationRefSourcePositionChanged?.Invoke(index, sourcePosition);
        }
        /// <summary>
        /// Forwards the row index and the target position index.
        /// </summary>
        private void onAnimationRefTargetPositionChangedCallback(int index, int targetPosition)
        {
            onAnimationRefTargetPositionChanged?.Invoke(index, targetPosition);
        }
        /// <summary>
        /// Forwards the row index to remove.
        /// </summary>
        private void onRemoveAnimationRefButtonClickedCallback(int index)
        {
            onRemoveAnimationRefButtonClicked?.Invoke(index);
        }

        /// <summary>
        /// Prepend is applied twice, so the order becomes buff page, property page, then the base
        /// pages.
        /// </summary>
        protected override IEnumerable<GameObject> getPages()
        {
            return base.getPages().Prepend(_propertyPage).Prepend(_buffPage);
        }

        /// <summary>
        /// Built the same way as getPages, so indicators line up with their pages by position.
        /// </summary>
        protected override IEnumerable<GameObject> getPageIndicators()
        {
            return base.getPageIndicators().Prepend(_propertyPageIndicator).Prepend(_buffPageIndicator);
        }

        #endregion
    }
}
