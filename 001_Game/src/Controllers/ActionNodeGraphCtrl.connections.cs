/*
 * Builds and maintains the editor view of an action node graph: it creates a UI item for each kind
 * of graph node, keeps the graph's connections and the drawn lines between node items in step, and
 * repaints port knobs as connected, highlighted or unconnected. Nodes and their UI items live in
 * two parallel lists, _actionNodeList and _actionNodeItemList, which must stay aligned index by
 * index, because every lookup between a node and its item goes through that shared index.
 * Connecting and disconnecting first change the graph, then redraw the line, refresh the affected
 * ports and input fields, and add an operation record. connectPorts4UI only draws connections that
 * already exist in the graph and records nothing.
 */
using BJSYGameCore.UI;
using Game;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using UI;
using UnityEngine;

namespace Controllers
{
    /// <summary>
    /// 动作节点图表控制器
    /// </summary>
    partial class ActionNodeGraphCtrl : GameObjectCtrl<MainSceneCtrl>, IUICtrl
    {
        // 创建单个动作节点
        private async Task<ActionNodeItem> createNodeUI4ActionNode(ActionNode actionNode)
        {
            // When the node's action definition can be resolved, the item gets its real ports,
            // name and obsolete message; otherwise it gets a placeholder.
            ActionNodeItem actionNodeItem;
            if (getActionDefine(actionNode.defineRef) != null)
            {
                // A document id of -1 means the node offers no document link.
                int actionDefineId = (CanNodeOpenDocument(actionNode) ? actionNode.defineRef.defineId : -1);
                var createEffct = game.anims.canActionAddEffect(actionNode.defineRef);
                var inputPortsInfo = getNodeInputViewData(actionNode);
                var outputPortsInfo = getNodeOutputViewData(actionNode);
                actionNodeItem = _ui.createActionNode(actionNode.posX, actionNode.posY, getActionNodeName(actionNode), inputPortsInfo, outputPortsInfo, getActionNodeObsoleteMsg(actionNode), actionDefineId, createEffct);

                var inputPorts = actionNode.inputPorts;
                // Card and card pool defaults are shown as references, so after the item exists
                // each input of those types has its display filled in asynchronously; other value
                // types need no extra step here.
                for (int count = inputPorts.Count(), inputPortIndex = 0; inputPortIndex < count; inputPortIndex++)
                {
                    var inputPort = actionNode.getInputPortAt(inputPortIndex);
                    var info = getDefaultValueInfoFromInput(inputPort);
                    var inputPortName = inputPort.name;
                    // Control inputs have no parameter index, so -1 is passed for them.
                    var inputParamIndex = (inputPort as ValueInput)?.paramIndex ?? -1;
                    var inputPortDefaultValue = actionNode.getInputDefaultValue(inputPortName, inputParamIndex);
                    if (info.type.type == ActionNodeValueType.cardReference)
                    {
                        await updateCardDefineDefaultValue(actionNodeItem, inputPortIndex, inputPortDefaultValue);
                    }
                    else if (info.type.type == ActionNodeValueType.cardPoolReference)
                    {
                        await updateCardPoolRefDefaultValue(actionNodeItem, inputPortIndex, inputPortDefaultValue);
                    }
                }
            }
            else
            {
                // The placeholder uses one control-typed port info for both sides: a hidden input
                // and a visible output, so an unknown action still appears in the graph with its
                // control flow port.
                var fakeOutputPort = new PortItemInfo(string.Empty, game.editor.getColorByType(typeof(ActionNode)), isControl: true);
                InputPortInfo[] fakeInputPortsInfo = {
                    new InputPortInfo(fakeOutputPort, default(ActionNodeValueInfo), showPort: false, false)
                };
                PortItemInfo[] fakeOutputPortsInfo = { fakeOutputPort };
                // The label is the translated "unknown node" text. No obsolete message is passed,
                // so the item gets the defaults for the document id and the effect flag.
                actionNodeItem = _ui.createActionNode(actionNode.posX, actionNode.posY, game.langManager.getString("未知节点"), fakeInputPortsInfo, fakeOutputPortsInfo, null);
            }
            afterCreateNodeItem(actionNode, actionNodeItem);
            return actionNodeItem;
        }

