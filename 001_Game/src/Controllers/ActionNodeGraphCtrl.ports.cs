/*
 * Builds and validates the port side of an action node graph editor. It checks whether an output
 * port may connect to an input port and works out, from each node's port definitions, the labels,
 * colours, default-value info and show flags that an ActionNodeItem displays through setInputs and
 * setOutputs. It also fills empty input values with a usable first choice and keeps event-variable
 * nodes in step with the event reference wired into them. For a generated action define, it
 * rebuilds the entry and return nodes after their definitions change. The fields _connectingPort,
 * _generatedActionDefine, _effect, graph and _nameTextDict are shared with the other parts of this
 * partial class, and resetEditObjects clears them before a new graph is opened.
 */
using BJSYGameCore;
using BJSYGameCore.UI;
using UnityEngine;
using System;
using UI;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine.Shared;
using UnityEngine.EventSystems;
using TouhouHeartstone;
using TouhouCardEngine;
using UnityUIExtensions;
using Game;
using System.Collections;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone.Actions;

namespace Controllers
{
    partial class ActionNodeGraphCtrl : GameObjectCtrl<MainSceneCtrl>, IUICtrl
    {
        /// <summary>
        /// 图是否允许编辑
        /// </summary>
        public bool isReadonly => _isReadonly;
        /// <summary>
        /// Looked up once through InstanceFinder and cached in _config; the lookup runs again on
        /// any access while _config still tests false.
        /// </summary>
        Game.ConfigManager config
        {
            get
            {
                if (!_config)
                {
                    _config = InstanceFinder.findInstance<ConfigManager>(this);
                }
                return _config;
            }
        }
        /// <summary>
        /// These are read-through views of editor state; the event reference and trigger time
        /// arrays also supply the first-entry defaults in tryGetValueTypeDefaultValue.
        /// </summary>
        long curCardPoolId => game.editor.currentCardPoolId;
        EventReference[] eventReferences => scene.editor.eventReferences;
        EventTriggerTime[] eventTriggerTimes => scene.editor.eventTriggerTimes;
        string[] eventEditorNames => scene.editor.eventEditorNames;
        string[] eventTriggerTimeEditorNames => scene.editor.eventTriggerTimeEditorNames;

        public event Action OnGraphEdited;

        public event Action<Node> OnNodeSelected;
        public event Action<Node> OnNodeDeselected;
        public event Action<Node> OnNodeVisualEffectButtonClicked;
        /// <summary>
        /// Returns a Task so displayCardSelectPanel can hand the caller something to await while
        /// the card picker is open.
        /// </summary>
        public event Func<long, Task> onStartSelectCard;
        public event Action<string> onShowErrorTip;
        public event Action<Node, string, int, int[]> onOpenNodeInputDefaultValueCardDefine;

