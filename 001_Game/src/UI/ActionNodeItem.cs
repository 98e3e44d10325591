/*
 * Drives the view of one node in a node-graph editor: it fills input, output, target-checker and
 * effect-property rows from data handed in by its owner, and re-raises each child row's events on
 * its own events with this node and the row's list index attached. Every setter marks the node
 * dirty, and LateUpdate turns any number of marks within a frame into a single onUpdateTransform
 * call, so listeners such as connecting lines can re-layout once per frame. The three switch
 * methods pick which sections show, and setInputs and setOutputs then hide the input or output
 * section when given no data. Rows are kept in step with the data through UIHelper.updateList,
 * using a template and a list per section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BJSYGameCore.UI;
using TouhouCardEngine.Interfaces;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Needs a RectTransform on its own GameObject, since posX, posY and getNodeItemRect cast
    /// transform to RectTransform.
    /// </summary>
    public class ActionNodeItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler,
        IDragHandler,
        IEndDragHandler
    {
        /// <summary>
        /// The five pointer events fire from the interface handlers at the end of the class, after
        /// each PointerEventData has been marked used.
        /// </summary>
        public event Action<ActionNodeItem, PointerEventData> onPointerDown;

        public event Action<ActionNodeItem, PointerEventData> onPointerUp;

        public event Action<ActionNodeItem, PointerEventData> onBeginDrag;

        public event Action<ActionNodeItem, PointerEventData> onDrag;

        public event Action<ActionNodeItem, PointerEventData> onEndDrag;

        /// <summary>
        /// Input-port events carry the node, the row component and the raw event data; listeners
        /// can find the row's position with indexOfInput.
        /// </summary>
        public event Action<ActionNodeItem, ActionNodeItemInput, BaseEventData> onBeginDragInputNode;

        public event Action<ActionNodeItem, ActionNodeItemInput, BaseEventData> onDragInputNode;

        public event Action<ActionNodeItem, ActionNodeItemInput, BaseEventData> onEndDragInputNode;

        public event Action<ActionNodeItem, ActionNodeItemInput, BaseEventData> onClickInputNode;

        public event Action<ActionNodeItem, ActionNodeItemOutput, BaseEventData> onBeginDragOutputNode;

        public event Action<ActionNodeItem, ActionNodeItemOutput, BaseEventData> onDragOutputNode;

        public event Action<ActionNodeItem, ActionNodeItemOutput, BaseEventData> onEndDragOutputNode;

        public event Action<ActionNodeItem, ActionNodeItemOutput, BaseEventData> onClickOutputNode;

        /// <summary>
        /// Arguments are this node, the input row's index in _inputList (or -1 if the row is not in
        /// the list) and the new value.
        /// </summary>
        public event Action<ActionNodeItem, int, object> onDefaultValueChanged;

        /// <summary>
        /// Arguments are this node, the input row's index, the item indexes passed up by the row
        /// and the button type.
        /// </summary>
        public event Action<ActionNodeItem, int, int[], ValueInputFieldButton>
            onClickDefaultValueButton;

        public event Action<ActionNodeItem> onClickAddTargetCheckerButton;

        /// <summary>
        /// Arguments are this node, the target-checker row's index in _targetCheckerList and the
        /// new dropdown value.
        /// </summary>
        public event Action<ActionNodeItem, int, int>
            onTargetCheckerTypeValueChanged;

        public event Action<ActionNodeItem, int> onClickEditTargetCheckerButton;

        public event Action<ActionNodeItem, int> onClickRemoveTargetCheckerButton;

        public event Action<ActionNodeItem, int, string>
            onTargetCheckerErrorTipValueChanged;

        /// <summary>
        /// Raised at most once per frame from LateUpdate, and only after SetDirty has been called
        /// since the previous raise.
        /// </summary>
        public event Action<ActionNodeItem> onUpdateTransform;

        /// <summary>
        /// Receives documentKey, which is -1 until setDocumentKey is called.
        /// </summary>
        public event Action<int> onClickHelpButton;

        public event Action<string> onClickObsoleteButton;

        public event Action<ActionNodeItem> onClickVisualEffectButton;

        public event Action onClickAddEffectPropertyButton;

        public event Action<string> onDeleteEffectProperty;

        /// <summary>
        /// Effect-property events are keyed by property name, not row index, and do not include the
        /// node.
        /// </summary>
        public event Action<string, object> onEffectPropertyValueChanged;

        public event Action<string, int[], ValueInputFieldButton>
            onClickEffectPropertyButton;

        /// <summary>
        /// Anchored position in the parent's space, which getNodeItemRect uses as the node's
        /// centre.
        /// </summary>
        public float posX => (transform as RectTransform).anchoredPosition.x;

        public float posY => (transform as RectTransform).anchoredPosition.y;

        /// <summary>
        /// Sent with onClickObsoleteButton when the warning button is pressed.
        /// </summary>
        private string obsoleteMessage = "";
        /// <summary>
        /// A value of -1 or any other negative number hides the help button; see setDocumentKey.
        /// </summary>
        private int documentKey = -1;

        //Dirty标记，防止不必要的事件重复触发
        //例如连线移动时订阅transform的事件，Dirty标记可以防止，每帧不断修改transform导致事件不断触发
        private bool _dirty = false;
        /// <summary>
        /// Kept so target-checker rows built after setReadonly get the same state.
        /// </summary>
        private bool _isReadonly = false;

        [Header("基本")]
        [SerializeField]
        private Text _nameText;

        [SerializeField]
        private Image _nameBackground;

        /// <summary>
        /// Shown only while an obsolete message is set, and clicking it raises
        /// onClickObsoleteButton.
        /// </summary>
        [SerializeField]
        private Button _warningObj;

        [SerializeField]
        private Button _helpBtn;
        
        [SerializeField]
        private GameObject _visualEffectButtonObj;
        [SerializeField]
        private Button _visualEffectButton;

        [SerializeField]
        private GameObject _selectedIndicator;

        [SerializeField]
        private Image _selectedOutline;
        
        [Header("输入")]
        [SerializeField]
        private RectTransform _inputRoot;

        [SerializeField]
        private RectTransform _inputTemplate;

        /// <summary>
        /// Rows currently shown under _inputRoot, in port order, so a row's list index is its port
        /// index.
        /// </summary>
        [SerializeField]
        private List<RectTransform> _inputList = new List<RectTransform>();

        [Header("输出")]
        [SerializeField]
        private RectTransform _outputRoot;

        [SerializeField]
        private RectTransform _outputTemplate;

        /// <summary>
        /// Rows currently shown under _outputRoot, in port order.
        /// </summary>
        [SerializeField]
        private List<RectTransform> _outputList = new List<RectTransform>();

        [Header("触发器")]
        [SerializeField]
        private RectTransform _triggerFieldsRoot; 

        [Header("目标检查器")]
        [SerializeField]
        private RectTransform _targetCheckerRoot;

        [SerializeField]
        private RectTransform _targetCheckerTemplate;

        [SerializeField]
        private Button _addTargetCheckerButton;

        /// <summary>
        /// Rows currently shown under _targetCheckerRoot; indexes here are the indexes sent with
        /// the target-checker events.
        /// </summary>
        [SerializeField]
        private List<RectTransform> _targetCheckerList = new List<RectTransform>();

        [Header("效果属性")]
        [SerializeField]
        private GameObject _effectPropertyFields;
        [SerializeField]
        private RectTransform _effectPropertyRoot;
        [SerializeField]
        private RectTransform _effectPropertyItemTemplate;
        [SerializeField]
        private Button _addEffectPropertyItemButton;
        
        /// <summary>
        /// Rows currently shown under _effectPropertyRoot, looked up by name in
        /// getEffectPropertyItemField.
        /// </summary>
        [SerializeField]
        private List<RectTransform> _effectPropertyItems = new List<RectTransform>();

        [Header("颜色")]
        [SerializeField]
        private Color _normalTitleColor;

        /// <summary>
        /// Used for the title background and selection outline while an obsolete message is set.
        /// </summary>
        [SerializeField]
        private Color _warningTitleColor;

        /// <summary>
        /// Active-entry layout shows both the trigger fields and the effect-property fields, plus
        /// inputs and outputs.
        /// </summary>
        public void switchToActiveEntryNode()
        {
            _triggerFieldsRoot.gameObject.SetActive(true);
            _effectPropertyFields.SetActive(true);
            _inputRoot.gameObject.SetActive(true);
            _outputRoot.gameObject.SetActive(true);
            SetDirty();
        }
        
        /// <summary>
        /// Action layout hides the trigger and effect-property fields.
        /// </summary>
        public void switchToActionNode()
        {
            _triggerFieldsRoot.gameObject.SetActive(false);
            _effectPropertyFields.SetActive(false);
            _inputRoot.gameObject.SetActive(true);
            _outputRoot.gameObject.SetActive(true);
            SetDirty();
        }
        
        /// <summary>
        /// Event-entry layout keeps effect-property fields but hides trigger fields.
        /// </summary>
        public void switchToEventEntryNode()
        {
            _triggerFieldsRoot.gameObject.SetActive(false);
            _effectPropertyFields.SetActive(true);
            // Inputs and outputs are turned back on here even if an earlier setInputs or
            // setOutputs hid them for empty data, so call those after switching.
            _inputRoot.gameObject.SetActive(true);
            _outputRoot.gameObject.SetActive(true);
            SetDirty();
        }
        public void setName(string name)
        {
            _nameText.text = name;
            SetDirty();
        }
        
        /// <summary>
        /// A null or empty array hides the whole input section and leaves existing rows as they
        /// are; otherwise rows are updated to match the array length.
        /// </summary>
        public void setInputs(InputPortInfo[] inputViewData)
        {
            if (inputViewData == null || inputViewData.Length < 1)
            {
                _inputRoot.gameObject.SetActive(false);
            }
            else
            {
                _inputRoot.gameObject.SetActive(true);
                // The first lambda fills row i from inputViewData[i]; the next two attach and
                // detach this node's forwarding handlers, pairing every += with a -= so a detached
                // row stops raising events on this node.
                UIHelper.updateList(_inputRoot, _inputTemplate, _inputList, inputViewData.Length, (i, itemRect) =>
                {
                    var item = itemRect.GetComponent<ActionNodeItemInput>();
                    var data = inputViewData[i];
                    var portInfo = data.portInfo;
                    var value = data.defaultValueInfo;
                    var showPort = data.showPort;
                    var showDefaultValue = data.showDefaultValue;
                    item.setName(portInfo.name);
                    item.setColor(portInfo.color);
                    item.isControl = portInfo.isControl;
                    item.setPortActive(showPort);
                    item.setDefaultValueActive(showDefaultValue);
                        
                    // The default value is written only when it is visible, so a hidden field
                    // keeps whatever value it had.
                    if (showDefaultValue)
                        item.setDefaultValue(value);
                }, itemRect =>
                {
                    var itemRoot = itemRect.GetComponent<ActionNodeItemInput>();
                    itemRoot.onBeginDragNode += onBeginDragInputNodeCallback;
                    itemRoot.onDragNode += onDragInputNodeCallback;
                    itemRoot.onEndDragNode += onEndDragInputNodeCallback;
                    itemRoot.onClickNode += onClickInputNodeCallback;
                    itemRoot.onDefaultValueChanged += onDefaultValueChangedCallback;
                    itemRoot.onClickDefaultValueButton += onDefaultValueButtonClickCallback;
                }, itemRect =>
                {
                    var itemRoot = itemRect.GetComponent<ActionNodeItemInput>();
                    itemRoot.onBeginDragNode -= onBeginDragInputNodeCallback;
                    itemRoot.onDragNode -= onDragInputNodeCallback;
                    itemRoot.onEndDragNode -= onEndDragInputNodeCallback;
                    itemRoot.onClickNode -= onClickInputNodeCallback;
                    itemRoot.onDefaultValueChanged -= onDefaultValueChangedCallback;
                    itemRoot.onClickDefaultValueButton -= onDefaultValueButtonClickCallback;
                });
            }

            SetDirty();
        }

        /// <summary>
        /// The index must be within _inputList, or the list indexer throws; unlike getInput there
        /// is no range check.
        /// </summary>
        public ValueInputField getInputDefaultValueInputField(int index)
        {
            return _inputList[index].GetComponent<ActionNodeItemInput>()?.defaultValueInputField;
        }
        
        /// <summary>
        /// 在创建路口节点的时候初始化输入框属性，一次性方法。
        /// </summary>
        /// <param name="properties"></param>
        public void initNodeInputFields(ValueInputFieldProperties properties)
        {
            // The template gets the properties too, along with every row that already exists, so
            // both current rows and the template used for later rows are covered.
            _inputTemplate.GetComponent<ActionNodeItemInput>().initDefaultValueProperties(properties);
            foreach (var input in _inputList)
            {
                input.GetComponent<ActionNodeItemInput>().initDefaultValueProperties(properties);    
            }
                
            // Effect-property rows and their template receive the same properties as the input
            // rows.
            _effectPropertyItemTemplate.GetComponent<PropertyItemField>().initInputFieldProperties(properties);
            foreach (var pItem in _effectPropertyItems)
            {
                pItem.GetComponent<PropertyItemField>().initInputFieldProperties(properties);    
            }
        }

        /// <summary>
        /// Fills name, colour and control flag per output; a null or empty array hides the output
        /// section.
        /// </summary>
        public void setOutputs(PortItemInfo[] viewData)
        {
            if (viewData == null || viewData.Length < 1)
            {
                _outputRoot.gameObject.SetActive(false);
            }
            else
            {
                _outputRoot.gameObject.SetActive(true);
                UIHelper.updateList(_outputRoot, _outputTemplate, _outputList, viewData.Length, (i, itemRect) =>
                {
                    var itemRoot = itemRect.GetComponent<ActionNodeItemOutput>();
                    itemRoot.setName(viewData[i].name);
                    itemRoot.setColor(viewData[i].color);
                    itemRoot.isControl = viewData[i].isControl;
                }, itemRect =>
                {
                    var itemRoot = itemRect.GetComponent<ActionNodeItemOutput>();
                    itemRoot.onBeginDragNode += onBeginDragOutputNodeCallback;
                    itemRoot.onDragNode += onDragOutputNodeCallback;
                    itemRoot.onEndDragNode += onEndDragOutputNodeCallback;
                    itemRoot.onClickNode += onClickOutputNodeCallback;
                }, itemRect =>
                {
                    var itemRoot = itemRect.GetComponent<ActionNodeItemOutput>();
                    itemRoot.onBeginDragNode -= onBeginDragOutputNodeCallback;
                    itemRoot.onDragNode -= onDragOutputNodeCallback;
                    itemRoot.onEndDragNode -= onEndDragOutputNodeCallback;
                    itemRoot.onClickNode -= onClickOutputNodeCallback;
                });
            }

            SetDirty();
        }

        /// <summary>
        /// This overload sets only row names, so colour and control flag keep whatever the row
        /// already had.
        /// </summary>
        public void setOutputs(string[] outputNames)
        {
            if (outputNames == null || outputNames.Length < 1)
            {
                _outputRoot.gameObject.SetActive(false);
            }
            else
            {
                _outputRoot.gameObject.SetActive(true);
                UIHelper.updateList(_outputRoot, _outputTemplate, _outputList, outputNames.Length, (i, itemRect) =>
                {
                    var itemRoot = itemRect.GetComponent<ActionNodeItemOutput>();
                    itemRoot.setName(outputNames[i]);
                }, itemRect =>
                {
                    var itemRoot = itemRect.GetComponent<ActionNodeItemOutput>();
                    itemRoot.onBeginDragNode += onBeginDragOutputNodeCallback;
                    itemRoot.onDragNode += onDragOutputNodeCallback;
                    itemRoot.onEndDragNode += onEndDragOutputNodeCallback;
                    itemRoot.onClickNode += onClickOutputNodeCallback;
                }, itemRect =>
                {
                    var itemRoot = itemRect.GetComponent<ActionNodeItemOutput>();
                    itemRoot.onBeginDragNode -= onBeginDragOutputNodeCallback;
                    itemRoot.onDragNode -= onDragOutputNodeCallback;
                    itemRoot.onEndDragNode -= onEndDragOutputNodeCallback;
                    itemRoot.onClickNode -= onClickOutputNodeCallback;
                });
            }

            SetDirty();
        }

        /// <summary>
        /// Refreshes the trigger target-checker rows; currently the only work an active entry needs
        /// here.
        /// </summary>
        public void setActiveEntry(string[] targetTypes, (int targetType, string name, string errorMsg)[] targetCheckers)
        {
            updateTargetCheckerList(targetTypes, targetCheckers);
        }
        
        /// <summary>
        /// Null clears the warning state; any non-null message turns the title and outline to the
        /// warning colour and shows the warning button.
        /// </summary>
        public void setObsoleteMsg(string message)
        {
            obsoleteMessage = message;
            if (message == null)
            {
                _nameBackground.color = _normalTitleColor;
                _selectedOutline.color = _normalTitleColor;
                _warningObj.gameObject.SetActive(false);
            }
            else
            {
                _nameBackground.color = _warningTitleColor;
                _selectedOutline.color = _warningTitleColor;
                _warningObj.gameObject.SetActive(true);
            }

            SetDirty();
        }

        /// <summary>
        /// Example: setDocumentKey(3) shows the help button and a click raises
        /// onClickHelpButton(3); setDocumentKey(-1) hides it.
        /// </summary>
        public void setDocumentKey(int key)
        {
            documentKey = key;
            _helpBtn.gameObject.SetActive(key >= 0);
            SetDirty();
        }
        
        public void showVisualEffectButton(bool value)
        {
            _visualEffectButtonObj.SetActive(value);
            SetDirty();
        }
        
        /// <summary>
        /// targetCheckers sets the row count, so it must not be null; each row gets the full
        /// targetTypes list for its dropdown, then its selected type, name and error tip.
        /// </summary>
        public void updateTargetCheckerList(string[] targetTypes, (int targetTyp, string name, string errorMsg)[] targetCheckers)
        {
            UIHelper.updateList(_targetCheckerRoot, _targetCheckerTemplate, _targetCheckerList, targetCheckers.Length,
                (i, itemRect) =>
                {
                    var targetCheckerItem = itemRect.GetComponent<ActionNodeItemTriggerTargetChecker>();
                    targetCheckerItem.setTargetTypes(targetTypes);
                    targetCheckerItem.setTargetType(targetCheckers[i].targetTyp);
                    targetCheckerItem.setName(targetCheckers[i].name);
                    targetCheckerItem.setErrorTip(targetCheckers[i].errorMsg);
                    // Applies the stored read-only flag so rows added after setReadonly match the
                    // rest of the node.
                    targetCheckerItem.setReadonly(_isReadonly);
                }, itemRect =>
                {
                    var targetCheckerItem = itemRect.GetComponent<ActionNodeItemTriggerTargetChecker>();
                    targetCheckerItem.onTargetDropdownValueChanged += onTargetCheckerTypeValueChangedCallback;
                    targetCheckerItem.onClickEditButton += onClickEditTargetCheckerButtonCallback;
                    targetCheckerItem.onClickRemoveButton += onClickRemoveTargetCheckerButtonCallback;
                    targetCheckerItem.onErrorTipInputFieldValueChanged += onTargetCheckerErrorTipValueChangedCallback;
                }, itemRect =>
                {
                    var targetCheckerItem = itemRect.GetComponent<ActionNodeItemTriggerTargetChecker>();
                    targetCheckerItem.onTargetDropdownValueChanged -= onTargetCheckerTypeValueChangedCallback;
                    targetCheckerItem.onClickEditButton -= onClickEditTargetCheckerButtonCallback;
                    targetCheckerItem.onClickRemoveButton -= onClickRemoveTargetCheckerButtonCallback;
                    targetCheckerItem.onErrorTipInputFieldValueChanged -= onTargetCheckerErrorTipValueChangedCallback;
                });

            SetDirty();
        }

        /// <summary>
        /// Returns -1 when the row is not one of this node's current input rows.
        /// </summary>
        public int indexOfInput(ActionNodeItemInput input)
        {
            return _inputList.IndexOf(input.transform as RectTransform);
        }

        public int indexOfOutput(ActionNodeItemOutput output)
        {
            return _outputList.IndexOf(output.transform as RectTransform);
        }

        /// <summary>
        /// The index must be valid; out-of-range values throw from the list indexer.
        /// </summary>
        public Vector2 getInputWorldPosition(int index)
        {
            return _inputList[index].GetComponent<ActionNodeItemInput>().getNodeWorldPosition();
        }

        public Vector2 getOutputWorldPosition(int index)
        {
            return _outputList[index].GetComponent<ActionNodeItemOutput>().getNodeWorldPosition();
        }

        /// <summary>
        /// Returns null instead of throwing for an index outside the current rows, e.g. index 3
        /// when only three inputs exist.
        /// </summary>
        public ActionNodeItemInput getInput(int index)
        {
            if(index < 0 || index >= _inputList.Count)
                return null;
            return _inputList[index].GetComponent<ActionNodeItemInput>();
        }

        public ActionNodeItemOutput getOutput(int index)
        {
            if(index < 0 || index >= _outputList.Count)
                return null;
            return _outputList[index].GetComponent<ActionNodeItemOutput>();
        }

        public ActionNodeItemInput[] getInputs()
        {
            return _inputList.Select(r => r.GetComponent<ActionNodeItemInput>()).ToArray();
        }

        public ActionNodeItemOutput[] getOutputs()
        {
            return _outputList.Select(r => r.GetComponent<ActionNodeItemOutput>()).ToArray();
        }

        /// <summary>
        /// Turns off the add, visual-effect and add-target-checker buttons, and pushes the flag to
        /// every current target-checker and input row.
        /// </summary>
        public void setReadonly(bool isReadonly)
        {
            _isReadonly = isReadonly;
            var interactive = !isReadonly;
            _addEffectPropertyItemButton.interactable = interactive;
            _addTargetCheckerButton.interactable = interactive;
            _visualEffectButton.interactable = interactive;
            _visualEffectButton.interactable = interactive;
            foreach (var item in _targetCheckerList)
            {
                item.GetComponent<ActionNodeItemTriggerTargetChecker>().setReadonly(_isReadonly);
            }

            foreach (var item in _inputList)
            {
                item.GetComponent<ActionNodeItemInput>().setReadonly(_isReadonly);
            }
        }

        /// <summary>
        /// properties sets the row count, so it must not be null; each row is refreshed from its
        /// PropertyItemInfo and wired to the three effect-property events.
        /// </summary>
        public void updateEffectProperties(PropertyItemInfo[] properties)
        {
            UIHelper.updateList(_effectPropertyRoot, _effectPropertyItemTemplate, _effectPropertyItems, properties.Length, (i, itemRect) =>
            {
                var item = itemRect.GetComponent<PropertyItemField>();
                item.updateItem(properties[i]);
            }, itemRect =>
            {
                var item = itemRect.GetComponent<PropertyItemField>();
                item.onValueChanged += onEffectPropertyValueChangedCallback;
                item.onClickButton += onClickEffectPropertyButtonCallback;
                item.onClickDelete += onDeleteEffectPropertyCallback;
            }, itemRect =>
            {
                var item = itemRect.GetComponent<PropertyItemField>();
                item.onValueChanged -= onEffectPropertyValueChangedCallback;
                item.onClickButton -= onClickEffectPropertyButtonCallback;
                item.onClickDelete -= onDeleteEffectPropertyCallback;
            });
            
            SetDirty();
        }

        public PropertyItemField[] getEffectPropertyItemFields()
        {
            return _effectPropertyItems.Select(i => i.GetComponent<PropertyItemField>()).ToArray();
        }

        /// <summary>
        /// Returns the first row whose propertyName equals name, skipping list entries that are
        /// null or lack a PropertyItemField, and null when nothing matches.
        /// </summary>
        public PropertyItemField getEffectPropertyItemField(string name)
        {
            foreach (var i in _effectPropertyItems)
            {
                if (i==null)
                    continue;
                var p = i.GetComponent<PropertyItemField>();
                if (p==null)
                    continue;
                if (p.propertyName == name)
                    return p;
            }

            return null;
        }

        /// <summary>
        /// Only records the change; the event itself waits for LateUpdate, so many changes in one
        /// frame give one onUpdateTransform.
        /// </summary>
        public void SetDirty()
        {
            _dirty = true;
        }

        /// <summary>
        /// Keeps the RectTransform's size but moves its centre to the anchored position. Example: a
        /// 200 by 100 node at (50, 30) gives xMin -50, xMax 150, yMin -20, yMax 80.
        /// </summary>
        public Rect getNodeItemRect()
        {
            var rect = (transform as RectTransform).rect;
            var center = new Vector2(posX, posY);
            rect.center = center;
            return rect;
        }

        public void select()
        {
            _selectedIndicator.SetActive(true);
        }

        public void deselect()
        {
            _selectedIndicator.SetActive(false);
        }

        /// <summary>
        /// Hides each template only when it sits directly under its section root, so the template
        /// is not shown as an extra row among the real ones.
        /// </summary>
        protected void Awake()
        {
            if (_inputTemplate.transform.parent == _inputRoot)
                _inputTemplate.gameObject.SetActive(false);
            if (_outputTemplate.transform.parent == _outputRoot)
                _outputTemplate.gameObject.SetActive(false);
            if (_targetCheckerTemplate.transform.parent == _targetCheckerRoot)
                _targetCheckerTemplate.gameObject.SetActive(false);
            if (_effectPropertyItemTemplate.transform.parent == _effectPropertyRoot)
                _effectPropertyItemTemplate.gameObject.SetActive(false);

            // Button listeners are added once here; every other child event is wired per row
            // through the updateList hooks.
            _addTargetCheckerButton.onClick.AddListener(onClickAddTargetCheckerButtonCallback);
            _warningObj.onClick.AddListener(onClickObsoleteBtnCallback);
            _helpBtn.onClick.AddListener(onClickHelpBtn);
            _visualEffectButton.onClick.AddListener(onClickVisualEffectButtonCallback);
            _addEffectPropertyItemButton.onClick.AddListener(onClickAddEffectPropertyButtonCallback);
        }

        /// <summary>
        /// Runs after Update each frame, so any SetDirty calls made during this frame's Update are
        /// gathered before the event fires.
        /// </summary>
        private void LateUpdate()
        {
            if (_dirty)
            {
                // The flag is cleared before invoking, so a SetDirty made by a listener during the
                // call schedules another raise in the next frame instead of being lost.
                _dirty = false;
                onUpdateTransform?.Invoke(this);
            }
        }

        /// <summary>
        /// The eight port forwarders below add this node as the first argument and pass the row and
        /// event data through unchanged.
        /// </summary>
        private void onBeginDragInputNodeCallback(ActionNodeItemInput item, BaseEventData eventData)
        {
            onBeginDragInputNode?.Invoke(this, item, eventData);
        }

        private void onDragInputNodeCallback(ActionNodeItemInput item, BaseEventData eventData)
        {
            onDragInputNode?.Invoke(this, item, eventData);
        }

        private void onEndDragInputNodeCallback(ActionNodeItemInput item, BaseEventData eventData)
        {
            onEndDragInputNode?.Invoke(this, item, eventData);
        }

        private void onClickInputNodeCallback(ActionNodeItemInput item, BaseEventData eventData)
        {
            onClickInputNode?.Invoke(this, item, eventData);
        }

        private void onBeginDragOutputNodeCallback(ActionNodeItemOutput item, BaseEventData eventData)
        {
            onBeginDragOutputNode?.Invoke(this, item, eventData);
        }

        private void onDragOutputNodeCallback(ActionNodeItemOutput item, BaseEventData eventData)
        {
            onDragOutputNode?.Invoke(this, item, eventData);
        }

        private void onEndDragOutputNodeCallback(ActionNodeItemOutput item, BaseEventData eventData)
        {
            onEndDragOutputNode?.Invoke(this, item, eventData);
        }

        private void onClickOutputNodeCallback(ActionNodeItemOutput item, BaseEventData eventData)
        {
            onClickOutputNode?.Invoke(this, item, eventData);
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            // Marking the event used before raising onPointerDown lets other handlers see that
            // this node already handled the press.
            eventData.Use();
            onPointerDown?.Invoke(this, eventData);
        }

        private void onDefaultValueChangedCallback(ActionNodeItemInput item, object value)
        {
            // Converts the row into its port index via _inputList, so listeners get a position
            // rather than the row component.
            onDefaultValueChanged?.Invoke(this, _inputList.IndexOf(item.transform as RectTransform), value);
        }

        private void onDefaultValueButtonClickCallback(ActionNodeItemInput item, int[] itemIndexes,
            ValueInputFieldButton type)
        {
            onClickDefaultValueButton?.Invoke(this, _inputList.IndexOf(item.transform as RectTransform), itemIndexes,
                type);
        }

        private void onClickAddTargetCheckerButtonCallback()
        {
            onClickAddTargetCheckerButton?.Invoke(this);
        }

        private void onTargetCheckerTypeValueChangedCallback(ActionNodeItemTriggerTargetChecker item,
            int value)
        {
            // Target-checker callbacks map the row to its index in _targetCheckerList, giving -1
            // if the row is no longer listed.
            onTargetCheckerTypeValueChanged?.Invoke(this, _targetCheckerList.IndexOf(item.transform as RectTransform),
                value);
        }

        private void onClickEditTargetCheckerButtonCallback(ActionNodeItemTriggerTargetChecker item)
        {
            onClickEditTargetCheckerButton?.Invoke(this, _targetCheckerList.IndexOf(item.transform as RectTransform));
        }

        private void onClickRemoveTargetCheckerButtonCallback(ActionNodeItemTriggerTargetChecker item)
        {
            onClickRemoveTargetCheckerButton?.Invoke(this,
                _targetCheckerList.IndexOf(item.transform as RectTransform));
        }

        private void onTargetCheckerErrorTipValueChangedCallback(ActionNodeItemTriggerTargetChecker item,
            string value)
        {
            onTargetCheckerErrorTipValueChanged?.Invoke(this,
                _targetCheckerList.IndexOf(item.transform as RectTransform), value);
        }

        /// <summary>
        /// Effect-property forwarders pass values straight through without the node, matching the
        /// event signatures above.
        /// </summary>
        private void onClickAddEffectPropertyButtonCallback()
        {
            onClickAddEffectPropertyButton?.Invoke();
        }

        private void onClickEffectPropertyButtonCallback(string name, int[] itemIndexes, ValueInputFieldButton buttonType)
        {
            onClickEffectPropertyButton?.Invoke(name, itemIndexes, buttonType);
        }

        private void onEffectPropertyValueChangedCallback(string name, object value)
        {
            onEffectPropertyValueChanged?.Invoke(name, value);
        }
        
        private void onDeleteEffectPropertyCallback(string name)
        {
            onDeleteEffectProperty?.Invoke(name);
        }

        private void onClickObsoleteBtnCallback()
        {
            // Sends the message stored by the latest setObsoleteMsg.
            onClickObsoleteButton?.Invoke(obsoleteMessage);
        }

        private void onClickHelpBtn()
        {
            // Sends the key stored by the latest setDocumentKey.
            onClickHelpButton?.Invoke(documentKey);
        }
        
        private void onClickVisualEffectButtonCallback()
        {
            onClickVisualEffectButton?.Invoke(this);
        }

        /// <summary>
        /// Like OnPointerDown, each drag and pointer-up handler marks the event used, then raises
        /// the matching node-level event with this node.
        /// </summary>
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            eventData.Use();
            onPointerUp?.Invoke(this, eventData);
        }

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            eventData.Use();
            onBeginDrag?.Invoke(this, eventData);
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            eventData.Use();
            onDrag?.Invoke(this, eventData);
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            eventData.Use();
            onEndDrag?.Invoke(this, eventData);
        }
    }
}