        // 创建单个事件条目
        private ActionNodeItem createNodeUI4ActiveEntryNode(ActiveEntryNode activeEntry)
        {
            // Unlike the other entry nodes, the active entry item also carries the translated
            // target checker type names and this entry's current checkers.
            var entryNodeName = game.lang._(EDITOR_NODE_NAME_ACTIVE_ENTRY_NODE);
            var targetCheckerTypeNames = getTranslatedTargetCheckerTypes();
            var targetCheckers = getActiveEntryTargetCheckerViewData(activeEntry);
            var inputPortsInfo = getNodeInputViewData(activeEntry);
            var outputPortsInfo = getNodeOutputViewData(activeEntry);
            var actionNodeItem = _ui.createActiveEntryNode(
                activeEntry.posX,
                activeEntry.posY,
                entryNodeName,
                inputPortsInfo,
                targetCheckerTypeNames,
                targetCheckers,
                outputPortsInfo
            );
            // The effect tag field lists the translated tag names next to the tag values, looked
            // up with an empty translation context.
            var fieldProp = ValueInputFieldProperties.effectTag(_activeEffectTagNames.Select(n => game.lang._p("", n)).ToArray(), _activeEffectTags);
            actionNodeItem.initNodeInputFields(fieldProp);
            afterCreateNodeItem(activeEntry, actionNodeItem);
            return actionNodeItem;
        }

        // 创建节点图被动事件条目
        private ActionNodeItem createNodeUI4PassiveEntryNode(PassiveEntryNode passiveEntry)
        {
            string entryNodeName;
            // Event entries are named after their trigger time; any other passive entry gets the
            // generic passive entry name.
            if (passiveEntry is EventEntryNode eventEntry)
            {
                var triggerTime = eventEntry.triggerTime;
                entryNodeName = game.eventManager.translateEventTriggerTimeNameForEditor(triggerTime);
            }
            else
            {
                entryNodeName = game.lang._(EDITOR_NODE_NAME_PASSIVE_ENTRY_NODE);
            }
            var inputPortsInfo = getNodeInputViewData(passiveEntry);
            var outputPortsInfo = getNodeOutputViewData(passiveEntry);
            // The entry has no obsolete message and no document (-1), and the effect flag is set
            // to true.
            var actionNodeItem = _ui.createActionNode(passiveEntry.posX, passiveEntry.posY, entryNodeName, inputPortsInfo, outputPortsInfo, null, -1, true);

            var fieldProp = ValueInputFieldProperties.effectTag(_passiveEffectTagNames.Select(n => game.lang._p("", n)).ToArray(), _passiveEffectTags);
            actionNodeItem.initNodeInputFields(fieldProp);
            // Passive entries and aura entries use the event entry look; event rule and game rule
            // entries switch to the action node look instead.
            actionNodeItem.switchToEventEntryNode();
            afterCreateNodeItem(passiveEntry, actionNodeItem);
            return actionNodeItem;
        }
        /// <summary>
        /// Creates the UI item for the entry node of a generated action, labelled with the
        /// translated "input node" text.
        /// </summary>
        private ActionNodeItem createNodeUI4GeneratedActionEntryNode(GeneratedActionEntryNode genEntry)
        {
            var entryNodeName = game.lang._("输入节点");
            var inputPortsInfo = getNodeInputViewData(genEntry);
            var outputPortsInfo = getNodeOutputViewData(genEntry);
            var actionNodeItem = _ui.createActionNode(genEntry.posX, genEntry.posY, entryNodeName, inputPortsInfo, outputPortsInfo, null);
            afterCreateNodeItem(genEntry, actionNodeItem);
            return actionNodeItem;
        }
        /// <summary>
        /// Creates the UI item for the return node of a generated action, labelled with the
        /// translated "output node" text.
        /// </summary>
        private ActionNodeItem createNodeUI4GeneratedActionReturnNode(GeneratedActionReturnNode genReturn)
        {
            var entryNodeName = game.lang._("输出节点");
            var inputPortsInfo = getNodeInputViewData(genReturn);
            var outputPortsInfo = getNodeOutputViewData(genReturn);
            var actionNodeItem = _ui.createActionNode(genReturn.posX, genReturn.posY, entryNodeName, inputPortsInfo, outputPortsInfo, null);
            afterCreateNodeItem(genReturn, actionNodeItem);
            return actionNodeItem;
        }
        /// <summary>
        /// Creates the UI item for an aura entry, labelled with the translated aura entry name and
        /// shown in the event entry look.
        /// </summary>
        private ActionNodeItem createNodeUI4AuraEntryNode(AuraEntryNode auraEntry)
        {
            var entryNodeName = EDITOR_NODE_NAME_AURA_ENTRY_NODE;
            entryNodeName = game.lang._(entryNodeName);
            var inputPortsInfo = getNodeInputViewData(auraEntry);
            var outputPortsInfo = getNodeOutputViewData(auraEntry);
            var actionNodeItem = _ui.createActionNode(auraEntry.posX, auraEntry.posY, entryNodeName, inputPortsInfo, outputPortsInfo, null);
            actionNodeItem.switchToEventEntryNode();
            afterCreateNodeItem(auraEntry, actionNodeItem);
            return actionNodeItem;
        }

