/*
 * Builds editor view data and handles edits for the node graph: port lists for action defines, the
 * target checkers of active entry nodes, the custom properties of the effect being edited, and the
 * preview shown while a node is dragged or snapped. Every model change goes through
 * addOperationRecord and is then redrawn, and UI callbacks call addRecordBreakpoint after the
 * change. Property edits work on the shared _effect. The card picker stores the property name and
 * list indexes in _curCardSeekingEffectPropName and _curCardSeekingEffectPropIndexes for
 * selectCardForEffectProperty to read later. Preview and snapping share _nodeSnapped and
 * _currentNodeSnapTarget, which connectSnapConnections reads when the dragged node is placed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BJSYGameCore.UI;
using DG.Tweening;
using UnityEngine.UI;
using TouhouCardEngine;
using Game;
using TMPro;
using UI;
using MukioI18n;
using TouhouHeartstone;
using static UI.SortableTableView;
using HSVPicker;
using static UI.ActionNodeField;
using GameCore.UI;
using GameCore.ActionNodeGraph;
using ValueTypeLibrary;
using UI.Utils;
using GameCore;
using System.Collections.Concurrent;

namespace Controllers {
    partial class ActionNodeGraphCtrl : GameObjectCtrl<MainSceneCtrl>, IUICtrl {
        /// <summary>
        /// The array has one slot per input define and keeps the define's order. A slot whose
        /// define is null stays null instead of being skipped, so indexes still match the define
        /// list.
        /// </summary>
        private PortItemInfo[] getActionDefineInputViewData(GeneratedActionDefine actionDefine) {
            PortItemInfo[] datas = new PortItemInfo[actionDefine.inputDefines.Count()];
            for (int i = 0; i < actionDefine.inputDefines.Count(); i++) {
                var portDefine = actionDefine.inputDefines.ElementAtOrDefault(i);
                if (portDefine != null) {
                    var name = translatePortName(portDefine);
                    datas[i] = new PortItemInfo(name, game.editor.getColorByType(portDefine.type), portDefine.GetPortType() == PortType.Event);
                }
            }
            return datas;
        }

        /// <summary>
        /// Works the same way as the input version, over outputDefines. A null output define leaves
        /// a null slot at its index.
        /// </summary>
        private PortItemInfo[] getActionDefineOutputViewData(GeneratedActionDefine actionDefine) {
            PortItemInfo[] datas = new PortItemInfo[actionDefine.outputDefines.Count()];
            for (int i = 0; i < actionDefine.outputDefines.Count(); i++) {
                var portDefine = actionDefine.outputDefines.ElementAtOrDefault(i);
                if (portDefine != null) {
                    var name = translatePortName(portDefine);
                    datas[i] = new PortItemInfo(name, game.editor.getColorByType(portDefine.type), portDefine.GetPortType() == PortType.Event);
                }
            }
            return datas;
        }

        /// <summary>
        /// Both lookups resolve against the card pool environment from getCardPoolEnv, so
        /// references are looked up within the current pool context.
        /// </summary>
        private ActionDefine getActionDefine(ActionReference actRef) {
            var env = getCardPoolEnv();
            return game.card.getActionDefineInEnv(actRef, env);
        }
        private ActionDefine[] getActionDefines() {
            var env = getCardPoolEnv();
            return game.card.getAllActionDefines(env);
        }

        /// <summary>
        /// These four handlers do nothing unless the clicked item maps to an ActiveEntryNode. Each
        /// calls addRecordBreakpoint after the change, so it comes after the operation record the
        /// change added.
        /// </summary>
        private void onClickAddTargetCheckerButton(UI.ActionNodeItem item) {
            if (getActionNode(item) is ActiveEntryNode entryNode) {
                addTargetChecker(entryNode);
                addRecordBreakpoint();
            }
        }

        private void onClickRemoveTargetCheckerButton(UI.ActionNodeItem item, int index) {
            if (getActionNode(item) is ActiveEntryNode entryNode) {
                removeTargetChecker(entryNode, index);
                addRecordBreakpoint();
            }
        }

        private void onTargetCheckerTypeValueChanged(UI.ActionNodeItem item, int index, int value) {
            if (getActionNode(item) is ActiveEntryNode entryNode) {
                changeTargetCheckerType(entryNode, index, value);
                addRecordBreakpoint();
            }
        }

        private void onTargetCheckerErrorTipValueChanged(UI.ActionNodeItem item, int index, string value) {
            if (getActionNode(item) is ActiveEntryNode entryNode) {
                changeTargetCheckerErrorTip(entryNode, index, value);
                addRecordBreakpoint();
            }
        }

        /// <summary>
        /// A new checker takes the first entry of _targetCheckerTypes, or an empty type if that
        /// array is empty, and starts with an empty error tip.
        /// </summary>
        void addTargetChecker(ActiveEntryNode entry) {
            entry.AddTargetChecker(new TargetChecker(_targetCheckerTypes.FirstOrDefault() ?? string.Empty, string.Empty));
            addOperationRecord(new AddTargetCheckerOperation(this, entry));
            updateActiveEntryNode(getActionNodeItem(entry), entry);
        }

        /// <summary>
        /// Removing a checker shifts the target condition ports after it down by one. So every
        /// connection from index onward is cut first. Connections past index are remembered with
        /// index minus one, so they go back onto the same checkers. Example: with ports 0, 1 and 2,
        /// removing 1 drops port 1's link and records port 2's source for new slot 1.
        /// </summary>
        void removeTargetChecker(ActiveEntryNode entry, int index) {
            var reconnects = new List<(ValueOutput, int)>();

            var ports = entry.getTargetConditionPorts();
            for (int i = index; i < ports.Length; i++) {
                var port = ports[i];
                if (port == null)
                    continue;
                var connectedPort = port.getConnectedOutputPort();
                if (connectedPort == null)
                    continue;

                disconnectPorts(connectedPort, port);
                // The connection on the removed checker's own port, i == index, is disconnected
                // and not restored.
                if (i > index) {
                    reconnects.Add((connectedPort, i - 1));
                }
            }

            // The checker object is captured before removal so the remove operation can put it
            // back at the same index.
            var checker = entry.targetCheckerList[index];
            entry.RemoveTargetChecker(index);
            addOperationRecord(new RemoveTargetCheckerOperation(this, entry, index, checker));
            updateActiveEntryNode(getActionNodeItem(entry), entry);

            // Ports are read again only after updateActiveEntryNode has called Define, because the
            // old array still has the pre-removal layout. A null port at the stored index skips
            // that reconnect.
            ports = entry.getTargetConditionPorts();
            foreach (var (connectedPort, i) in reconnects) {
                var conditionPort = ports[i];
                if (conditionPort == null)
                    continue;
                connectPorts(connectedPort, conditionPort);
            }
        }

        /// <summary>
        /// value is an index into _targetCheckerTypes, as chosen in the UI dropdown. The previous
        /// type string is kept so the operation record can restore it.
        /// </summary>
        void changeTargetCheckerType(ActiveEntryNode entry, int index, int value) {
            var checker = entry.targetCheckerList[index];
            var lastType = checker.targetType;
            checker.targetType = _targetCheckerTypes[value];
            addOperationRecord(new ChangeTargetCheckerTypeOperation(this, entry, index, lastType, checker.targetType));
            updateActiveEntryNode(getActionNodeItem(entry), entry);
        }

        /// <summary>
        /// The old tip is captured before the assignment so the record holds both the old and the
        /// new text.
        /// </summary>
        void changeTargetCheckerErrorTip(ActiveEntryNode entry, int index, string value) {
            var checker = entry.targetCheckerList[index];
            var lastValue = checker.errorTip;
            checker.errorTip = value;
            addOperationRecord(new ChangeTargetCheckerErrorTipOperation(this, entry, index, lastValue, checker.errorTip));
            updateActiveEntryNode(getActionNodeItem(entry), entry);
        }

        /// <summary>
        /// Define must run first. It rebuilds the node's ports from its current checker list, and
        /// the input/output view data and port modes read those ports. Port modes are recomputed
        /// against _connectingPort, which covers a connection drag that may be in progress.
        /// </summary>
        private void updateActiveEntryNode(ActionNodeItem item, ActiveEntryNode activeEntry) {
            activeEntry.Define();

            item.updateTargetCheckerList(getTranslatedTargetCheckerTypes(), getActiveEntryTargetCheckerViewData(activeEntry));

            var inputdata = getActiveEntryInputViewData(activeEntry);
            item.setInputs(inputdata);

            var outputdata = getNodeOutputViewData(activeEntry);
            item.setOutputs(outputdata);

            updateNodePortModes(activeEntry, _connectingPort);
        }


        /// <summary>
        /// Each value input is labelled with its define's display name and paramIndex + 1, so the
        /// first parameter shows as 1. The default value info and the port/value visibility flags
        /// come from the same port.
        /// </summary>
        private InputPortInfo[] getActiveEntryInputViewData(ActiveEntryNode node) {
            List<InputPortInfo> datas = new List<InputPortInfo>();
            foreach (var port in node.getInputPorts<ValueInput>()) {
                var portName = game.lang._p("节点参数名称", port.define.getDisplayName(), port.paramIndex + 1);

                var portInfo = new PortItemInfo(portName, game.editor.getColorByType(port.define.type), port.GetPortType() == PortType.Event);
                var valueInfo = getDefaultValueInfoFromInput(port);
                var showPort = shouldInputPortShowPort(port);
                var showDefaultValue = shouldInputPortShowDefaultValue(port);
                datas.Add(new InputPortInfo(portInfo, valueInfo, showPort, showDefaultValue));
            }


            return datas.ToArray();
        }

        /// <summary>
        /// Each tuple holds the index of the checker's type in _targetCheckerTypes, a one-based
        /// label such as 目标1, and the checker's error tip.
        /// </summary>
        private (int, string, string)[] getActiveEntryTargetCheckerViewData(ActiveEntryNode activeEntry) {
            var checkers = activeEntry.targetCheckerList;
            var datas = new (int, string, string)[checkers.Count];

            for (int i = 0; i < datas.Length; i++) {
                var checker = checkers[i];
                // ValueTuple is a struct, so data is a copy. The element is written back at the
                // end of the loop.
                var data = datas[i];
                data.Item1 = Array.IndexOf(_targetCheckerTypes, checker.targetType);
                // A type not found in _targetCheckerTypes is overwritten on the model checker
                // itself with "Servant", so building view data can change the node. If "Servant"
                // is also absent, the index stays -1.
                if (data.Item1 < 0) {
                    checker.targetType = "Servant";
                    data.Item1 = Array.IndexOf(_targetCheckerTypes, "Servant");
                }

                data.Item2 = string.Format("目标{0}", i + 1);
                data.Item3 = checkers[i].errorTip;

                datas[i] = data;
            }
            return datas;
        }

        /// <summary>
        /// itemIndexes locates an element inside a possibly nested list default value. The buff
        /// editor opens only when that element exists and resolves to a buff define. A port that is
        /// not a ValueInput ends the handler silently.
        /// </summary>
        private async void onClickNodeDefaultValueBuffEditButton(UI.ActionNodeItem item, int index, int[] itemIndexes) {
            var node = getActionNode(item);
            if (!(node.getInputPortAt(index) is ValueInput inputPort))
                return;

            var value = node.getInputDefaultValue(inputPort.name, inputPort.paramIndex);
            if (ListValueHelper.tryGetListElementByIndexes(value, itemIndexes, out object value2)
                && tryGetBuffDefine(value2, out var buffDefine)) {
                await scene.editor.openBuffEditor(buffDefine);
            }
        }

        /// <summary>
        /// The lookup is scoped to curCardPoolId, the pool currently being edited.
        /// </summary>
        private bool tryGetBuffDefine(object value, out GeneratedBuffDefine buffDefine) {
            return game.editor.tryGetBuffDefine(curCardPoolId, value, out buffDefine);
        }

        /// <summary>
        /// Buff defines are refreshed before their input properties are read, so the value input
        /// fields are initialized from the new list.
        /// </summary>
        private void updateEditorBuffs() {
            game.editor.updateBuffDefines();

            var properties = game.editor.getBuffInputProperties();
            _ui.initValueInputFieldProperties(properties);
        }

        private bool validateSingleBuffReferenceValue(object value, out BuffReference newValue, out bool needUpdateBuffs) {
            return game.editor.validateSingleBuffReferenceValue(curCardPoolId, value, out newValue, out needUpdateBuffs);

        }

        // effect properties

        public event System.Action onAddEffectPropertyButtonClicked;
        /// <summary>
        /// Raised by the card edit button of a property field, with the edited effect, the property
        /// name and the list indexes of the clicked element.
        /// </summary>
        public event System.Action<GeneratedEffect, string, int[]> onOpenEffectPropertyCardDefine;

        /// <summary>
        /// createEffectProperty records the add operation. The full property list is then rebuilt
        /// so the new field appears.
        /// </summary>
        public void addEffectProperty(PropertyItemInfo item) {
            createEffectProperty(item.propertyName, item.type, item.value);
            updateEffectProperties();
            addRecordBreakpoint();
        }

        /// <summary>
        /// A name counts as taken only if the effect has it and its value is non-null. A property
        /// holding null is treated as free.
        /// </summary>
        public bool isPropertyNameTaken(string name) {
            if (_effect.hasProp(name) && _effect.getProp(name) != null)
                return true;
            return false;
        }

        /// <summary>
        /// 强制设定一个属性值，自动克隆一份
        /// </summary>
        public void setEffectProp(string name, object value) {
            // The old and new values both go through ListValueHelper.cloneValue before use. The
            // operation record and the effect are then given those results rather than the
            // caller's object.
            var lastValue = _effect.getProp(name);
            lastValue = ListValueHelper.cloneValue(lastValue);
            value = ListValueHelper.cloneValue(value);
            _effect.setProp(name, value);
            addOperationRecord(new ChangeEffectPropertyValueOperation(this, name, lastValue, value));
            updatePropertyItem(name);
        }

        /// <summary>
        /// Refreshes one property field in place instead of rebuilding the whole list. It stops
        /// when GetEffectPropertyItem returns null (null value or a non-custom type) or when no
        /// field exists for the name.
        /// </summary>
        public async void updatePropertyItem(string name) {
            var item = GetEffectPropertyItem(name);
            var proItem = getEffectEntryNodeItem();
            if (item != null) {
                var field = proItem.getEffectPropertyItemField(name);
                if (!field) {
                    return;
                }
                field.updateItem(item);

                // The field is updated from the item first, then its input is filled from the
                // value using the card pool environment. This is awaited, so the method is async
                // void.
                await ValueInputFieldHelper.setInputFieldByValue(field.valueInputField, item.value, getCardPoolEnv(), game);
            }
        }

        /// <summary>
        /// Editing callbacks return early in readonly mode, so no change or record is made.
        /// </summary>
        private void onClickAddEffectPropertyButtonCallback() {
            if (isReadonly)
                return;
            onAddEffectPropertyButtonClicked?.Invoke();
        }

        /// <summary>
        /// The value is cloned here and cloned again inside setEffectProp before it is stored.
        /// </summary>
        private void onEffectPropertyValueChangedCallback(string name, object value) {
            if (isReadonly)
                return;
            value = ListValueHelper.cloneValue(value);
            setEffectProp(name, value);
            addRecordBreakpoint();
        }

        /// <summary>
        /// Dispatches by the button pressed in a value field. Button kinds not listed here are
        /// ignored.
        /// </summary>
        private void onClickEffectPropertyButtonCallback(string name, int[] itemIndexs, ValueInputFieldButton button) {
            switch (button) {
                case ValueInputFieldButton.CardButton:
                    onClickEffectPropertyCardButtonCallback(name, itemIndexs);
                    break;
                case ValueInputFieldButton.CardEditButton:
                    onClickEffectPropertyCardEditButtonCallback(name, itemIndexs);
                    break;
                case ValueInputFieldButton.BuffEditButton:
                    onClickEffectPropertyBuffEditButtonCallback(name, itemIndexs);
                    break;
                case ValueInputFieldButton.CardPoolButton:
                    onClickEffectPropertyCardPoolButtonCallback(name, itemIndexs);
                    break;
            }
        }

        /// <summary>
        /// The picker normally opens on the current pool. If the clicked element is a
        /// DefineReference with a non-zero defineId, it opens on that reference's pool instead. The
        /// name and indexes are stored after the panel call, for selectCardForEffectProperty to
        /// read.
        /// </summary>
        private async void onClickEffectPropertyCardButtonCallback(string name, int[] itemIndexs) {
            if (isReadonly)
                return;
            var value = _effect.getProp(name);
            if (value == null)
                return;

            var cardPoolId = curCardPoolId;
            if (ListValueHelper.tryGetListElementByIndexes(value, itemIndexs, out DefineReference defRef) 
                && defRef.defineId != 0) {
                cardPoolId = defRef.cardPoolId;
            }

            await displayCardSelectPanel(cardPoolId);
            _curCardSeekingEffectPropName = name;
            _curCardSeekingEffectPropIndexes = itemIndexs;
        }

        /// <summary>
        /// The select source carries this controller, the property name and the element indexes, so
        /// the chosen pool can be written to the right list element. A property with a null value
        /// opens nothing.
        /// </summary>
        private async void onClickEffectPropertyCardPoolButtonCallback(string name, int[] itemIndexes) {
            if (isReadonly)
                return;
            if (_effect.getProp(name) == null)
                return;

            var source = new CardPoolSelectSourceEffectProperty(this, getCardPoolEnv()) {
                title = game.lang._("选择卡池"),
                propName = name,
                propIndexes = itemIndexes,
            };
            
            await scene.displayCardPoolSingleSelectPanel(source);
        }

        /// <summary>
        /// Only raises onOpenEffectPropertyCardDefine. Opening the card define is left to its
        /// subscribers.
        /// </summary>
        private void onClickEffectPropertyCardEditButtonCallback(string name, int[] itemIndexs) {
            onOpenEffectPropertyCardDefine?.Invoke(_effect, name, itemIndexs);
        }

        /// <summary>
        /// Same flow as the node default-value buff button, but it reads the value from the effect
        /// property instead of a node input.
        /// </summary>
        private async void onClickEffectPropertyBuffEditButtonCallback(string name, int[] itemIndexs) {
            var value = _effect.getProp(name);

            if (ListValueHelper.tryGetListElementByIndexes(value, itemIndexs, out object value2)
                && tryGetBuffDefine(value2, out var buffDefine)) {
                await scene.editor.openBuffEditor(buffDefine);
            }
        }

        /// <summary>
        /// The property item is built before removeProp, while the value still exists, so the
        /// remove operation holds what is needed to add it back.
        /// </summary>
        private void onDeleteEffectPropertyCallback(string name) {
            if (isReadonly)
                return;
            var item = GetEffectPropertyItem(name);
            _effect.removeProp(name);
            addOperationRecord(new RemoveEffectPropertyOperation(this, item));
            updateEffectProperties();
            addRecordBreakpoint();
        }

        /// <summary>
        /// Finds the entry node for each of the four generated effect kinds it checks. Any other
        /// effect type, or a null entry node, returns null, and callers then skip the UI update.
        /// </summary>
        private ActionNodeItem getEffectEntryNodeItem() {
            Node entryNode = null;
            if (_effect is GeneratedActiveEffect activeEffect) {
                entryNode = activeEffect.entryNode;
            } else if (_effect is GeneratedAura aura) {
                entryNode = aura.entryNode;
            } else if(_effect is GeneratedEventEffect gee) {
                entryNode = gee.entryNode;
            } else if (_effect is GeneratedPassiveEffect gpe) {
                entryNode = gpe.entryNode;
            }

            if (entryNode == null)
                return null;
            return getActionNodeItem(entryNode);
        }

        /// <summary>
        /// Fields are paired with property infos by index. If a field is missing, the loop ends, so
        /// the later fields are left unfilled. Each value is awaited in turn, so fields fill one by
        /// one.
        /// </summary>
        private async void updateEffectProperties() {
            var itemInfos = GetEffectPropItems();
            var item = getEffectEntryNodeItem();
            if (item != null) {
                item.updateEffectProperties(itemInfos);
                var fields = item.getEffectPropertyItemFields();
                var env = getCardPoolEnv();
                for (int i = 0; i < itemInfos.Length; i++) {
                    var field = fields[i];
                    var info = itemInfos[i];
                    if (!field) {
                        return;
                    }
                    await ValueInputFieldHelper.setInputFieldByValue(field.valueInputField, info.value, env, game);
                }
            }
        }

        /// <summary>
        /// Keeps the order of getPropNames. Names whose item is rejected by GetEffectPropertyItem
        /// are dropped, so the result can be shorter than the name list.
        /// </summary>
        private PropertyItemInfo[] GetEffectPropItems() {
            var propNames = _effect.getPropNames();
            List<PropertyItemInfo> datas = new List<PropertyItemInfo>();
            foreach (var propName in propNames) {
                var data = GetEffectPropertyItem(propName);
                if (data != null) {
                    datas.Add(data);
                }
            }
            return datas.ToArray();
        }

        /// <summary>
        /// Returns null for a null value, for a runtime type with no NodeValueType, and for types
        /// EditorManager does not treat as custom properties. The value is cloned so the returned
        /// item does not share the instance stored on the effect.
        /// </summary>
        private PropertyItemInfo GetEffectPropertyItem(string name) {
            var value = _effect.getProp(name);
            if (value == null)
                return null;
            value = ListValueHelper.cloneValue(value);
            if (!NodeValueTypeHelper.tryGetValueTypeByType(value.GetType(), out var type) || !EditorManager.isTypeCustomProp(type.type))
                return null;

            return new PropertyItemInfo(name, type) { value = value };
        }

        /// <summary>
        /// 用于设定该effect是否具有name属性。
        /// 当value为null时会添加属性，并赋予默认值
        /// 当value不为null时会添加属性，并赋予给定的值
        /// </summary>
        private void createEffectProperty(string name, NodeValueType type, object value) {
            if (value == null) {
                value = NodeValueTypeHelper.getDefaultValue(type);
            }

            _effect.setProp(name, value);

            // The record gets the value actually stored, including a generated default, so undo
            // and redo use the same value.
            addOperationRecord(new AddEffectPropertyOperation(this, name, type, value));
        }

        /// <summary>
        /// The card reference replaces the list element found by the stored indexes.
        /// replaceListElementByIndexes returns a new list value, and the property is set and
        /// recorded only when the replacement succeeds.
        /// </summary>
        void selectCardForEffectProperty(CardDefine cardDefine) {
            var cardRef = cardDefine.getDefineRef();
            var name = _curCardSeekingEffectPropName;
            var indexes = _curCardSeekingEffectPropIndexes;
            if (ListValueHelper.replaceListElementByIndexes(_effect.getProp(name), indexes, cardRef, out var newList)) {
                setEffectProp(name, newList);
                addRecordBreakpoint();
            }
        }

        /// <summary>
        /// A null pool reference means nothing was chosen, so no change is made. The pool id is
        /// stored as a CardPoolIDProxy element.
        /// </summary>
        private void selectCardPoolForEffectProperty(string propName, int[] itemIndexes, CardPoolReference cardPoolRef) {
            if (cardPoolRef == null) return;
            if (ListValueHelper.replaceListElementByIndexes(_effect.getProp(propName), itemIndexes, new CardPoolIDProxy(cardPoolRef.cardPoolId), out var value)) {
                setEffectProp(propName, value);
                addRecordBreakpoint();
            }
        }

        // Editting node preview methods
        public void showPreviewNode(NodeDefine define) {
            // _nodeSnapped doubles as a "preview already built" flag. While it is true, repeated
            // calls do not rebuild the preview. hidePreviewNode, or a drag step without a snap
            // target, clears it.
            if (!_nodeSnapped) {
                _nodeSnapped = true;
                if (define.actionDefine != null) {
                    var inputs = define.actionDefine.inputDefines.Count();
                    var inputData = new InputPortInfo[inputs];
                    for (int i = 0; i < inputs; i++) {
                        var portDefine = define.actionDefine.inputDefines.ElementAtOrDefault(i);
                        var color = game.editor.getColorByType(portDefine?.type);
                        var name = translatePortName(portDefine);
                        var portInfo = new PortItemInfo(name, color, portDefine != null && portDefine.GetPortType() == PortType.Event);
                        var valueInfo = getValueInfoFromPortDefine(portDefine);
                        // Constant ports show an inline value, and others show a connection target
                        // instead. A null portDefine shows neither.
                        var showTarget = portDefine?.isConst == false;
                        var showValue = portDefine?.isConst == true;
                        inputData[i] = new InputPortInfo(portInfo, valueInfo, showTarget, showValue);
                    }

                    var outputs = define.actionDefine.outputDefines.Count();
                    var outputData = new PortItemInfo[outputs];
                    for (int i = 0; i < outputs; i++) {
                        var portDefine = define.actionDefine.outputDefines.ElementAtOrDefault(i);
                        var color = game.editor.getColorByType(portDefine?.type);
                        var name = translatePortName(portDefine);
                        var portInfo = new PortItemInfo(name, color, portDefine != null && portDefine.GetPortType() == PortType.Event);
                        outputData[i] = portInfo;
                    }

                    // -1 tells the preview that the node has no document to open.
                    var defineId = CanNodeDefineOpenDocument(define) ? define.actionDefine.defineId : -1;

                    var canAddEffect = game.anims.canActionAddEffect(new ActionReference(define.actionDefine.cardPoolId, define.actionDefine.defineId));

                    var localName = getNodeDefineName(define);
                    _ui.setPreviewNode(localName, inputData, outputData, define.actionDefine.obsoleteMsg, defineId, canAddEffect);
                } else if (define.isEventEntry()) {
                    var eventDefine = define.eventDefine;
                    var color1 = game.editor.getColorByType(typeof(bool));
                    var color2 = game.editor.getColorByType(typeof(Array));
                    var inputData = new InputPortInfo[] {
                        new InputPortInfo(new PortItemInfo(game.lang._("触发条件"),color1, false), new ActionNodeValueInfo("触发条件", new NodeValueType(ActionNodeValueType.boolean), true), true, false),
                        new InputPortInfo(new PortItemInfo(game.lang._("标签列表"),color2, false), new ActionNodeValueInfo("tags", new NodeValueType(ActionNodeValueType.effectTagCollection), null), false, true),
                        new InputPortInfo(new PortItemInfo(game.lang._("生效区域"),color2, false), new ActionNodeValueInfo("pileList", new NodeValueType(ActionNodeValueType.pileNameRange), null), false, true)
                    };

                    var varInfos = eventDefine.getVariableInfos(define.eventTriggerType);
                    var outputCount = varInfos.Length;

                    // Output 0 is the unnamed event output that continues the flow. Each event
                    // variable for the trigger type follows at index 1 + i, so three variables
                    // give four outputs.
                    var outputData = new PortItemInfo[1 + outputCount];
                    var color3 = game.editor.getColorByType(typeof(ActionNode));
                    outputData[0] = new PortItemInfo(string.Empty, color3, true);
                    for (int i = 0; i < outputCount; i++) {
                        var varInfo = varInfos[i];
                        var color4 = game.editor.getColorByType(varInfo?.type);
                        var name = translateEventVarName(varInfo?.name ?? string.Empty);
                        var portInfo = new PortItemInfo(name, color4, false);
                        outputData[1 + i] = portInfo;
                    }

                    var localName = getNodeDefineName(define);
                    _ui.setPreviewEventNode(localName, inputData, outputData);
                }
            }
        }

        public void hidePreviewNode() {
            _nodeSnapped = false;
            _ui.hidePreviewNode();
            _ui.disconnectPreviewPorts();
        }

        /// <summary>
        /// Builds the preview from an existing node, taking its view data from the node's current
        /// ports. Only action nodes get a document id. Active, event and passive entries and action
        /// nodes may allow adding effects, while aura, input and output nodes never do. obsoleteMsg
        /// is always null here.
        /// </summary>
        public void showPreviewNodeByNode(Node node) {
            if (!_nodeSnapped) {
                _nodeSnapped = true;

                var inputs = getNodeInputViewData(node);
                var outputs = getNodeOutputViewData(node);

                string name = null;
                int defineId = -1;
                bool canAddEffect = false;
                string obsoleteMsg = null;

                if (node is ActiveEntryNode) {
                    name = game.lang._(EDITOR_NODE_NAME_ACTIVE_ENTRY_NODE);
                    canAddEffect = true;
                } else if (node is EventEntryNode ee) {
                    var triggerTime = ee.triggerTime;
                    name = game.eventManager.translateEventTriggerTimeNameForEditor(triggerTime);
                    canAddEffect = true;
                } else if (node is PassiveEntryNode) {
                    name = game.lang._(EDITOR_NODE_NAME_PASSIVE_ENTRY_NODE);
                    canAddEffect = true;
                } else if (node is AuraEntryNode) {
                    name = game.lang._(EDITOR_NODE_NAME_AURA_ENTRY_NODE);
                } else if (node is GeneratedActionEntryNode) {
                    name = game.lang._("输入节点");
                } else if (node is GeneratedActionReturnNode) {
                    name = game.lang._("输出节点");
                } else if (node is ActionNode actionNode) {
                    var define = actionNode.define;
                    name = translateActionName(define);
                    defineId = CanNodeOpenDocument(actionNode) ? actionNode.defineRef.defineId : -1;
                    canAddEffect = game.anims.canActionAddEffect(actionNode.defineRef);
                }

                _ui.setPreviewNode(name, inputs, outputs, obsoleteMsg, defineId, canAddEffect);
            }
        }

        /// <summary>
        /// The drop position is treated as the preview's center. Example: position (100, 50) with
        /// size (40, 20) gives a rect from (80, 40), 40 wide and 20 high, which is used to search
        /// for snap targets.
        /// </summary>
        public void dragNodeItemToGraph(NodeDefine nodeDefine, Vector2 position) {
            var previewSize = _ui.getPreviewNodeSize();
            // find snaps if needed
            NodeSnapTarget target = null;
            if (config.Config.NodeSnap) {
                var area = new Rect(position - previewSize * 0.5f, previewSize);
                var snapTargets = findNodeSnapTargets(area, nodeDefine);
                target = getNodeSnapResult(position, area, snapTargets);
            }

            // show preview
            showPreviewNode(nodeDefine);

            // move preview
            Vector2 endPos = position;
            // With a snap target, the preview jumps to the target's position and draws the pending
            // connection. Without one, _nodeSnapped is cleared, so the preview set by
            // showPreviewNode does not count as snapped and is rebuilt on the next call.
            if (target != null) {
                endPos = target.position;
                setNodeSnapConnections(target);
                _currentNodeSnapTarget = target;
            } else {
                _nodeSnapped = false;
                _ui.disconnectPreviewPorts();
                _currentNodeSnapTarget = null;
            }
            _ui.setPreviewNodePosition(endPos);
        }

        /// <summary>
        /// While snapped, the preview's snapped position replaces the raw drop position.
        /// </summary>
        public Vector2 getNodeSnapPreviewPosition(Vector2 input) {
            if (_nodeSnapped) {
                return _ui.getPreviewNodePosition();
            }
            return input;
        }

        public bool isNodeSnapped() {
            return _nodeSnapped;
        }

        /// <summary>
        /// Links the placed node using the stored snap target. If toOutput is set, the target's
        /// output at targetIndex feeds the new node's input at sourceIndex. Otherwise the new
        /// node's output at sourceIndex feeds the target's input at targetIndex. The output port is
        /// always passed first.
        /// </summary>
        public void connectSnapConnections(Node node) {
            if (_nodeSnapped) {
                if (_currentNodeSnapTarget != null) {
                    var target = _currentNodeSnapTarget;
                    if (target.target != null) {
                        var connection = target.getConnection();
                        var item = target.target.item;
                        var node2 = getActionNode(item);
                        TouhouCardEngine.Interfaces.IPort port1, port2;
                        if (connection.toOutput) {
                            var port = node2.getOutputPortAt(connection.targetIndex);
                            port1 = port;
                            port2 = node.getInputPortAt(connection.sourceIndex);
                        } else {
                            var port = node.getOutputPortAt(connection.sourceIndex);
                            port1 = port;
                            port2 = node2.getInputPortAt(connection.targetIndex);
                        }
                        connectPorts(port1, port2);
                    }
                }
            }
        }

        /// <summary>
        /// Previous preview links are cleared first, so at most one pending snap connection is
        /// shown.
        /// </summary>
        private void setNodeSnapConnections(NodeSnapTarget result) {
            _ui.disconnectPreviewPorts();
            if (result.target != null) {
                var connection = result.getConnection();
                var item = result.target.item;
                var targetIndex = connection.targetIndex;

                _ui.connectPreviewPorts(item, targetIndex, connection.sourceIndex, connection.toOutput);
            }
        }

        /// <summary>
        /// Unlike a new node drag, the search uses the node item's own rect, and its rect position
        /// is passed as the reference point. With no snap target, the preview is hidden and the
        /// snap state is cleared.
        /// </summary>
        private void moveExistingNodeItem(ActionNodeItem item) {
            NodeSnapTarget snapTarget = null;
            var actionNode = getActionNode(item);
            if (config.Config.NodeSnap) {
                var nodeRect = item.getNodeItemRect();

                var snapTargets = findNodeSnapTargets(actionNode);
                snapTarget = getNodeSnapResult(nodeRect.position, nodeRect, snapTargets);
            }

            // move preview
            if (snapTarget != null) {
                var endPos = snapTarget.position;
                showPreviewNodeByNode(actionNode);
                setNodeSnapConnections(snapTarget);
                _currentNodeSnapTarget = snapTarget;
                _ui.setPreviewNodePosition(endPos);
            } else {
                _nodeSnapped = false;
                _ui.disconnectPreviewPorts();
                _currentNodeSnapTarget = null;
                this.hidePreviewNode();
            }
        }

        /// <summary>
        /// Overload for nodes not yet in the graph. Only the define's input and output port defines
        /// are passed, and the remaining arguments are null.
        /// </summary>
        private List<NodeSnapTarget> findNodeSnapTargets(Rect previewRect, NodeDefine nodeDefine) {
            var inputs = nodeDefine.getInputDefines().ToArray();
            var outputs = nodeDefine.getOutputDefines();
            return findNodeSnapTargets(previewRect, inputs, outputs, null, null, null);
		}
	}
}