        /// <summary>
        /// Validation runs in two stages: the ports' own canConnectTo check, then
        /// validateConnectionType on the two declared types. Pass showErrorTip as false to test a
        /// connection silently, for example while highlighting candidate ports.
        /// </summary>
        private bool validatePortConnection(IPort outputPort, IPort inputPort, bool showErrorTip = true)
        {
            if (!outputPort.canConnectTo(inputPort))
            {
                // 弹窗提示
                if (showErrorTip)
                {
                    // A type mismatch is reported first, and ports of the same direction second; a
                    // connection that canConnectTo rejects for any other reason returns false
                    // without any tip.
                    if (!PortDefine.CanTypeConvert(outputPort.define?.type, inputPort.define?.type))
                    {
                        showTypeConnectError();
                    }
                    else if (outputPort.isOutput == inputPort.isOutput)
                    {
                        showOutputConnectError();
                    }
                }
                return false;
            }

            // If either define is null, or validateConnectionType throws, the exception is logged
            // as a warning and the connection is rejected instead of propagating.
            try
            {
                var outputType = outputPort.define.type;
                var inputType = inputPort.define.type;
                if (!validateConnectionType(outputType, inputType, showErrorTip))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning($"验证端点“{outputPort}”和“{inputPort}”的连接合法性时出现异常：{e}");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Only ValueInput ports carry a paramIndex for expanded params entries; every other port
        /// passes -1, which the node treats as a plain lookup by name. The stored value is then
        /// handed on so that a value already present is kept.
        /// </summary>
        private ActionNodeValueInfo getDefaultValueInfoFromInput(IPort port)
        {
            var paramIndex = port is ValueInput valueInput ? valueInput.paramIndex : -1;
            var value = port.node.getInputDefaultValue(port.name, paramIndex);
            return getValueInfoFromPortDefine(port.define, value);
        }
        /// <summary>
        /// 从端口定义获取初始值
        /// </summary>
        /// <param name="portDefine">端点定义</param>
        /// <param name="value">已经存在的值，如果值合法则不会修改该值</param>
        private ActionNodeValueInfo getValueInfoFromPortDefine(PortDefine portDefine, object value = null)
        {
            var name = translatePortName(portDefine);
            var type = portDefine.type;
            // For enums, the display names are built parallel to Enum.GetValues, so index i of
            // enumNames labels index i of enumValues. For example, a value A of an enum with full
            // name N.E is looked up as "N.E.A" in _nameTextDict and translated through game.i18n;
            // without an entry, the raw name "A" is shown.
            if (type.IsEnum)
            {
                var valueType = NodeValueTypeHelper.getNodeValueType(type);
                var enumValues = Enum.GetValues(type).Cast<object>().ToArray();
                var enumNames = new string[enumValues.Length];
                for (int i = 0; i < enumNames.Length; i++)
                {
                    var item = Enum.GetName(type, enumValues[i]);
                    // 枚举值名称可以用{枚举类型全名}.{枚举值名称}自行定义翻译
                    var  fullName = $"{type.FullName}.{item}";
                    if (_nameTextDict.TryGetValue(fullName, out var text))
                    {
                        enumNames[i] = game.i18n._(text);
                    }
                    else
                    {
                        enumNames[i] = item;
                    }
                }
                var portValue = new ActionNodeValueInfo(name, portDefine.name, valueType, value, enumNames, enumValues);
                return portValue;
            }
            else
            {
                // The declared valueType comes from the port type, but validateValueType is
                // derived from the stored value, so a stored value of a more specific assignable
                // kind keeps its own editor. Both are passed so the field still knows the declared
                // type.
                var valueType = NodeValueTypeHelper.getNodeValueType(type);
                var validateValueType = NodeValueTypeHelper.getAssignableValueTypeByValue(valueType, value);
                
                var portValue = new ActionNodeValueInfo(name, portDefine.name, validateValueType, value, valueType);
                return portValue;
            }
        }

        /// <summary>
        /// Every port gets a connection point except const ValueInputs, which can only be set
        /// through their value field.
        /// </summary>
        private bool shouldInputPortShowPort(IPort inputPort)
        {
            return !(inputPort is ValueInput valueInput) || !valueInput.define.isConst;
        }
        /// <summary>
        /// A default value is shown only on an unconnected ValueInput that is either const or
        /// already has a stored default; execution inputs and other non-ValueInput ports never show
        /// one.
        /// </summary>
        private bool shouldInputPortShowDefaultValue(IPort inputPort)
        {
            if (!(inputPort is ValueInput valueInput))
            {
                return false;
            }

            // 已连接不显示值
            if (valueInput.getConnectedOutputPort() != null)
            {
                return false;
            }

            // 无默认值且不是常量则不显示
            var value = inputPort.node.getInputDefaultValue(valueInput.name, valueInput.paramIndex);
            if (!inputPort.define.isConst && value == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Dispatches on node kind before the generic loop: active entry and generated return nodes
        /// have their own builders, and generated entry nodes have no inputs at all.
        /// </summary>
        private InputPortInfo[] getNodeInputViewData(Node node)
        {
            if (node is ActiveEntryNode activeEntry)
            {
                return getActiveEntryInputViewData(activeEntry);
            }
            if (node is GeneratedActionEntryNode)
            {
                return Array.Empty<InputPortInfo>();
            }

            if (node is GeneratedActionReturnNode returnNode)
            {
                return getActionDefineReturnNodeInputViewData(returnNode);
            }
            var portViews = new List<InputPortInfo>();

            foreach (var inputPort in node.inputPorts)
            {
                string name = translatePortName(inputPort);
                var portValue = getDefaultValueInfoFromInput(inputPort);
                // The colour is taken from the port's declared type, and the execution flag tells
                // the view to draw the port as a flow port rather than a data port.
                var portInfo = new PortItemInfo(name, game.editor.getColorByType(inputPort.define.type), inputPort.GetPortType() == PortType.execution);
                bool showPort = shouldInputPortShowPort(inputPort);
                bool showValue = shouldInputPortShowDefaultValue(inputPort);
                portViews.Add(new InputPortInfo(portInfo, portValue, showPort, showValue));
            }

            return portViews.ToArray();
        }

        /// <summary>
        /// Mirrors getNodeInputViewData for outputs: generated entry nodes use the define-specific
        /// builder, generated return nodes have no outputs, and both event entry kinds label their
        /// outputs with event variable names.
        /// </summary>
        private PortItemInfo[] getNodeOutputViewData(Node node)
        {
            if (node is GeneratedActionEntryNode entryNode)
            {
                return getActionDefineEntryNodeOutputViewData(entryNode);
            }

            if (node is GeneratedActionReturnNode returnNode)
            {
                return Array.Empty<PortItemInfo>();
            }
            var portViews = new List<PortItemInfo>();
            if (node is EventEntryNode eventEntryNode)
            {
                return getEventEntryNodeOutputViewData(eventEntryNode);
            }
            if (node is EventRuleEntryNode eventRuleEntryNode)
            {
                return getEventEntryNodeOutputViewData(eventRuleEntryNode);
            }
            foreach (var outputPort in node.outputPorts)
            {
                string name = translatePortName(outputPort);
                var portView = new PortItemInfo(name, game.editor.getColorByType(outputPort.define.type), outputPort.GetPortType() == PortType.execution);
                portViews.Add(portView);
            }
            return portViews.ToArray();
        }

        private PortItemInfo[] getEventEntryNodeOutputViewData(Node node)
        {
            var portViews = new List<PortItemInfo>();
            foreach (var outputPort in node.outputPorts)
            {
                // Event entry outputs are labelled through translateEventVarName on the define's
                // display name, not through translatePortName as generic ports are.
                string name = translateEventVarName(outputPort.define?.getDisplayName());
                var portView = new PortItemInfo(name, game.editor.getColorByType(outputPort.define.type), outputPort.GetPortType() == PortType.execution);
                portViews.Add(portView);
            }
            return portViews.ToArray();
        }

        ICardPoolReference[] getCardPoolEnv()
        {
            return game.editor.getEnvCardPoolRefs();
        }

        ICardPoolReference getCardPoolReference(long id)
        {
            return game.editor.getCardPoolReference(id);
        }
        /// <summary>
        /// The node definer is rebuilt from the current environment card pool references on each
        /// call, so it follows any change to the environment.
        /// </summary>
        INodeDefiner getNodeDefiner()
        {
            return game.card.getNodeDefiner(getCardPoolEnv());
        }

        /// <summary>
        /// A null reference gives null. Otherwise the card pool is resolved by the reference's id
        /// and the event is found by name, including hidden events unless told otherwise.
        /// </summary>
        EventDefine getEventDefine(EventReference eventRef, bool includeHidden = true)
        {
            if (eventRef == null)
            {
                return null;
            }
            var cardPool = getCardPoolReference(eventRef.cardPoolId);
            return game.card.getEventDefine(cardPool, eventRef.eventName, includeHidden);
        }

        /// <summary>
        /// Clears the UI selection before the graph, and drops the pending connection, the current
        /// effect, the generated action define, the rule logic and the graph itself, so that an
        /// open method starts from an empty editor.
        /// </summary>
        private void resetEditObjects()
        {
            _ui.clearSelection();
            _actionNodeList.Clear();
            _connectingPort = null;
            _actionNodeItemList.Clear();
            _ui.clearGraph();
            _effect = null;
            _generatedActionDefine = null;
            _generatedRuleLogic = null;
            graph = null;
        }

        /// <summary>
        /// The result is parallel to _targetCheckerTypes. Every entry there must have a key in
        /// _nameTextDict, because the indexer is used rather than TryGetValue.
        /// </summary>
        private string[] getTranslatedTargetCheckerTypes()
        {
            var names = new string[_targetCheckerTypes.Length];
            for (int i = 0; i < names.Length; i++)
            {
                var targetType = _targetCheckerTypes[i];
                names[i] = game.langManager.getString(_nameTextDict[targetType]);
            }
            return names;
        }

        /// <summary>
        /// Only ValueInput defaults are removed. The old value is read before removal so the undo
        /// record can restore it, and a record is added only when something was actually removed,
        /// so a no-op leaves the history unchanged.
        /// </summary>
        private void removeInputPortDefaultValue(IPort port)
        {
            if (!(port is ValueInput inputPort))
            {
                return;
            }
            var value = port.node.getInputDefaultValue(port.name, inputPort.paramIndex);
            var removedCount = port.node.removeInputDefaultValue(port.name, inputPort.paramIndex);
            if (removedCount > 0)
            {
                addOperationRecord(new ChangeNodeDefaultValueOperation(this, port.node, port.name, inputPort.paramIndex, value, null));
            }
        }

        /// <summary>
        /// Being async void, callers cannot await this. The input views are rebuilt synchronously,
        /// then the card and card pool fields are refreshed one stored default at a time, and both
        /// helpers are called for every stored default value.
        /// </summary>
        private async void updateUINodeItemInputPorts(Node node)
        {
            var item = getActionNodeItem(node);
            var portInfos = getNodeInputViewData(node);
            item.setInputs(portInfos);

            foreach (var defValue in node.inputDefaultValues)
            {
                await updateCardDefineDefaultValue(item, node, defValue.name, defValue.paramIndex, defValue.value);
                await updateCardPoolRefDefaultValue(item, node, defValue.name, defValue.paramIndex, defValue.value);
            }
        }

        /// <summary>
        /// A non-negative paramIndex selects an expanded params port. A default whose port no
        /// longer exists is skipped with a completed task, and otherwise the port's index picks the
        /// matching input field on the item.
        /// </summary>
        Task updateCardDefineDefaultValue(ActionNodeItem item, Node node, string name, int paramIndex, object value)
        {
            IPort port = paramIndex >= 0 ? node.getParamInputPort(name, paramIndex) : node.getInputPort(name);
            if (port == null)
            {
                return Task.CompletedTask;
            }
            var portIndex = port.GetPortIndex();
            return updateCardDefineDefaultValue(item, portIndex, value);
        }

        /// <summary>
        /// Fills the input field at portIndex with the card described by value, resolved against
        /// the environment card pool references.
        /// </summary>
        async Task updateCardDefineDefaultValue(ActionNodeItem item, int portIndex, object value)
        {
            var inputField = item.getInputDefaultValueInputField(portIndex);
            var refs = getCardPoolEnv();
            await ValueInputFieldHelper.setInputFieldCardByValue(inputField, value, refs, game);
        }

        Task updateCardPoolRefDefaultValue(ActionNodeItem item, Node node, string name, int paramIndex, object value)
        {
            IPort port = paramIndex >= 0 ? node.getParamInputPort(name, paramIndex) : node.getInputPort(name);
            if (port == null)
            {
                return Task.CompletedTask;
            }
            var portIndex = port.GetPortIndex();
            return updateCardPoolRefDefaultValue(item, portIndex, value);
        }

        /// <summary>
        /// Same as the card variant, but fills the field with a card pool resolved from value.
        /// </summary>
        async Task updateCardPoolRefDefaultValue(ActionNodeItem item, int portIndex, object value)
        {
            var inputField = item.getInputDefaultValueInputField(portIndex);
            var refs = getCardPoolEnv();
            await ValueInputFieldHelper.setInputFieldCardPoolByValue(inputField, value, refs, game);
        }

        /// <summary>
        /// Picks a first usable value for value types that have one, so a forced empty field starts
        /// on a real choice. It returns false for other types, letting the caller fall back to
        /// NodeValueTypeHelper.getDefaultValue. buffReference always yields a value: with no buff
        /// defines, a BuffReference built from 0 and 0 is used.
        /// </summary>
        bool tryGetValueTypeDefaultValue(ActionNodeValueType valueType, out object value)
        {
            value = null;
            switch (valueType)
            {
                case ActionNodeValueType.cardDefinePropertyNameGet:
                    // The first card property whose capability flag matches the requested access
                    // kind is used.
                    value = EditorManager.cardProps.FirstOrDefault(p => p.canDefineGet).value;
                    break;
                case ActionNodeValueType.cardDefinePropertyNameSet:
                    value = EditorManager.cardProps.FirstOrDefault(p => p.canDefineSet).value;
                    break;
                case ActionNodeValueType.cardPropertyNameGet:
                    value = EditorManager.cardProps.FirstOrDefault(p => p.canGet).value;
                    break;
                case ActionNodeValueType.cardPropertyNameSet:
                    value = EditorManager.cardProps.FirstOrDefault(p => p.canSet).value;
                    break;
                case ActionNodeValueType.keyword:
                    value = EditorManager.editorKeywords.FirstOrDefault();
                    break;
                case ActionNodeValueType.cardTag:
                    value = EditorManager.editorCardTags.FirstOrDefault();
                    break;
                case ActionNodeValueType.effectTag:
                    // Active tags come before passive ones, so this is the first active tag, or
                    // the first passive tag when there are no active ones.
                    value = getAllEffectTagValues()[0];
                    break;
                case ActionNodeValueType.eventReference:
                    value = eventReferences[0];
                    break;
                case ActionNodeValueType.eventTriggerTime:
                    value = eventTriggerTimes[0];
                    break;
                case ActionNodeValueType.type:
                    value = typeValues[0];
                    break;
                case ActionNodeValueType.cardType:
                    value = cardTypeValues[0];
                    break;
                case ActionNodeValueType.pileName:
                    value = game.editor.getAllPileValues()[0];
                    break;
                case ActionNodeValueType.buffReference:
                    var buff = game.editor.getCurrentBuffDefines().FirstOrDefault();
                    value = buff != null ? new BuffReference(buff.cardPoolId, buff.id) : new BuffReference(0, 0);
                    break;
            }
            return value != null;
        }


        /// <summary>
        /// Lists and Pairs are validated in place, element by element, with forceHasValue false, so
        /// null elements stay null and the same instance is returned. Only a scalar value that is
        /// null and forced gets filled in. For example, a forced null cardTag becomes the first
        /// editor card tag.
        /// </summary>
        private object validateInputFieldValue(NodeValueType targetValueType, object value, bool forceHasValue)
        {
            if (value is IList list)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    var item = list[i];
                    if (item != null)
                    {
                        var itemType = NodeValueTypeHelper.getNodeValueType(item.GetType());
                        // Each element is checked against its own runtime type, not against
                        // targetValueType.
                        list[i] = validateInputFieldValue(itemType, item, false);
                    }
                }
                value = list;
            }
            else if (value is Pair pair)
            {
                if (pair.key != null)
                {
                    pair.key = validateInputFieldValue(NodeValueTypeHelper.getNodeValueType(pair.key.GetType()), pair.key, false);
                }
                if (pair.value != null)
                {
                    pair.value = validateInputFieldValue(NodeValueTypeHelper.getNodeValueType(pair.value.GetType()), pair.value, false);
                }

                value = pair;
            }
            else
            {

                // valueType stays none for a null value, so the buff check below then depends only
                // on targetValueType.
                ActionNodeValueType valueType = ActionNodeValueType.none;
                if (value != null)
                {
                    valueType = NodeValueTypeHelper.getNodeValueType(value.GetType()).type;
                }
                else if (forceHasValue)
                {
                    // 尝试自动获取一个值
                    if (tryGetValueTypeDefaultValue(targetValueType.type, out var getValue))
                    {
                        value = getValue;
                    }
                    else
                    {
                        value = NodeValueTypeHelper.getDefaultValue(targetValueType);
                    }
                }
                // A buff reference is replaced by the normalized reference when
                // validateSingleBuffReferenceValue succeeds, and when it reports addBuff the
                // editor's buff list is refreshed through updateEditorBuffs.
                if (targetValueType.type == ActionNodeValueType.buffReference || valueType == ActionNodeValueType.buffReference)
                {
                    if (validateSingleBuffReferenceValue(value, out var buffRef, out var addBuff))
                    {
                        value = buffRef;
                    }
                    if (addBuff)
                    {
                        updateEditorBuffs();
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Only GetAfterEvents built-in nodes qualify. Every node wired to their "return" output is
        /// re-checked, because those nodes take their variable names from the event reference
        /// upstream, and null connections or destinations are skipped.
        /// </summary>
        private void checkCastEventTypeNodeOutputs(Node node)
        {
            if (node is ActionNode ac && ActionReferenceHelper.isBuiltinReference(ac.defineRef, (int)CardScriptActionType.GetAfterEvents))
            {
                foreach (var connects in ac.getOutputPort<ValueOutput>("return").connections)
                {
                    var connect = connects?.destination?.node;
                    if (connect != null)
                    {
                        checkEventVariableNodeItemVarNames(connect);
                    }
                }
            }
        }

        void checkEventVariableNodeItemVarNames(Node node)
        {
            checkEventVariableNodeItemVarNames(getActionNodeItem(node), node);
        }

        /// <summary>
        /// Applies only to GetEventVariable and CastEvent built-in nodes. It resolves the event
        /// that feeds "eventArg", collects its after-variable names, rebuilds the variable field
        /// with translated labels parallel to the raw names, and refreshes the port views. When no
        /// event resolves, names is empty and varName is left as it is.
        /// </summary>
        void checkEventVariableNodeItemVarNames(ActionNodeItem item, Node node)
        {
            if (!(node is ActionNode actionNode))
            {
                return;
            }
            if (!ActionReferenceHelper.isBuiltinReference(actionNode.defineRef, (int)CardScriptActionType.GetEventVariable) &&
                !ActionReferenceHelper.isBuiltinReference(actionNode.defineRef, (int)CardScriptActionType.CastEvent))
            {
                return;
            }
            var eventArgPort = node.getInputPort<ValueInput>("eventArg");
            var eventRef = getConnectedEventReference(eventArgPort);
            var def = getEventDefine(eventRef, true);
            var names = def?.afterVariableInfos?.Select(v => (EventVarName)v.name).ToArray() ?? Array.Empty<EventVarName>();

            var inputFieldProp = ValueInputFieldProperties.eventVar(names.Select(n => translateEventVarName(n)).ToArray(), names);
            item.initNodeInputFields(inputFieldProp);

            var portInfos = getNodeInputViewData(node);
            item.setInputs(portInfos);


            // The default is filled only when the event offers names and varName is null or an
            // empty string. For example, with names [a, b] and an empty varName, varName becomes a
            // as a non-param (-1) default, while a non-empty existing value is kept even if it is
            // not in names.
            var value = node.getInputDefaultValue("varName");
            if (names.Count() > 0)
            {
                var shouldUpdate = value == null;
                if (value is string varStr && string.IsNullOrEmpty(varStr))
                {
                    shouldUpdate = true;
                }
                if (shouldUpdate)
                {
                    setNodeDefaultValue(node, "varName", -1, names.FirstOrDefault());
                }
            }
        }

        /// <summary>
        /// Resolution order: a GetAfterEvents source gives its own "eventReference" default, even
        /// when that is null. A GetEventArg source gives the event entry's trigger time when a
        /// GeneratedEventEffect with an entry is open. Any other source, or a GetEventArg without
        /// such an entry, falls through to the output type check below, and an unconnected port
        /// gives null.
        /// </summary>
        EventReference getConnectedEventReference(ValueInput inputPort)
        {
            var outputPort = inputPort?.getConnectedOutputPort();
            if (outputPort != null)
            {
                if (outputPort.node is ActionNode actionNode)
                {
                    if (ActionReferenceHelper.isBuiltinReference(actionNode.defineRef, (int)CardScriptActionType.GetAfterEvents))
                    {
                        return actionNode.getInputDefaultValue<EventReference>("eventReference");
                    }
                    else if (ActionReferenceHelper.isBuiltinReference(actionNode.defineRef, (int)CardScriptActionType.GetEventArg))
                    {
                        if (_effect is GeneratedEventEffect generatedEventEffect)
                        {
                            var entry = generatedEventEffect.eventEntry;
                            if (entry != null)
                            {
                                return entry.triggerTime.defineRef;
                            }
                        }
                    }
                }
                var outputType = outputPort.define?.type;
                if (outputType != null)
                {
                    // Arrays are unwrapped, so an IEventArg[] output resolves the same way as a
                    // single IEventArg.
                    if (outputType.IsArray)
                    {
                        outputType = outputType.GetElementType();
                    }
                    if (typeof(IEventArg).IsAssignableFrom(outputType))
                    {
                        // The event comes from the port's EventTypePortMeta, and the reference is
                        // built with card pool id 0 and the name from EventHelper.getName.
                        var meta = outputPort.define.metas?.OfType<EventTypePortMeta>()?.FirstOrDefault();
                        if (meta != null)
                        {
                            return new EventReference(0, EventHelper.getName(meta.eventType));
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Acts only when the port belongs to the node's last input define and that define is
        /// params. A pending connection on that define whose port is no longer on the node is
        /// cancelled before the port modes are refreshed.
        /// </summary>
        private void updateInputParamsPort(IPort inputPort)
        {
            if (inputPort.node is ActionNode actionNode)
            {
                PortDefine define = actionNode.define?.inputDefines.LastOrDefault();
                if (inputPort.define == define && define?.isParams == true)
                {
                    if (_connectingPort != null && _connectingPort.define == define && !actionNode.inputPorts.Contains(_connectingPort))
                    {
                        resetConnectingPort();
                    }
                    updateNodePortModes(actionNode, _connectingPort);
                }
            }
        }

        /// <summary>
        /// Read-only graphs and a missing subscriber both give an already completed task; with
        /// several subscribers, the usual multicast rule returns only the last handler's task.
        /// </summary>
        private Task displayCardSelectPanel(long cardPoolId)
        {
            if (isReadonly) return Task.CompletedTask;
            if (onStartSelectCard != null)
            {
                return onStartSelectCard(cardPoolId);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Names are in the same order as getAllEffectTagValues, active tags first, so index i of
        /// one matches index i of the other.
        /// </summary>
        private string[] getAllEffectTagNames()
        {
            return _activeEffectTagNames.Concat(_passiveEffectTagNames).Select(n => game.lang._p("", n)).ToArray();
        }

        private string[] getAllEffectTagValues()
        {
            return _activeEffectTags.Concat(_passiveEffectTags).ToArray();
        }

        private void updateReadonly()
        {
            _ui.setReadonly(_isReadonly);
        }

        /// <summary>
        /// The entry node is updated before the return nodes.
        /// </summary>
        public void updateActionDefineEntryAndReturnNodes()
        {
            updateActionDefineEntryNode();
            updateActionDefineReturnNodes();
        }

        /// <summary>
        /// Called after an input define has been appended. It finds the entry output of the last
        /// define and passes it to movePortConnections with offset 1, and does nothing when there
        /// are no input defines or no port of that name.
        /// </summary>
        public void onAddActionDefineInputPort()
        {
            var entryNode = _generatedActionDefine.getEntryNode();
            var lastDefine = _generatedActionDefine.inputDefines.LastOrDefault();
            if (lastDefine == null)
            {
                return;
            }
            var port = entryNode.getOutputPort(lastDefine.name);
            if (port == null)
            {
                return;
            }
            movePortConnections(port, 1);
        }

        /// <summary>
        /// The port's connections are removed first, and a pending connection drag on it is
        /// cancelled, before movePortConnections is called with -1.
        /// </summary>
        public void onDeleteActionDefineInputPort(string name)
        {
            var port = _generatedActionDefine.getEntryNode()?.getOutputPort(name);
            if (port == null)
            {
                return;
            }
            disconnectPortAll(port);
            if (_connectingPort == port)
            {
                resetConnectingPort();
            }
            movePortConnections(port, -1);
        }

        /// <summary>
        /// Handled the same way as deleting an input: const ports are also entry node outputs
        /// looked up by name.
        /// </summary>
        public void onDeleteActionDefineConstPort(string name)
        {
            var port = _generatedActionDefine.getEntryNode()?.getOutputPort(name);
            if (port == null)
            {
                return;
            }
            disconnectPortAll(port);
            if (_connectingPort == port)
            {
                resetConnectingPort();
            }
            movePortConnections(port, -1);
        }

        /// <summary>
        /// Outputs of the action define live as inputs on the return node, so the lookup uses
        /// getReturnNode and getInputPort.
        /// </summary>
        public void onDeleteActionDefineOutputPort(string name)
        {
            var port = _generatedActionDefine.getReturnNode()?.getInputPort(name);
            if (port == null)
            {
                return;
            }
            disconnectPortAll(port);
            if (_connectingPort == port)
            {
                resetConnectingPort();
            }
            movePortConnections(port, -1);
        }

        /// <summary>
        /// The state is reset before the new define and graph are set. The entry and return nodes
        /// are updated only after ApplyGraph has been awaited, so that getActionNodeItem can find
        /// their items.
        /// </summary>
        private async Task openGeneratedActionDefine(GeneratedActionDefine generatedActionDefine)
        {
            resetEditObjects();
            _generatedActionDefine = generatedActionDefine;
            graph = generatedActionDefine.graph;
            _ui.clearGraph();
            await ApplyGraph(_generatedActionDefine.graph);
            updateActionDefineEntryAndReturnNodes();
        }

        /// <summary>
        /// Define() is called before the ports are read, so the views and port modes reflect the
        /// node's current definition; port modes are refreshed with the pending connection so that
        /// highlighting stays correct.
        /// </summary>
        private void updateActionDefineReturnNodes()
        {
            var returnNode = _generatedActionDefine.getReturnNode();
            returnNode.Define();
            var portInfos = getActionDefineReturnNodeInputViewData(returnNode);
            getActionNodeItem(returnNode).setInputs(portInfos);
            updateNodePortModes(returnNode, _connectingPort);
        }

        private void updateActionDefineEntryNode()
        {
            var entryNode = _generatedActionDefine.getEntryNode();
            entryNode.Define();
            var portInfos = getActionDefineEntryNodeOutputViewData(entryNode);
            getActionNodeItem(entryNode).setOutputs(portInfos);
            updateNodePortModes(entryNode, _connectingPort);
        }

        /// <summary>
        /// define is accessed null-tolerantly here, so a port without a define still gets a label,
        /// with the colour looked up for a null type.
        /// </summary>
        private PortItemInfo[] getActionDefineEntryNodeOutputViewData(GeneratedActionEntryNode entryNode)
        {
            var ports = entryNode.outputPorts;
            var portViews = new PortItemInfo[ports.Count()];
            for (int i = 0; i < ports.Count(); i++)
            {
                var outputPort = ports.ElementAt(i);
                string name = translatePortName(outputPort);
                portViews[i] = new PortItemInfo(name, game.editor.getColorByType(outputPort.define?.type), outputPort.GetPortType() == PortType.execution);
            }
            return portViews;
        }

        /// <summary>
        /// Builds the same kind of InputPortInfo as the generic input path, including default-value
        /// info and show flags, but for the return node's redefined inputs.
        /// </summary>
        private InputPortInfo[] getActionDefineReturnNodeInputViewData(GeneratedActionReturnNode returnNode)
        {
            var ports = returnNode.inputPorts;
            int count = ports.Count();
            var portViews = new InputPortInfo[count];
            for (int i = 0; i < count; i++)
            {
                var inputPort = ports.ElementAt(i);
                string name = translatePortName(inputPort);
                var portInfo = new PortItemInfo(name, game.editor.getColorByType(inputPort.define?.type), inputPort.GetPortType() == PortType.execution);
                var portValue = getDefaultValueInfoFromInput(inputPort);
                bool showPort = shouldInputPortShowPort(inputPort);
                bool showValue = shouldInputPortShowDefaultValue(inputPort);
                portViews[i] = new InputPortInfo(portInfo, portValue, showPort, showValue);
            }
            return portViews;
        }
    }
}