        /// <summary>
        /// Creates the UI item for an event rule entry, named after its translated trigger time and
        /// shown in the action node look.
        /// </summary>
        private ActionNodeItem createNodeUI4EventRuleEntryNode(EventRuleEntryNode eventEntry)
        {
            var triggerTime = eventEntry.triggerTime;
            var entryNodeName = game.eventManager.translateEventTriggerTimeNameForEditor(triggerTime);
            var inputPortsInfo = getNodeInputViewData(eventEntry);
            var outputPortsInfo = getNodeOutputViewData(eventEntry);
            var actionNodeItem = _ui.createActionNode(eventEntry.posX, eventEntry.posY, entryNodeName, inputPortsInfo, outputPortsInfo, null);
            actionNodeItem.switchToActionNode();
            afterCreateNodeItem(eventEntry, actionNodeItem);
            return actionNodeItem;
        }
        /// <summary>
        /// Creates the UI item for a game rule entry, named by the editor name of its logic type.
        /// </summary>
        private ActionNodeItem createNodeUI4GameRuleEntryNode(GameRuleEntryNode entry)
        {
            var logicType = entry.logicType;
            var entryNodeName = game.editor.getRuleLogicTypeEditorName(logicType);

            var inputPortsInfo = getNodeInputViewData(entry);
            var outputPortsInfo = getNodeOutputViewData(entry);
            var actionNodeItem = _ui.createActionNode(entry.posX, entry.posY, entryNodeName, inputPortsInfo, outputPortsInfo, null);
            actionNodeItem.switchToActionNode();
            afterCreateNodeItem(entry, actionNodeItem);
            return actionNodeItem;
        }
        /// <summary>
        /// Final step shared by every node creator. It appends the item, so the node must already
        /// hold the matching position in _actionNodeList; it then refreshes the input fields and
        /// paints the knobs against any port that is currently being dragged.
        /// </summary>
        private void afterCreateNodeItem(Node node, ActionNodeItem actionNodeItem)
        {
            _actionNodeItemList.Add(actionNodeItem);
            updateUINodeItemInputPorts(node);
            updateNodePortModes(node, _connectingPort);
        }
        // 移除动作节点
        private void removeActionNode(Node node)
        {
            // The index is taken before anything is removed, so both lists can then be cut at the
            // same position.
            int actionNodeIndex = _actionNodeList.IndexOf(node);
            // The item is fetched now because the lookup no longer works once the node has left
            // the list.
            ActionNodeItem actionNodeItem = getActionNodeItem(node);
            //断开所有连接
            disconnectNodeAll(node);
            // Disconnecting has to come before the list removal, because disconnect looks up the
            // items of both ends through the lists.
            _ui.deselectNode(actionNodeItem);
            //删除节点
            _actionNodeList.RemoveAt(actionNodeIndex);
            _actionNodeItemList.RemoveAt(actionNodeIndex);
            // The delete record is added after the node's own disconnect records, and the UI item
            // is destroyed last, after the record is made.
            graph.removeNode(node);
            //添加操作记录
            addOperationRecord(new DeleteNodeOperation(this, node));
            //删除UI节点
            _ui.removeNode(actionNodeItem);
        }

        // 动作节点节点索引
        private ActionNodeItem getActionNodeItem(Node actionNode)
        {
            // The node must be in _actionNodeList. If it is not, IndexOf returns -1 and the list
            // indexer throws instead of returning null.
            int actionNodeIndex = _actionNodeList.IndexOf(actionNode);
            return _actionNodeItemList[actionNodeIndex];
        }

        /// <summary>
        /// Matches by node id rather than by reference, and bounds-checks the index, so a node
        /// missing from either list yields false instead of throwing.
        /// </summary>
        private bool tryGetActionNodeItem(ActionNode actionNode, out ActionNodeItem actionNodeItem)
        {
            var index = _actionNodeList.FindIndex(a => a.id == actionNode.id);
            if (index < 0 || index >= _actionNodeItemList.Count)
            {
                actionNodeItem = null;
                return false;
            }
            actionNodeItem = _actionNodeItemList[index];
            return true;
        }

