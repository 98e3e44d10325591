/*
 * Connects the graph editor panel's events to an action graph model and keeps model and UI in
 * step. Node creation, moves, port connections and input default values all change the model
 * first, then the panel, then log undo operations through addOperationRecord and
 * addRecordBreakpoint. Click-to-connect and drag-to-connect share the pending port in
 * _connectingPort. Card selection is split in two steps: a button stores the target in the
 * _curEdit* or _curCardSeeking* fields, and setSelectedCardFromPanel later uses and clears it.
 * openActionGraph rebuilds the panel from an effect's graph, and Awake must run before any panel
 * event can reach these handlers.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BJSYGameCore;
using BJSYGameCore.UI;
using Game;
using TouhouHeartstone;
using TouhouCardEngine;
using TouhouCardEngine.UI;
using TouhouCardEngine.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using UI;
using EditorEvents;
using TouhouCardEngineEditor;
using static TouhouCardEngineEditor.ValueTypeCollectorUtility;

namespace Controllers
{
    // ActionNodeGraphCtrl.cs 为ActionNodeGraphCtrl的主控制脚本
    
    partial class ActionNodeGraphCtrl : GameObjectCtrl<MainSceneCtrl>, IUICtrl
    {
        // 创建行动节点
        public async Task<ActionNodeItem> createActionNode(ActionDefine actionDefine, float x, float y)
        {
            // The node is added to the model graph first. applyNode then checks its default
            // values, registers it in _actionNodeList and builds its UI item. The operation is
            // recorded only after both steps finish.
            ActionNode node = graph.createActionNode(actionDefine, x, y);
            
            var itemUI = await applyNode(node);

            addOperationRecord(new CreateNodeOperation(this, node));

            return itemUI;
        }
        
        /// <summary>
        /// Convenience overload that splits the vector into x and y.
        /// </summary>
        public Task<ActionNodeItem> createActionNode(ActionDefine actionDefine, Vector2 pos)
        {
            return createActionNode(actionDefine, pos.x, pos.y);
        }
        
        // 创建事件入口节点
        public ActionNodeItem createEventEntryNode(EventDefine eventDefine, EventTriggerTimeType triggerType, float x, float y, bool showErrorTip = true)
        {
            // Event entry nodes are allowed only on a GeneratedEventEffect. The pattern variable e
            // is assigned only when the test succeeds, so this branch returns before e is read.
            if (_effect is GeneratedEventEffect e == false)
            {
                if (showErrorTip)
                {
                    showCreateEventEntryForNonEventEffectError();
                }
                return null;
            }

            // An event effect holds at most one entry node, so a second attempt returns null.
            // showErrorTip only controls the dialog; the return value is null either way.
            if (e.entryNode != null)
            {
                if (showErrorTip)
                {
                    showEventEntryAlreadyExistsError();
                }
                return null;
            }

            // Unlike action nodes, this path calls registerNode and the passive-entry UI builder
            // directly instead of applyNode, so the UI item is built synchronously.
            var entryNode = THHActionGraph.createEventEntryNode(graph, eventDefine, triggerType, x, y);
            registerNode(entryNode);
            var itemUI = createNodeUI4PassiveEntryNode(entryNode);
            
            addOperationRecord(new CreateNodeOperation(this, entryNode));
            
            // Runs after the new entry node is registered, displayed and recorded.
            updateEffectProperties();
            
            return itemUI;
        }
        
        public ActionNodeItem createEventEntryNode(EventDefine eventDefine, EventTriggerTimeType triggerType, Vector2 pos)
        {
            return createEventEntryNode(eventDefine, triggerType, pos.x, pos.y);
        }
        
        // 创建任意定义类型的节点
        public async Task<Node> createNode(NodeDefine define, Vector2 pos)
        {
            // actionDefine is checked first, so a define with both an action and an event builds
            // an action node. A define with neither, or an event entry that is refused, returns
            // null.
            ActionNodeItem itemUI = null;

            if (define.actionDefine != null)
            {
                itemUI = await createActionNode(define.actionDefine, pos);
            }
            else if (define.eventDefine != null)
            {
                itemUI = createEventEntryNode(define.eventDefine, define.eventTriggerType, pos);
            }
            
            if (itemUI == null) return null;
            
            // Returns the model node behind the new UI item, not the item itself.
            return getActionNode(itemUI);
        }
        
        /// <summary>
        /// Expects the node to already have a UI item, because its rect is read without a null
        /// check.
        /// </summary>
        public void moveNodeToFreePosition(Node node)
        {
            // 移到空白区域
            var itemUI = getActionNodeItem(node);
            
            // 刷新网格面板，以便最后的计算有效
            _ui.updateGraphFreePlaceCheckRegion(itemUI.getNodeItemRect().size * 2, new[] { itemUI });
            
            // moveNode then updates the model, the panel and the unsaved flag. It adds no
            // operation record, so this move cannot be undone on its own.
            var pos = _ui.findFreeNodeCreatePosition(itemUI);
            
            moveNode(node.id, pos);
        }
        
        public void moveNode(int nodeID, Vector2 pos)
        {
            // Linear search by id. An unknown id is ignored silently and nothing changes.
            var node = graph.nodes.FirstOrDefault(n => n.id == nodeID);
            if (node == null) return;
            
            var nodeItem = getActionNodeItem(node);
            
            // The model position is written before the UI is moved, so both end up at pos.
            // callOnEdited marks the file as unsaved.
            node.posX = pos.x;
            node.posY = pos.y;
            
            _ui.moveActionNodeTo(nodeItem, pos);
            
            callOnEdited();
        }
        
        public void setSelectedCardFromPanel(CardDefine cardDefine)
        {
            // A pending effect-property target wins over a pending node-input target. In both
            // cases all pending selection state is cleared afterwards, so the next card pick
            // cannot reuse a stale target.
            if (string.IsNullOrEmpty(_curCardSeekingEffectPropName) == false)
            {
                selectCardForEffectProperty(cardDefine);
            }
            else
            {
                selectCardForNodeInputDefaultValue(cardDefine);
            }
            
            resetCardSelectInfo();
        }

        public void resetCardSelectInfo()
        {
            // A paramIndex of -1 follows the convention used throughout this class for inputs that
            // are not ValueInput ports.
            _curEditNode = null;
            _curEditNodeInputDefaultValueName = string.Empty;
            _curEditNodeInputDefaultValueParamIndex = -1;
            _curEditNodeInputDefaultValueItemIndexes = null;

            _curCardSeekingEffectPropName = string.Empty;
            _curCardSeekingEffectPropIndexes = null;
        }
        
        /// <summary>
        /// The old value is read before anything is written, so the operation record can restore
        /// it. A paramIndex of 0 or more selects an indexed params port; otherwise the port is
        /// looked up by name alone.
        /// </summary>
        public void setNodeDefaultValue(Node node, string name, int paramIndex, object value)
        {
            // 查找节点当前输入端口的默认值
            object oldValue = node.getInputDefaultValue(name, paramIndex);

            // A null value skips type validation and is stored as given.
            if (value != null)
            {
                IPort port;
                if (paramIndex >= 0)
                {
                    port = node.getParamInputPort(name, paramIndex);
                }
                else
                {
                    port = node.getInputPort(name);
                }
                
                var valueType = NodeValueTypeHelper.getNodeValueType(port.define.type);
                var isConst = port?.define?.isConst ?? false;
                // The incoming value is passed through validateInputFieldValue with the port's
                // value type and const flag before it is stored.
                value = validateInputFieldValue(valueType, value, isConst);
            }

            // The new and old values both go through cloneValue before one is stored on the node
            // and both go into the operation record.
            value = value.cloneValue();
            oldValue = oldValue.cloneValue();
            
            // 设置节点的默认值
            node.setInputDefaultValue(name, paramIndex, value);
            
            // The record keeps the old and new values, so it can replay the change in either
            // direction.
            addOperationRecord(new ChangeNodeDefaultValueOperation(this,  node, name, paramIndex, oldValue, value));
        }
        
        /// <summary>
        /// 验证当前节点中的所有输入端口默认值是否有效，若无效则修改为默认值。
        /// </summary>
        private void validateNodeInputDefaultValues(Node node)
        {
            // Loops over a ToArray snapshot of the ports, so writing defaults inside the loop does
            // not affect the enumeration. These corrections are not added to the operation
            // records.
            if(node == null) return;
            
            foreach (var inputPort in node.inputPorts.ToArray())
            {
                var name = inputPort.name;
                int paramIndex = inputPort is ValueInput valueInput ? valueInput.paramIndex : -1;
                
                var defaultValue = node.getInputDefaultValue(name, paramIndex);
                
                // A port with no define or type uses the default value type, and its const flag
                // counts as false.
                var valueType = inputPort.define?.type?.getNodeValueType() ?? default;
                var isConst = inputPort.define?.isConst ?? false;
                var value = validateInputFieldValue(valueType, defaultValue, isConst);
                
                // The comparison is by object reference. A validator that returns a new box
                // holding an equal value still causes a write.
                if (defaultValue != value)
                {
                    node.setInputDefaultValue(name, paramIndex, value);
                }
            }
        }
        
        /// <summary>
        /// 获取定义文件中节点的本地化字符串
        /// </summary>
        /// <param name="define"></param>
        /// <returns></returns>
        public string getNodeDefineName(NodeDefine define)
        {
            // Action defines use the action name. Event entries translate their trigger-time name
            // through the event manager and then the dictionary. Anything else gets the localized
            // "unknown node" text.
            if (define.actionDefine != null)
            {
                return translateActionName(define.actionDefine);
            }
            else if (define.isEventEntry())
            {
                return tryTranslateWithDict(game.eventManager.translateEventTriggerTimeNameForEditor(define.getEventTriggerTime()));
            }

            return game.lang._("未知节点");
        }

        protected void Awake()
        {
            // _ui may already be assigned; otherwise the panel component on the same GameObject is
            // used.
            if (_ui == null)
            {
                _ui = GetComponent<ActionNodeGraphPanel>();
            }

            // Every panel event is routed to a handler in this class. Most editing handlers return
            // early while isReadonly is set, but the selection handlers and the default-value
            // button dispatcher do not check it.
            _ui.onConnectNodes += onConnectNodes;
            _ui.onUnconnectNodes += onUnconnectNodes;
            _ui.onClickInputPort += onClickInputPort;
            _ui.onClickOutputPort += onClickOutputPort;
            _ui.onMoveActionNode += onMoveActionNode;
            _ui.onEndDragActionNode += onEndMoveActionNode;
            _ui.onStartConnection += onStartConnection;
            _ui.onEndConnection += onEndConnection;
            _ui.onNodeInputDefaultValueChanged += onNodeInputDefaultValueChangedCallback;
            _ui.onClickActionNodeDefaultValueButton += onClickActionNodeDefaultValueButton;
            _ui.onNodeSelected += onNodeSelected;
            _ui.onNodeDeselected += onNodeDeselected;
            _ui.onNodeVisualEffectButtonClicked += onNodeVisualEffectButtonClickedCallback;
            _ui.onClickActionNodeObsoleteButton += onClickActionNodeObsoleteButtonCallback;
            _ui.onClickActionNodeHelpButton += onClickActionNodeHelpButtonCallback;
            
            _ui.onClickAddTargetCheckerButton += onClickAddTargetCheckerButton;
            _ui.onTargetCheckerTypeValueChanged += onTargetCheckerTypeValueChanged;
            _ui.onClickRemoveTargetCheckerButton += onClickRemoveTargetCheckerButton;
            _ui.onTargetCheckerErrorTipValueChanged += onTargetCheckerErrorTipValueChanged;
            _ui.onClickAddEffectPropertyButton += onClickAddEffectPropertyButtonCallback;
            _ui.onClickEffectPropertyButton += onClickEffectPropertyButtonCallback;
            _ui.onEffectPropertyValueChanged += onEffectPropertyValueChangedCallback;
            _ui.onDeleteEffectProperty += onDeleteEffectPropertyCallback;
        }
        
        // 回调：建立连接创建节点图的连线关系
        void onConnectNodes(ActionNodeItem outputActionNodeItem, int outputIndex, ActionNodeItem inputActionNodeItem, int inputIndex)
        {
            // Drag-connect resolves the panel's port indexes to model ports. It connects them only
            // if validatePortConnection accepts the pair.
            if (isReadonly) return;
            
            var outputNode = getActionNode(outputActionNodeItem);
            var inputNode = getActionNode(inputActionNodeItem);

            var outputPort = outputNode.getOutputPortAt(outputIndex);
            var inputPort = inputNode.getInputPortAt(inputIndex);

            // 创建连接并建立连线
            if (validatePortConnection(outputPort, inputPort))
            {
                connectPorts(outputPort, inputPort);
            }
            
            // Called even when the connection is rejected.
            addRecordBreakpoint();
        }
        
        // 回调：Port的断开连接
        void onUnconnectNodes(ActionNodeItem outputActionNodeItem, int outputIndex, ActionNodeItem inputActionNodeItem, int inputIndex)
        {
            if (isReadonly) return;

            var outputNode = getActionNode(outputActionNodeItem);
            var inputNode = getActionNode(inputActionNodeItem);

            var outputPort = outputNode.getOutputPortAt(outputIndex);
            var inputPort = inputNode.getInputPortAt(inputIndex);

            // 删除连接
            disconnectPorts(outputPort, inputPort);
            
            addRecordBreakpoint();
        }
        
        // 回调：点击 Action 节点输入端口
        // 输入端口没有输出时，点击之后连接默认值赋值
        // 有输出时，端口互相连接
        void onClickInputPort(ActionNodeItem item, int inputIndex)
        {
            // Click-to-connect for inputs. For example, click output A and _connectingPort becomes
            // A; then click input B. If A and B are already connected they are disconnected,
            // otherwise they are connected if valid. Clicking the same port twice cancels the
            // pending port.
            if (isReadonly) return;

            var node = getActionNode(item);
            var port = node.getInputPortAt(inputIndex);

            if (port == null) return;

            if (_connectingPort == port)
            {
                _ui.selectPort(null);
                resetConnectingPort();
            }
            else if (_connectingPort != null && _connectingPort.isOutput)
            {
                // 选择传入的port为_connectingPort的子连接
                var outputPort = _connectingPort;
                
                // The output port is always passed first to disconnect, validate and connect,
                // whichever port was clicked first.
                if (node.graph.isConnected(port, _connectingPort))
                {
                    disconnectPorts(outputPort, port);
                }
                else if (validatePortConnection(outputPort, port))
                {
                    connectPorts(outputPort, port);
                }
                _ui.selectPort(null);
                resetConnectingPort();

                addRecordBreakpoint();
            }
            else
            {
                // Reached when no port is pending, or when the pending port is another input. In
                // that case this input replaces it as the pending port.
                _ui.selectPort(item.getInput(inputIndex));
                _connectingPort = port;
                
                var portKey = port.name;
                int paramIndex = port is ValueInput valuePort ? valuePort.paramIndex : -1;
                
                var haveValue = node.hasInputDefaultValue(portKey, paramIndex);

                // An input with no default value gets one on first click. The collector utility's
                // value for the type is tried first, then the value type's own default.
                if (!haveValue)
                {
                    var valueType = port.define.type.getNodeValueType();
                    if (tryGetValueTypeDefaultValue(valueType.type, out var defaultValue) is false)
                    {
                        defaultValue = valueType.getDefaultValue();
                    }

                    // setNodeDefaultValue records the change. The variable-name, cast-output and
                    // port-UI refreshes then run because the node's inputs have changed.
                    setNodeDefaultValue(node, portKey, paramIndex, defaultValue);

                    checkEventVariableNodeItemVarNames(item, node);
                    checkCastEventTypeNodeOutputs(node);
                    updateUINodeItemInputPorts(node);
                    
                    addRecordBreakpoint();
                }

                // Recomputes port modes against the new pending port. ApplyGraph passes null to
                // mean no port is pending.
                updatePortModes(port);
            }
        }
        
        // 回调：点击 Action 节点输出端口
        void onClickOutputPort(ActionNodeItem item, int outputIndex)
        {
            // Mirror of onClickInputPort for outputs, except that selecting an output never
            // assigns a default value.
            if (isReadonly) return;

            var node = getActionNode(item);
            var port = node.getOutputPortAt(outputIndex);

            if (port == null) return;

            if (_connectingPort == port)
            {
                _ui.selectPort(null);
                resetConnectingPort();
            }
            else if (_connectingPort != null && !_connectingPort.isOutput)
            {
                // 选择传入的port为_connectingPort的子连接
                var inputPort = _connectingPort;
                
                if (node.graph.isConnected(port, _connectingPort))
                {
                    disconnectPorts(port, inputPort);
                }
                else if (validatePortConnection(port, inputPort))
                {
                    connectPorts(port, inputPort);
                }
                _ui.selectPort(null);
                resetConnectingPort();
                
                addRecordBreakpoint();
            }
            else
            {
                _ui.selectPort(item.getOutput(outputIndex));
                _connectingPort = port;

                updatePortModes(port);
            }
        }

        // 回调：节点拖动
        void onMoveActionNode(ActionNodeItem actionNodeItem, Vector2 graphPosition)
        {
            // graphPosition is in panel space. Subtracting the nodes-root position and the item's
            // current position gives the drag delta. Example: root (100,50), pointer (300,200),
            // item (150,120) gives dx=50 and dy=30.
            if (isReadonly) return;

            // 计算移动的差值
            var graphCenter = _ui.getNodesRootPosition();
            float dx =  graphPosition.x - graphCenter.x - actionNodeItem.posX;
            float dy =  graphPosition.y - graphCenter.y - actionNodeItem.posY;
            
            // 对所有被选择的节点进行移动
            var selectedNodes = _ui.getSelectedNodes();
            // Every selected node shifts by the same delta, so their layout relative to each other
            // is kept. Each node's position before the drag is stored once per drag, so later move
            // events do not overwrite it.
            foreach (var nodeItem in selectedNodes)
            {
                var node = getActionNode(nodeItem);
                if (!_movingNodeDict.ContainsKey(nodeItem))
                    _movingNodeDict.Add(nodeItem, new Vector2(node.posX, node.posY));
                
                node.posX += dx;
                node.posY += dy;
                _ui.moveActionNodeTo(nodeItem, new Vector2(nodeItem.posX + dx, nodeItem.posY + dy));
            }

            // Only a lone dragged node is passed to moveExistingNodeItem. This matches the
            // single-node snap check at the end of the drag.
            if (selectedNodes.Count() == 1)
            {
                moveExistingNodeItem(selectedNodes.FirstOrDefault());
            }
            
            callOnEdited(); // 提示文件未保存
        }

        // 回调：节点拖动结束
        void onEndMoveActionNode(ActionNodeItem actionNodeItem)
        {
            if (isReadonly) return;

            // One MoveNodeOperation is recorded per moved node, from its stored start position to
            // where it is now.
            foreach (var kv in _movingNodeDict)
            {
                var node = getActionNode(kv.Key);
                addOperationRecord(new MoveNodeOperation(this, node.id, kv.Value, new Vector2(node.posX, node.posY)));
            }

            // Snapping applies only when a single node was dragged. It runs after the move records
            // are added, and moveNode itself records nothing. The node is then moved again to a
            // free position, which can shift it away from the snap point.
            if (_movingNodeDict.Count == 1 && isNodeSnapped())
            {
                // 因为只有一个对象，所以Key 即为移动的节点
                var nodeItem = _movingNodeDict.FirstOrDefault().Key;
                var node = getActionNode(nodeItem);

                var pos = new Vector2(node.posX, node.posY);
                pos = getNodeSnapPreviewPosition(pos);
                
                // 移动节点到吸附位置
                moveNode(node.id, pos);
                connectSnapConnections(node);

                moveNodeToFreePosition(node);
            }
            
            // The preview is hidden in every case. The start-position map is cleared so the next
            // drag begins empty.
            hidePreviewNode();

            _movingNodeDict.Clear();
            
            addRecordBreakpoint();
        }

        // 回调： 建立连线开始
        // 记录连线开始的节点和索引
        void onStartConnection(ActionNodeItem actionNodeItem, int index, bool isOutput)
        {
            // Drag-to-connect sets the same pending port that click-to-connect uses.
            // onEndConnection clears it.
            if (isReadonly) return;

            var node = getActionNode(actionNodeItem);
            var port = isOutput ? node.getOutputPortAt(index) : node.getInputPortAt(index);
            _connectingPort = port;

            updatePortModes(port);
        }

        // 回调：建立连线结束
        void onEndConnection(ActionNodeItem actionNodeItem, int index, bool isOutput)
        {
            if (isReadonly) return;

            // When the drag ends at an input port, that input's default value is removed, and the
            // same refreshes as for a value change run. The pending port is reset either way.
            if (isOutput == false)
            {
                var node = getActionNode(actionNodeItem);
                var inputPort = node.getInputPortAt(index);
                
                removeInputPortDefaultValue(inputPort);

                checkCastEventTypeNodeOutputs(node);
                updateUINodeItemInputPorts(node);
                
                addRecordBreakpoint();
            }
            
            resetConnectingPort();
        }
        
        // 回调：节点输入端口值发生改变
        void onNodeInputDefaultValueChangedCallback(ActionNodeItem actionNodeItem, int inputIndex, object value)
        {
            // Panel edits to an input default value take the same path as programmatic ones:
            // validate, clone, store, record, then refresh.
            if (isReadonly) return;

            var node = getActionNode(actionNodeItem);
            var inputPort = node.getInputPortAt(inputIndex);
            
            var name = inputPort.name;
            int paramIndex = inputPort is ValueInput valueInput ? valueInput.paramIndex : -1;
            
            setNodeDefaultValue(node, name, paramIndex, value);

            checkCastEventTypeNodeOutputs(node);
            updateUINodeItemInputPorts(node);
            
            addRecordBreakpoint();
        }

        // 回调： 节点输入端口值的按钮点击事件回调
        void onClickActionNodeDefaultValueButton(ActionNodeItem actionNodeItem, int inputIndex, int[] itemIndexes, ValueInputFieldButton type)
        {
            // Sends each button type to its own handler; other enum values do nothing. The card
            // and card-pool handlers check isReadonly themselves, and the card-edit handler does
            // not.
            switch (type)
            {
                case ValueInputFieldButton.CardButton:
                    onClickNodeInputDefaultValueCardButton(actionNodeItem, inputIndex, itemIndexes);
                    break;
                case ValueInputFieldButton.CardEditButton:
                    onClickNodeDefaultValueCardEditButton(actionNodeItem, inputIndex, itemIndexes);
                    break;
                case ValueInputFieldButton.BuffEditButton:
                    onClickNodeDefaultValueBuffEditButton(actionNodeItem, inputIndex, itemIndexes);
                    break;
                case ValueInputFieldButton.CardPoolButton:
                    onClickNodeInputDefaultValueCardPoolButton(actionNodeItem, inputIndex, itemIndexes);
                    break;
            }
        }

        // 回调：节点输入端口默认值卡片按钮点击
        async void onClickNodeInputDefaultValueCardButton(ActionNodeItem actionNodeItem, int inputIndex, int[] itemIndexes)
        {
            // Opens the card picker at curCardPoolId, unless the list element at itemIndexes is
            // already a DefineReference. In that case the picker opens at that reference's own
            // pool.
            if (isReadonly) return;

            var actionNode = getActionNode(actionNodeItem);
            var inputPort = actionNode.getInputPortAt(inputIndex);
            if (inputPort == null) return;
            var inputDefine = inputPort.define;
            if (inputDefine == null) return;

            int paramIndex = inputPort is ValueInput valuePort ? valuePort.paramIndex : -1;
            
            long cardPoolId = curCardPoolId;

            var obj = actionNode.getInputDefaultValue(inputDefine.name, paramIndex);
            if (obj.tryGetListElementByIndexes(itemIndexes, out DefineReference define))
            {
                cardPoolId = define.cardPoolId;
            }
            
            await displayCardSelectPanel(cardPoolId);
            
            // The pending target is stored only after the panel has been displayed.
            // setSelectedCardFromPanel reads it, unless an effect-property name is pending, which
            // takes priority.
            _curEditNode = actionNode;
            _curEditNodeInputDefaultValueName = inputDefine.name;
            _curEditNodeInputDefaultValueParamIndex = paramIndex;
            _curEditNodeInputDefaultValueItemIndexes = itemIndexes;
        }
        
        // 回调：节点输入端口默认值卡池按钮点击
        async void onClickNodeInputDefaultValueCardPoolButton(ActionNodeItem actionNodeItem, int inputIndex, int[] itemIndexes)
        {
            if (isReadonly) return;

            var actionNode = getActionNode(actionNodeItem);
            var inputPort = actionNode.getInputPortAt(inputIndex);
            if (inputPort == null) return;
            var inputDefine = inputPort.define;
            if (inputDefine == null) return;

            int paramIndex = inputPort is ValueInput valuePort ? valuePort.paramIndex : -1;
            
            // Unlike card selection, the target node, port, paramIndex and itemIndexes travel
            // inside the info object given to the pool panel. No pending fields on this controller
            // are set.
            var info = new CardPoolSelectSourceInputDefaultValue(this, getCardPoolEnv())
            {
                title = game.lang._("选择卡池"),
                node = actionNode,
                portName = inputDefine.name,
                paramIndex = paramIndex,
                itemIndexes = itemIndexes
            };

            await scene.displayCardPoolSingleSelectPanel(info);
        }
        
        // 回调：节点输入端口默认值卡片编辑按钮点击
        void onClickNodeDefaultValueCardEditButton(ActionNodeItem actionNodeItem, int index, int[] itemIndexes)
        {
            // Does not check isReadonly. It passes the node, port name, paramIndex and item
            // indexes to any subscriber of onOpenNodeInputDefaultValueCardDefine.
            var actionNode = getActionNode(actionNodeItem);
            var inputPort = actionNode.getInputPortAt(index);
            if (inputPort == null) return;

            int paramIndex = inputPort is ValueInput valuePort ? valuePort.paramIndex : -1;
            onOpenNodeInputDefaultValueCardDefine?.Invoke(actionNode, inputPort.name, paramIndex, itemIndexes);
        }

        void onNodeSelected(ActionNodeItem actionNodeItem)
        {
            // Selection events are forwarded as model nodes, not panel items.
            OnNodeSelected?.Invoke(getActionNode(actionNodeItem));
        }

        void onNodeDeselected(ActionNodeItem actionNodeItem)
        {
            OnNodeDeselected?.Invoke(getActionNode(actionNodeItem));
        }
        void onNodeVisualEffectButtonClickedCallback(ActionNodeItem actionNodeItem)
        {
            OnNodeVisualEffectButtonClicked?.Invoke(getActionNode(actionNodeItem));
        }
        void onClickActionNodeObsoleteButtonCallback(string msg)
        {
            // If no dialog is available, nothing is shown.
            game.ui.dialog?.ShowConfirm(game.lang._(TITLE_NODE_OBSOLETE), game.lang._(MESSAGE_NODE_OBSOLETE, msg));
        }
        
        /// <summary>
        /// Builds the node's help page as marked-up text. If no comment exists for the id, no
        /// document is shown.
        /// </summary>
        void onClickActionNodeHelpButtonCallback(int id)
        {
            var comment = game.editor.getNodeComment(id);
            if (comment is null) return;

            var lang = this.game.lang;
            var editor = this.game.editor;
            string GetParameterStr(Game.ActionParameterComment item)
            {
                // Keeps only the text after the last dot, so "System.Int32" becomes "Int32". A dot
                // at index 0 leaves the whole string. The angle brackets are then escaped so
                // generic type names show up as text instead of markup.
                int ind = item.type.LastIndexOf(".");
                var text = ind > 0 ? item.type.Substring(ind+1) : item.type;
                text = text.Replace("<", "&lt;").Replace(">", "&gt;");
                
                // The display name is used when present, otherwise the raw name. Both are
                // translated in the node-parameter-name context.
                var name = lang._p("节点参数名称", item.displayName ?? item.name);
                var summary = editor.getNodeDocParticularString("节点端口说明", item.summaryString);
                
                return lang._(EDITOR_NODE_DOC_PARAMETER_TEMPLATE, name, text, item.isArray, item.isParams, summary);
            }

            string GetParametersStr(Game.ActionParameterComment[] items)
            {
                string str = "";
                str += "<ul>";
                foreach (var item in items)
                {
                    str += GetParameterStr(item);
                }
                str += "</ul>";
                return str;
            }
            
            // Sections are added in this order: title, optional category, optional obsolete note,
            // summary, parameter heading, inputs and outputs if non-empty, then an optional
            // example. inputs and outputs are read by Length, so they must not be null.
            string str = "";
            var title = lang._(comment.editorName);
            str += lang._(EDITOR_NODE_DOC_TITLE_TEMPLATE, title);
            
            if (string.IsNullOrEmpty(comment.category) == false)
            {
                var category = lang._p("节点分类", comment.category);
                str += lang._(EDITOR_NODE_DOC_CATEGORY_TEMPLATE, category);
            }
            if (comment.obsoleteMsg != null)
            {
                var obsoleteMsg = lang._(comment.obsoleteMsg);
                str += lang._(EDITOR_NODE_DOC_OBSOLETE_TEMPLATE, obsoleteMsg);
            }
            var summary = editor.getNodeDocParticularString("节点文档说明", comment.summaryString);
            str += lang._p("节点文档说明", "<p>{0}</p>", summary);
            
            str += lang._(EDITOR_NODE_DOC_PARAMETER_TITLE);
            if (comment.inputs.Length > 0)
            {
                str += lang._(EDITOR_NODE_DOC_INPUT_PARAMETERS);
                str += GetParametersStr(comment.inputs);
            }
            if (comment.outputs.Length > 0)
            {
                str += lang._(EDITOR_NODE_DOC_OUTPUT_PARAMETERS);
                str += GetParametersStr(comment.outputs);
            }
            if (string.IsNullOrEmpty(comment.exampleString) == false)
            {
                str += lang._(EDITOR_NODE_DOC_EXAMPLE_TITLE);
                var example = editor.getNodeDocParticularString("节点文档示例", comment.exampleString);
                str += lang._p("节点文档示例", "<p>{0}</p>", example);

            }
            
            _ui.showNodeDocument(str);
        }

        async Task openActionGraph(GeneratedEffect effect)
        {
            // Edit state is reset before _effect and graph are replaced, so no pending edit can
            // point into the previous graph.
            resetEditObjects();
            
            _effect = effect;
            graph = effect.graph;

            // 清空当前节点显示
            _ui.clearGraph();

            // The panel is cleared first, then rebuilt from the graph, and the effect properties
            // are refreshed last.
            await ApplyGraph(effect.graph);
            updateEffectProperties();
        }

        // 应用graph中的数据修改graph-ui(action node graph中的门面)
        async Task ApplyGraph(ActionGraph graph)
        {
            foreach (var node in graph.nodes)
            {
                // Variable ports are updated before the node's UI is built, so the item is created
                // with its final set of ports. Nodes are built one after another, each awaited in
                // turn.
                updateNodeWithVariablePorts(node);
                
                await applyNode(node);
            }
            
            // 在从定义加载到graph中推测数据类型之前，先断开类型不兼容的连线
            disconnectAllInvalidConnections(graph);

            foreach (var connection in graph.connections)
            {
                if (connection != null) // 若连线的端口不存在，则connection为空
                {
                    // The model already holds these connections, so only the panel's link lines
                    // are drawn here.
                    connectPorts4UI(connection.source, connection.destination);
                }
            }

            // Passing null means no port is pending.
            updatePortModes(null);
        
            updateReadonly();
            
            // Variable names are checked only after every node has its UI item, because the check
            // needs the item.
            foreach (var node in graph.nodes)
            {
                // 检查并设置每个变量节点的变量名
                var nodeItem = getActionNodeItem(node);
                checkEventVariableNodeItemVarNames(nodeItem, node);
            }
        }
        
        /// <summary>
        /// Invalid defaults are corrected before the node joins _actionNodeList. No UI is built
        /// here.
        /// </summary>
        void registerNode(Node node)
        {
            validateNodeInputDefaultValues(node);
            _actionNodeList.Add(node);
        }

        /// <summary>
        /// Registration plus UI construction. The event-entry path does these two steps separately.
        /// </summary>
        Task<ActionNodeItem> applyNode(Node node)
        {
            registerNode(node);

            return createNodeUI4Node(node);
        }
        
        async Task<ActionNodeItem> createNodeUI4Node(Node node)
        {
            // Only action nodes build their UI asynchronously. An unrecognised node type returns
            // null, but it stays registered because registerNode has already run.
            if (node is ActionNode actionNode)
            {
                return await createNodeUI4ActionNode(actionNode);
            }
            else if (node is ActiveEntryNode activeEntryNode)
            {
                return createNodeUI4ActiveEntryNode(activeEntryNode);
            }
            else if (node is PassiveEntryNode passiveEntryNode)
            {
                return createNodeUI4PassiveEntryNode(passiveEntryNode);
            }
            else if (node is GeneratedActionEntryNode generatedActionEntryNode)
            {
                return createNodeUI4GeneratedActionEntryNode(generatedActionEntryNode);
            }
            else if (node is GeneratedActionReturnNode generatedActionReturnNode)
            {
                return createNodeUI4GeneratedActionReturnNode(generatedActionReturnNode);
            }
            else if (node is AuraEntryNode auraEntryNode)
            {
                return createNodeUI4AuraEntryNode(auraEntryNode);
            }
            else if (node is EventRuleEntryNode eventRuleEntryNode)
            {
                return createNodeUI4EventRuleEntryNode(eventRuleEntryNode);
            }
            else if (node is GameRuleEntryNode gameRuleEntryNode)
            {
                return createNodeUI4GameRuleEntryNode(gameRuleEntryNode);
            }

            return null;
        }
    }
}