        // 动作节点图表节点索引
        private Node getActionNode(ActionNodeItem actionNodeItem)
        {
            // Reverse lookup through the same shared index. The item must be in
            // _actionNodeItemList.
            int actionNodeIndex = _actionNodeItemList.IndexOf(actionNodeItem);
            return _actionNodeList[actionNodeIndex];
        }
        /// <summary>
        /// Returns null when no node has that id, because List.Find returns the default on no
        /// match; null slots in the list are skipped.
        /// </summary>
        private Node getActionNode(int actionNodeId)
        {
            return _actionNodeList.Find(a => a != null && a.id == actionNodeId);
        }

        // 获取动作节点名称
        private string getActionNodeName(ActionNode actionNode)
        {
            // A missing definition is not an error here: it logs a warning and falls back to the
            // translated unknown node name.
            ActionDefine def = getActionDefine(actionNode.defineRef);
            if (def == null)
            {
                Debug.LogWarning($"没有找到动作{actionNode.defineRef}对应的名称");
                return translateActionName("未知节点");
            }
            return translateActionName(def);
        }
        // 获取动作节点过时消息
        private string getActionNodeObsoleteMsg(ActionNode actionNode)
        {
            // The definition must exist, because it is dereferenced without a check;
            // createNodeUI4ActionNode calls this only after confirming that. A null message means
            // the node is not obsolete, an empty one is passed through untranslated, and any other
            // text is translated.
            ActionDefine def = getActionDefine(actionNode.defineRef);
            if (def.obsoleteMsg == null) return null;
            if (def.obsoleteMsg == "") return "";
            return game.lang._(def.obsoleteMsg);
        }
        // 选择卡牌为节点卡牌属性
        private void selectCardForNodeInputDefaultValue(CardDefine cardDefine)
        {
            // Reads the edit target from the _curEditNode* fields, which must be set before the
            // card picker returns; with no node being edited the pick is ignored.
            if (_curEditNode == null)
            {
                return;
            }
            var cardDefRef = cardDefine.getDefineRef();
            var name = _curEditNodeInputDefaultValueName;
            var paramIndex = _curEditNodeInputDefaultValueParamIndex;
            var itemIndexes = _curEditNodeInputDefaultValueItemIndexes;
            var value = _curEditNode.getInputDefaultValue(name, paramIndex);
            object newValue;
            // The default value may be a list, possibly nested, and itemIndexes is the path to the
            // element to replace. The node is changed, refreshed and given a record breakpoint
            // only when the replacement succeeds.
            if (ListValueHelper.replaceListElementByIndexes(value, itemIndexes, cardDefRef, out newValue))
            {
                setNodeDefaultValue(_curEditNode, name, paramIndex, newValue);
                updateUINodeItemInputPorts(_curEditNode);
                addRecordBreakpoint();
            }
        }
        /// <summary>
        /// The card pool version of the card picker callback. Here the target node, input and item
        /// path come in as parameters instead of from fields, and a null node or pool reference is
        /// ignored.
        /// </summary>
        private void selectCardPoolForNodeInputDefaultValue(Node node, string name, int paramIndex, int[] itemIndexes, CardPoolReference poolRef)
        {
            if (node == null || poolRef == null)
            {
                return;
            }
            var value = node.getInputDefaultValue(name, paramIndex);
            object newValue;
            // The pool is stored as a CardPoolIDProxy built from its id, not as the reference
            // object itself.
            if (ListValueHelper.replaceListElementByIndexes(value, itemIndexes, new CardPoolIDProxy(poolRef.cardPoolId), out newValue))
            {
                setNodeDefaultValue(node, name, paramIndex, newValue);
                updateUINodeItemInputPorts(node);
                addRecordBreakpoint();
            }
        }
        /// <summary>
        /// Rebuilds the ports of nodes whose port set comes from a definition: it re-applies the
        /// current definition and calls Define. Any node type not listed below is left untouched.
        /// </summary>
        private void updateNodeWithVariablePorts(Node node)
        {
            if (node is ActionNode actionNode)
            {
                var actionDefine = getActionDefine(actionNode.defineRef);
                if (actionDefine is GeneratedActionDefine genActDef)
                {
                    // The freshly looked-up definition of the generated action is assigned before
                    // Define, so the ports follow the latest version of that definition.
                    actionNode.define = genActDef;
                    actionNode.Define();
                }
            }
            else if (node is EventEntryNode eventEntry)
            {
                // Event entries and event rule entries resolve their event definition from the
                // trigger time's reference and pass the trigger type with it, so the ports match
                // that event.
                var info = eventEntry.triggerTime;
                var eventRef = info.defineRef;
                var eventDefine = getEventDefine(eventRef, true);
                eventEntry.setEventDefine(eventDefine, info.type);
                eventEntry.Define();
            }
            else if (node is GameRuleEntryNode gameRuleEntry)
            {
                gameRuleEntry.Define();
            }
            else if (node is EventRuleEntryNode eventRuleEntry)
            {
                var info = eventRuleEntry.triggerTime;
                var eventRef = info.defineRef;
                var eventDefine = getEventDefine(eventRef, true);
                eventRuleEntry.setEventDefine(eventDefine, info.type);
                eventRuleEntry.Define();
            }
        }

        // 连接数值端口
        private void connectValuePorts(ValueOutput outputPort, ValueInput inputPort)
        {
            // The names are crossed over: actionNodeItem is the output side's item and
            // outputActionNodeItem is the input side's item. Both nodes must be in the node list.
            ActionNodeItem actionNodeItem = getActionNodeItem(outputPort.node);
            ActionNodeItem outputActionNodeItem = getActionNodeItem(inputPort.node);
            int outputPortIndex = outputPort.GetPortIndex();
            int inputPortIndex = inputPort.GetPortIndex();
            //已经连接则返回
            if (graph.isConnected(outputPort, inputPort))
            {
                return;
            }
            //断开输入端口已有的连接
            var beforeOutputPort = inputPort.getConnectedOutputPort();
            // A value input takes at most one source. An existing source is first cut in the graph
            // and its line removed; no disconnect record is added for it here.
            if (beforeOutputPort != null)
            {
                graph.disconnect(inputPort, beforeOutputPort);
                var beforeOutputActionNodeItem = getActionNodeItem(beforeOutputPort.node);
                var beforeOutPortIndex = beforeOutputPort.GetPortIndex();
                _ui.unconnectNode(beforeOutputActionNodeItem, beforeOutPortIndex, outputActionNodeItem, inputPortIndex);
            }
            graph.connect(outputPort, inputPort);
            //添加连接记录
            addOperationRecord(new ConnectOperation(this, outputPort.node, outputPort.name, inputPort.node, inputPort.name, inputPort.paramIndex));
            _ui.connectNode(actionNodeItem, outputPortIndex, outputActionNodeItem, inputPortIndex, ActionNodeConnectionType.value);
            updatePortMode(_connectingPort, outputPort);
            updatePortMode(_connectingPort, inputPort);
            // After the line is drawn, the input's params port and event variable names are
            // refreshed. The input's default value is then removed, because a connected value
            // takes its place.
            updateInputParamsPort(inputPort);
            removeInputPortDefaultValue(inputPort);
            checkEventVariableNodeItemVarNames(outputActionNodeItem, inputPort.node);
            updateUINodeItemInputPorts(inputPort.node);
        }

        // 连接流程控制端口
        private void connectControlPorts(ControlOutput outputPort, ControlInput inputPort)
        {
            // As in connectValuePorts, outputActionNodeItem is the item of the input port's node.
            ActionNodeItem actionNodeItem = getActionNodeItem(outputPort.node);
            ActionNodeItem outputActionNodeItem = getActionNodeItem(inputPort.node);
            int outputPortIndex = outputPort.GetPortIndex();
            int inputPortIndex = inputPort.GetPortIndex();
            //已经连接则返回
            if (graph.isConnected(outputPort, inputPort))
            {
                return;
            }
            //断开输出端口已有的连接
            var afterInputPort = outputPort.getConnectedInputPort();
            // The rule here is mirrored: a control output leads to at most one target, so its
            // existing target is cut, while a control input can take several sources.
            if (afterInputPort != null)
            {
                graph.disconnect(outputPort, afterInputPort);
                var afterInputActionNodeItem = getActionNodeItem(afterInputPort.node);
                var afterInputPortIndex = afterInputPort.GetPortIndex();
                _ui.unconnectNode(actionNodeItem, outputPortIndex, afterInputActionNodeItem, afterInputPortIndex);
            }
            graph.connect(outputPort, inputPort);
            //添加连接记录
            addOperationRecord(new ConnectOperation(this, outputPort.node, outputPort.name, inputPort.node, inputPort.name, -1));
            _ui.connectNode(actionNodeItem, outputPortIndex, outputActionNodeItem, inputPortIndex, ActionNodeConnectionType.action);
            updatePortMode(_connectingPort, outputPort);
            updatePortMode(_connectingPort, inputPort);
        }

        // UI连接端口，不记录操作
        private void connectPorts4UI(IPort outputPort, IPort inputPort)
        {
            // Used when the view is rebuilt from existing graph data. A connection that fails
            // validation is removed from the graph instead of being drawn.
            if (IsInvalidConnection(outputPort, inputPort))
            {
                //断开无效连接
                graph.disconnect(outputPort, inputPort);
                return;
            }

            Node outputNode = outputPort?.node;
            Node inputNode = inputPort?.node;
            if (outputNode == null || inputNode == null)
            {
                return;
            }
            ActionNodeItem outputActionNodeItem = getActionNodeItem(outputNode);
            ActionNodeItem inputActionNodeItem = getActionNodeItem(inputNode);

            if (outputActionNodeItem == null || inputActionNodeItem == null)
            {
                return;
            }

            int outputPortIndex = outputPort.GetPortIndex();
            int inputPortIndex = inputPort.GetPortIndex();

            ActionNodeConnectionType connectionType = ActionNodeConnectionType.value;
            // The line style follows the output port: a control output gives an action line, and
            // any other port gives a value line.
            if (outputPort.GetPortType() == PortType.CONTROL)
            {
                connectionType = ActionNodeConnectionType.action;
            }
            _ui.connectNode(outputActionNodeItem, outputPortIndex, inputActionNodeItem, inputPortIndex, connectionType);
            updatePortMode(_connectingPort, outputPort);
            updatePortMode(_connectingPort, inputPort);
        }

        /// <summary>
        /// Picks the typed connect method by port kind. A pair whose kinds differ, such as a
        /// control output with a value input, is ignored silently.
        /// </summary>
        private void connectPorts(IPort outputPort, IPort inputPort)
        {
            if (outputPort is ControlOutput outputControl)
            {
                if (inputPort is ControlInput inputControl)
                {
                    connectControlPorts(outputControl, inputControl);
                    return;
                }
            }
            if (outputPort is ValueOutput outputValue)
            {
                if (inputPort is ValueInput inputValue)
                {
                    connectValuePorts(outputValue, inputValue);
                }
            }
        }

        // 移动端口连接
        private void movePortConnections(IPort port, int direction)
        {
            if (direction == 0) return;
            var node = port.node;
            var portIndex = port.GetPortIndex();
            var connectionsToMove = new List<NodeConnection>();

            //获取要移动连接的端口,只处理移动之后的端口
            IPort[] sameTypePorts = (port.isOutput ? node.outputPorts : node.inputPorts).ToArray();
            // Only ports after the shifted one need redrawing. The scan stops completely at the
            // first null port, so no later ports are handled.
            for (var i = portIndex + 1; i < sameTypePorts.Length; i++)
            {
                var pt = sameTypePorts[i];
                if (pt == null) return;
                connectionsToMove.AddRange(pt.connections);
            }
            //移动连接
            {
                foreach (NodeConnection connection in connectionsToMove)
                {
                    if (connection == null) continue;
                    var beforePort = connection.source;
                    var afterPort = connection.destination;
                    ActionNodeItem afterItem = getActionNodeItem(afterPort.node);
                    ActionNodeItem beforeItem = getActionNodeItem(beforePort.node);
                    if (beforePort == null || afterPort == null || afterItem == null || beforeItem == null) continue;
                    var beforePortIndex = beforePort.GetPortIndex();
                    var afterPortIndex = afterPort.GetPortIndex();

                    var beforePortIndexCopy = beforePortIndex;
                    var afterPortIndexCopy = afterPortIndex;
                    // With direction > 0, ports have already moved up: for direction 1, a line now
                    // at index 3 is removed from 2 and redrawn at 3. With direction < 0, the old
                    // line is at the current index and the new one goes to index + direction: for
                    // -1, it is removed from 3 and drawn at 2.
                    if (direction > 0)
                    {
                        // Only the moved side's index is adjusted: the source index for an output
                        // port, the destination index for an input port.
                        if (port.isOutput) beforePortIndexCopy = beforePortIndex - direction;
                        else afterPortIndexCopy = afterPortIndex - direction;
                    }
                    else
                    {
                        if (port.isOutput) beforePortIndex += direction;
                        else afterPortIndex += direction;
                    }
                    //断开连线
                    _ui.unconnectNode(beforeItem, beforePortIndexCopy, afterItem, afterPortIndexCopy);
                    //在新端口上创建连线
                    _ui.connectNode(beforeItem, beforePortIndex, afterItem, afterPortIndex,
                        port is IValuePort ? ActionNodeConnectionType.value : ActionNodeConnectionType.action
                    );
                    updatePortMode(_connectingPort, beforePort);
                    updatePortMode(_connectingPort, afterPort);
                }
            }
        }

        // 更新所有节点的端口现实模式
        private void updatePortModes(IPort connecting)
        {
            // Repaints every knob in the graph against the port being dragged; passing null clears
            // all highlights.
            foreach (Node node in _actionNodeList)
            {
                updateNodePortModes(node, connecting);
            }
        }

        // 更新当前动作节点中，所有端口的现实模式（高亮）
        private void updateNodePortModes(Node node, IPort connecting)
        {
            // Repaints both the input and output knobs of one node against the dragged port.
            foreach (var inputPort in node.inputPorts)
            {
                updatePortMode(connecting, inputPort);
            }
            foreach (var outputPort in node.outputPorts)
            {
                updatePortMode(connecting, outputPort);
            }
        }

        // 更新端口现实模式
        private void updatePortMode(IPort connecting, IPort port)
        {
            // Ports of nodes that are not in the list, and ports without a knob at their index,
            // are skipped.
            var node = port.node;
            if (!_actionNodeList.Contains(node))
            {
                return;
            }
            var portNodeItem = getActionNodeItem(node);
            int portIndex = port.GetPortIndex();
            NodePortMode? mode = null;
            ActionNodeItemKnob knob;
            if (port.isOutput)
            {
                knob = portNodeItem.getOutput(portIndex);
            }
            else
            {
                knob = portNodeItem.getInput(portIndex);
            }
            if (!knob) return;
            // Priority order: a port with any connection, or the dragged port itself, shows as
            // connected. A port the dragged port can connect to shows as highlighted, and any
            // other shows as not connected.
            if (port.connections.Count() > 0 || connecting == port)
            {
                mode = NodePortMode.Connected;
            }
            else if (connecting != null && connecting.canConnectTo(port))
            {
                mode = NodePortMode.Highlighted;
            }
            else
            {
                mode = NodePortMode.NotConnected;
            }
            knob.setMode(mode.Value);
        }

        // 重置连接中的端口
        private void resetConnectingPort()
        {
            // Clears the dragged port, then repaints every knob, so all highlights go away.
            _connectingPort = null;
            updatePortModes(_connectingPort);
        }


        // 判断连接是否合法
        private bool IsInvalidConnection(NodeConnection connection)
        {
            // Connections already marked invalid fail at once; the others are checked through
            // their two ports.
            if (connection is InvalidNodeConnection)
            {
                return true;
            }
            var source = connection.source;
            var destination = connection.destination;
            return IsInvalidConnection(source, destination);
        }
        private bool IsInvalidConnection(IPort outputPort, IPort inputPort)
        {
            var source = outputPort;
            var destination = inputPort;
            if (source == null || destination == null) return true;
            if (source.node == null || destination.node == null) return true;
            // A port that its node no longer lists, for example after Define has rebuilt the
            // ports, makes the connection invalid. So do null ports or nodes, or types that cannot
            // be converted.
            if (!source.node.outputPorts.Contains(source) || !destination.node.inputPorts.Contains(destination)) return true;
            if (!isValidTypeForConnection(source.define.type, destination.define.type))
            {
                return true;
            }
            return false;
        }

        // 断开全部无效连接
        private void disconnectAllInvalidConnections(ActionGraph graph)
        {
            // The invalid connections are collected into an array first, because disconnect
            // removes entries from the graph's connection collection. This always works on the
            // controller's own graph field, not on the graph parameter.
            var connections = graph.connections.Where(c => IsInvalidConnection(c)).ToArray();
            foreach (var connection in connections)
            {
                if (connection == null)
                {
                    continue;
                }
                disconnect(connection);
            }
        }

        //断开端口全部连接
        private void disconnectPortAll(IPort port)
        {
            // Copies the port's connections before disconnecting, since each disconnect changes
            // that collection.
            var connections = port.connections.ToArray();
            for (int j = 0; j < connections.Length; j++)
            {
                var connection = connections[j];
                if (connection == null)
                {
                    continue;
                }
                disconnect(connection);
            }
        }

        //断开端口之间的连接
        private void disconnectPorts(IPort outputPort, IPort inputPort)
        {
            // Nothing happens if the two ports are not connected.
            NodeConnection connection = graph.getConnection(outputPort, inputPort);
            if (connection == null)
            {
                return;
            }
            disconnect(connection);
        }
        //断开连接   
        private void disconnect(NodeConnection connection)
        {
            var inputPort = connection.destination;
            var outputPort = connection.source;
            // Port indexes are read before the graph changes, so the right line can still be found
            // afterwards; a missing end gives -1.
            var inputPortIndex = inputPort != null ? inputPort.GetPortIndex() : -1;
            var outputPortIndex = outputPort != null ? outputPort.GetPortIndex() : -1;
            graph.disconnect(connection);
            ActionNodeItem outputActionNodeItem = null;
            ActionNodeItem inputActionNodeItem = null;
            // Each end that exists is refreshed on its own. The input side also gets its params
            // port, event variable names and input fields updated, since it may now show its
            // default value again.
            if (outputPort != null)
            {
                outputActionNodeItem = getActionNodeItem(outputPort.node);
                updatePortMode(_connectingPort, outputPort);
            }
            if (inputPort != null)
            {
                inputActionNodeItem = getActionNodeItem(inputPort.node);
                updatePortMode(_connectingPort, inputPort);
                updateInputParamsPort(inputPort);
                checkEventVariableNodeItemVarNames(inputActionNodeItem, inputPort.node);
                updateUINodeItemInputPorts(inputPort.node);
            }
            // The line is removed and a disconnect record added only when both ends exist. The
            // record keeps the param index, or -1 for a control input.
            if (outputPort != null && inputPort != null)
            {
                _ui.unconnectNode(outputActionNodeItem, outputPortIndex, inputActionNodeItem, inputPortIndex);
                //添加操作记录
                var paramIndex = (inputPort as ValueInput)?.paramIndex ?? -1;
                addOperationRecord(new DisconnectOperation(this, outputPort.node, outputPort.name, inputPort.node, inputPort.name, paramIndex));
            }
        }

        //断开节点的全部连接
        private void disconnectNodeAll(Node actionNode)
        {
            // Disconnects each connection of the node in turn, through disconnect, so every one
            // gets its UI update and operation record.
            foreach (var connection in graph.getNodeConnections(actionNode))
            {
                disconnect(connection);
            }
        }

        /// <summary>
        /// Two ports may connect only when the output type can be converted to the input type, as
        /// PortDefine.CanTypeConvert decides.
        /// </summary>
        private bool isValidTypeForConnection(Type outputType, Type inputType)
        {
            return PortDefine.CanTypeConvert(outputType, inputType);
        }

        /// <summary>
        /// Same check as isValidTypeForConnection, but shows the type error tip on failure unless
        /// showErrorTip is false.
        /// </summary>
        private bool validateConnectionType(Type outputType, Type inputType, bool showErrorTip = true)
        {
            if (!isValidTypeForConnection(outputType, inputType))
            {
                if (showErrorTip)
                {
                    showTypeConnectError();
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes the message to any listener of onShowErrorTip; with no listener, nothing is
        /// shown.
        /// </summary>
        private void showErrorTip(string msg)
        {
            onShowErrorTip?.Invoke(msg);
        }

        /// <summary>
        /// Error tip: a value output can only connect to a value input.
        /// </summary>
        private void showOutputConnectError()
        {
            showErrorTip(game.lang._("值输出只能与值输入相互连接"));
        }
        /// <summary>
        /// Error tip: the connected input and output types must be convertible.
        /// </summary>
        private void showTypeConnectError()
        {
            showErrorTip(game.lang._("相互连接的输入输出类型必须可以相互转化"));
        }
        /// <summary>
        /// Error tip for trying to create an event entry on an effect that is not an event effect.
        /// </summary>
        private void showCreateEventEntryForNonEventEffectError()
        {
            showErrorTip(game.lang._(EDITOR_ERROR_CREATE_ENTRY_FOR_NON_EVENT_EFFECT));
        }
        /// <summary>
        /// Error tip for adding an event entry when the graph already has one.
        /// </summary>
        private void showEventEntryAlreadyExistsError()
        {
            showErrorTip(game.lang._(EDITOR_ERROR_ALREADY_HAS_EVENT_ENTRY));
        }
    }
}
