/*
 * Finds where a dragged or previewed node in an action-node graph editor can snap into place, and
 * records graph edits for undo and redo. The snap search scans the other node items and keeps
 * those lying left or right of the preview within the configured bands. It pairs free,
 * type-compatible ports, then asks the UI for a free position for each candidate;
 * getNodeSnapResult picks one. Edits become GraphOperation records in _recordList. Each record
 * keeps node ids or serialized snapshots, looks the node up again when replayed, changes the graph
 * or effect and refreshes the matching UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BJSYGameCore.UI;
using Game;
using Game.UndoRedo;
using MessagePack;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UnityEngine;
using GeneratedRuleLogic  = TouhouHeartstone.GeneratedRuleLogic;

namespace Controllers
{
    internal partial class ActionNodeGraphCtrl : GameObjectCtrl<MainSceneCtrl>, IUICtrl
    {
        /// <summary>
        /// Graph node models. _actionNodeItemList holds their UI items; the snap search iterates
        /// that item list to find candidates.
        /// </summary>
        readonly List<Node> _actionNodeList = new List<Node>();
        readonly List<UI.ActionNodeItem> _actionNodeItemList = new List<UI.ActionNodeItem>();

        Dictionary<UI.ActionNodeItem, Vector2> _movingNodeDict = new Dictionary<UI.ActionNodeItem, Vector2>();

        /// <summary>
        /// Display text keyed by identifier. Plain keys name node types and port names; keys of the
        /// form "Namespace.Enum.member" name enum values, so callers look up the fully qualified
        /// enum value text.
        /// </summary>
        public static readonly Dictionary<string, string> _nameTextDict = new Dictionary<string, string>
        {
            {"Character", "角色"},
            {"Servant", "仆从"},
            {"IntegerOperation", "整数运算"},
            {"LogicOperation", "逻辑运算"},
            {"Compare", "比较"},
            {"IntegerConst", "固定整数"},
            {"StringConst", "固定字符串"},
            {"BooleanConst", "固定真值"},
            {"ThisCard", "这张卡牌"},
            {"GetSpellDamage", "获取法术伤害"},
            {"GetOwner", "获取卡牌拥有者"},
            {"GetProperty", "获取属性"},
            {"SetProperty", "设置属性"},
            {"GetUniquePropertyName", "获取唯一属性名"},
            {"GetCount", "获取元素数量"},
            {"value", "值"},
            {"Value", "值"},
            {"PropertyName", "属性名"},
            {"RemoveModifierEvent", "属性名"},
            {"Collection", "集合"},
            {"DamageEvent", "伤害事件"},
            {"DamageSource", "伤害来源"},
            {"Amount", "伤害量"},
            {"Target", "目标"},
            {"EnableAction", "生效动作"},
            {"DisableAction", "失效动作"},
            {"Buff", "增益"},
            {"BuffDefine", "增益定义"},
            {"PileList", "生效区域"},
            {"RangeList", "作用区域"},
            {"AffectCondition", "作用条件"},
            {"TargetCard", "目标卡牌"},
            {"TargetBuff", "目标增益"},
            {"TouhouCardEngine.IntegerOperator.add", "加"},
            {"TouhouCardEngine.IntegerOperator.sub", "减"},
            {"TouhouCardEngine.IntegerOperator.mul", "乘"},
            {"TouhouCardEngine.IntegerOperator.div", "除"},
            {"TouhouCardEngine.IntegerOperator.mod", "取模"},

            {"TouhouCardEngine.LogicOperator.not", "非"},
            {"TouhouCardEngine.LogicOperator.and", "与"},
            {"TouhouCardEngine.LogicOperator.or", "或"},

            {"TouhouCardEngine.CompareOperator.equals", "等于"},
            {"TouhouCardEngine.CompareOperator.unequals", "不等于"},
            {"TouhouCardEngine.CompareOperator.greater", "大于"},
            {"TouhouCardEngine.CompareOperator.greaterEquals", "大于等于"},
            {"TouhouCardEngine.CompareOperator.less", "小于"},
            {"TouhouCardEngine.CompareOperator.lessEquals", "小于等于"},

            {"Game.CardDefineSelect.Spell", "法术"},
            {"Game.CardDefineSelect.Servant", "仆从"},
            {"Game.CardDefineSelect.Skill", "技能"},
            {"Game.CardDefineSelect.Master", "英雄"},
            {"Game.CardDefineSelect.Item", "道具"},
            {"Game.EffectType.Active", "主动效果"},
            {"Game.EffectType.Passive", "被动效果"},
            {"Game.EffectType.Event", "事件效果"},
            {"Game.EffectType.Aura", "光环效果"},
        };

        /// <summary>
        /// The tag arrays run in parallel with their name arrays: index i of a tag array pairs with
        /// index i of its names array, so both must keep the same length and order.
        /// </summary>
        static readonly string[] _activeEffectTags = new string[] { "played" };
        static readonly string[] _activeEffectTagNames = new string[] { "宣言" };
        static readonly string[] _passiveEffectTags = new string[] { "lastword", "trap" };
        static readonly string[] _passiveEffectTagNames = new string[] { "遗言", "陷阱" };
        /// <summary>
        /// Port name and parameter index of the node input whose default value is being edited; the
        /// index starts at -1.
        /// </summary>
        private string _curEditNodeInputDefaultValueName = "";
        private int _curEditNodeInputDefaultValueParamIndex = -1;

        /// <summary>
        /// Target types offered for a target checker; they match the "Character" and "Servant" keys
        /// in _nameTextDict.
        /// </summary>
        private string[] _targetCheckerTypes = new string[] { "Character", "Servant" };

        /// <summary>
        /// Snap distances in the graph's rect units. A neighbour is a candidate only when its
        /// horizontal gap to the preview lies between the min and max values.
        /// _nodeSnapConfirmHoriDistance is the gap left between the items once the snap position is
        /// computed.
        /// </summary>
        [Header("节点吸附")]
        [SerializeField] float _minNodeSnapHoriDistance = 100f;
        [SerializeField] float _maxNodeSnapHoriDistance = 300f;
        [SerializeField] float _maxNodeSnapVertDistance = 300f;
        [SerializeField] float _nodeSnapConfirmHoriDistance = 100f;

        /// <summary>
        /// Snap search for a node already in the graph. It derives the port defines and which ports
        /// are already taken, then excludes the node's own item from the scan.
        /// </summary>
        private List<NodeSnapTarget> findNodeSnapTargets(TouhouCardEngine.Node node)
        {
            UI.ActionNodeItem item = getActionNodeItem(node);
            Rect rect = item.getNodeItemRect();
            PortDefine[] inputDefines = node.inputPorts.Select(p => p.define).ToArray();
            PortDefine[] outputDefines = node.outputPorts.Select(p => p.define).ToArray();
            // An input counts as taken when it has a connection or is a ValueInput holding a
            // value; taken ports are skipped when pairing, so a snap never overwrites an existing
            // link or constant.
            bool[] connectedInputPorts = node.inputPorts.Select(p =>
            {
                if (!p.connections.Any())
                    return p is ValueInput inputValue && inputValue.hasValue();
                return true;
            }).ToArray();
            bool[] connectedOutputPorts = node.outputPorts.Select(p => p.connections.Any()).ToArray();
            return findNodeSnapTargets(rect, inputDefines, outputDefines, connectedInputPorts, connectedOutputPorts, item);
        }

        /// <summary>
        /// Returns one NodeSnapTarget per matched port pair, so one neighbour can yield several
        /// targets. A null inputDefines disables left-side matching and a null outputDefines
        /// disables right-side matching. The connected flags are indexed like the define arrays.
        /// </summary>
        private List<NodeSnapTarget> findNodeSnapTargets(Rect previewRect, PortDefine[] inputDefines, PortDefine[] outputDefines, bool[] connectedInputPorts=null, bool[] connectedOutputPorts=null, UI.ActionNodeItem excludingItem=null)
        {
            List<NodeSnapTarget> results = new List<NodeSnapTarget>();
            // Memo for getSnapNodeByItem, shared across the whole scan so each item gets one
            // NodeSnapNode.
            Dictionary<UI.ActionNodeItem, NodeSnapNode> nodeItemDict = new Dictionary<UI.ActionNodeItem, NodeSnapNode>();
            // Builds a tree of the items feeding into item through control-input connections and
            // connected value inputs, recursing upstream. The node is stored in the memo before
            // recursing, so a cycle or a shared upstream node returns the existing instance
            // instead of looping forever.
            NodeSnapNode getSnapNodeByItem(UI.ActionNodeItem item)
            {
                if (nodeItemDict.TryGetValue(item, out var r))
                    return r;
                r = new NodeSnapNode(item);
                nodeItemDict.Add(item, r);
                List<NodeSnapNode> children = new List<NodeSnapNode>();
                var node = getActionNode(item);
                foreach (var port in node.getInputPorts<ControlInput>())
                    foreach (var connection in port.connections)
                    {
                        var actionNodeItem = getActionNodeItem(connection.source.node);
                        children.Add(getSnapNodeByItem(actionNodeItem));
                    }

                foreach (var port in node.getInputPorts<ValueInput>())
                {
                    var outputPort = port.getConnectedOutputPort();
                    if (outputPort != null)
                    {
                        var actionNodeItem = getActionNodeItem(outputPort.node);
                        children.Add(getSnapNodeByItem(actionNodeItem));
                    }
                }

                r.children = children.ToArray();
                return r;
            }

            _ui.updateGraphFreePlaceCheckRegion(new UI.ActionNodeItem[] { excludingItem });
            // Items overlapping the preview horizontally, or closer than the min distance, fall
            // into neither branch and are ignored.
            foreach (var item in _actionNodeItemList)
            {
                if (item == excludingItem)
                    continue;
                Rect itemRect = item.getNodeItemRect();
                // left
                if (itemRect.xMax <= previewRect.xMin - _minNodeSnapHoriDistance)
                {
                    if (inputDefines == null)
                        continue;
                    if (itemRect.xMax <= previewRect.xMin - _maxNodeSnapHoriDistance)
                        continue;
                    // Vertical band: the item's whole span must stay within the preview's span
                    // widened by _maxNodeSnapVertDistance on each side.
                    if (itemRect.yMin < previewRect.yMin - _maxNodeSnapVertDistance)
                        continue;
                    if (itemRect.yMax > previewRect.yMax + _maxNodeSnapVertDistance)
                        continue;
                    var node = getActionNode(item);
                    // A left neighbour feeds the preview, so its output ports are matched against
                    // the preview's input defines.
                    var connections = getSnapValidConnections(node.outputPorts, inputDefines, true, connectedInputPorts);
                    if (connections.Length == 0)
                        continue;
                    var snapNode = getSnapNodeByItem(item);
                    foreach (var connection in connections)
                    {
                        // connectToRight is false here because the neighbour sits on the left.
                        var result = new NodeSnapTarget(snapNode, connection, false);
                        result.position = getNodeSnapResultPosition(result, previewRect);
                        results.Add(result);
                    }
                }
                // right
                else if (itemRect.xMin >= previewRect.xMax + _minNodeSnapHoriDistance)
                {
                    if (outputDefines == null)
                        continue;
                    if (itemRect.xMin >= previewRect.xMax + _maxNodeSnapHoriDistance)
                        continue;
                    if (itemRect.yMin < previewRect.yMin - _maxNodeSnapVertDistance)
                        continue;
                    if (itemRect.yMax > previewRect.yMax + _maxNodeSnapVertDistance)
                        continue;
                    var node = getActionNode(item);
                    // The preview's outputs feed this neighbour's inputs. Const inputs are removed
                    // first, so a constant parameter is never chosen as a snap target.
                    var connections = getSnapValidConnections(node.inputPorts.Where(p=>!p.define.isConst), outputDefines, false, connectedOutputPorts);
                    if (connections.Length == 0)
                        continue;
                    var snapNode = getSnapNodeByItem(item);
                    foreach (var connection in connections)
                    {
                        var result = new NodeSnapTarget(snapNode, connection, true);
                        result.position = getNodeSnapResultPosition(result, previewRect);
                        results.Add(result);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// For each define index, finds the first target port that is still free, whose type the
        /// define's type can convert to, and whose port kind (control or value) is the same. Free
        /// means a ValueInput without a value, or any other port with no connections. Null, const
        /// and excluded defines are skipped. Unmatched indexes produce a placeholder with -1
        /// indexes, which the final Where filters out.
        /// </summary>
        private NodeSnapConnection[] getSnapValidConnections(IEnumerable<IPort> targets, PortDefine[] portDefines, bool toOutput, bool[] excludedPorts=null)
        {
            return portDefines.Select((def, index) =>
            {
                if (def != null && !def.isConst)
                {
                    if (excludedPorts == null || !excludedPorts[index])
                    {
                        var target = targets.FirstOrDefault(o => (o is ValueInput valueInput ? valueInput.hasValue() : o.connections.Count() > 0) == false && PortDefine.CanTypeConvert(def.type, o.define.type) && def.GetPortType() == o.GetPortType());
                        if (target != null)
                        {
                            // needConversion is set only when the two port types differ but are
                            // convertible.
                            bool needCheckSubType = def.type != target.define.type;
                            
                            return new NodeSnapConnection(
                                TouhouCardEngine.Interfaces.XPort.GetPortIndex(target), 
                                index, 
                                toOutput: toOutput, 
                                isControl: target.GetPortType() == PortType.Control,
                                needConversion: needCheckSubType
                            );
                        }
                    }
                }

                return new NodeSnapConnection(-1, -1, toOutput, false, false);
            }).Where(c => c.targetIndex >= 0 && c.sourceIndex >= 0).ToArray();
        }

        /// <summary>
        /// Picks the best candidate. It keeps targets with at least one connection, then prefers
        /// fewer upstream children, then fewer child connections. The last tie-break is the squared
        /// distance from targetPosition to an anchor on the item's top-edge y: its xMax when
        /// connectToRight, else its xMin. It returns null when the list is empty or every entry is
        /// filtered out.
        /// </summary>
        private NodeSnapTarget getNodeSnapResult(Vector2 targetPosition, Rect previewRect, List<NodeSnapTarget> targets)
        {
            if (targets.Count > 0)
                return targets.Where(r => r.connectionCount >= 1)
                    .OrderBy(r => r.children.Length)
                    .ThenBy(r => r.childConnectionCount)
                    .ThenBy(r =>
                    {
                        var item = r.target.item;
                        var itemRect = item.getNodeItemRect();
                        
                        Vector2 center = new Vector2(r.connectToRight ? itemRect.xMax : itemRect.xMin, itemRect.y);
                        return (center - targetPosition).sqrMagnitude;
                    })
                    .FirstOrDefault();
            return null;
        }

        /// <summary>
        /// Computes where the preview's centre should go for this snap. Then it lets the UI move
        /// that rect to a free spot near the preview's current centre.
        /// </summary>
        public Vector2 getNodeSnapResultPosition(NodeSnapTarget result, Rect previewRect)
        {
            Vector2 pos = previewRect.position;
            var hDistance = _nodeSnapConfirmHoriDistance;
            var itemRect = result.target?.item.getNodeItemRect() ?? default;
            // Example for connectToRight: item xMin 800, confirm distance 100, preview width 200
            // give centre x 600, so the preview spans 500..700 and its right edge sits 100 left of
            // the item.
            if (result.connectToRight)
            {
                pos.x = itemRect.xMin - hDistance - previewRect.width * .5f;
            }
            else
            {
                pos.x = itemRect.xMax + hDistance + previewRect.width * .5f;
            }
            // Control links align the preview's yMax with the item's yMax; value links centre the
            // preview vertically on the item.
            if (result.isControl())
            {
                pos.y = itemRect.yMax - previewRect.height * .5f;
            }
            else
            {
                pos.y = itemRect.center.y;
            }

            // checkRect is the preview rect moved to the computed centre; it is what
            // findFreeNodeCreatePosition tests for overlap.
            var checkRect = previewRect;
            checkRect.center = pos;
            float allChildrenMinY = previewRect.yMin;
            float allChildrenMaxY = previewRect.yMax;
            foreach (var child in result.target.children)
            {
                var childRect = child.item.getNodeItemRect();
                allChildrenMinY = Mathf.Min(allChildrenMinY, childRect.yMin);
                allChildrenMaxY = Mathf.Max(allChildrenMaxY, childRect.yMax);
            }
            var checkPos = previewRect.center;
            checkPos.x = pos.x;
            checkPos.y = Mathf.Clamp(checkPos.y, allChildrenMinY, allChildrenMaxY);
            return _ui.findFreeNodeCreatePosition(checkRect, previewRect.center);
        }

        /// <summary>
        /// Switches the editor to another generated rule logic. Edit state is reset and the UI
        /// graph cleared before ApplyGraph rebuilds items from the new graph, so no item from the
        /// previous graph survives.
        /// </summary>
        private async Task openGeneratedRuleLogic(GeneratedRuleLogic generatedRuleLogic)
        {
            resetEditObjects();
            _generatedRuleLogic = generatedRuleLogic;
            graph = generatedRuleLogic.graph;
            _ui.clearGraph();
            await ApplyGraph(_generatedRuleLogic.graph);
        }

        /// <summary>
        /// Display payload carrying the object the editor should open.
        /// </summary>
        public class DisplayInfo : UIDisplayInfo
        {
            public object editObject;

            public DisplayInfo(object editObject)
            {
                this.editObject = editObject;
            }
        }

        /// <summary>
        /// Card-pool picker source for a node input's default value. The public fields say which
        /// node, port, parameter and nested item the choice is written to, and must be filled
        /// before Confirm runs.
        /// </summary>
        public class CardPoolSelectSourceInputDefaultValue : CardPoolSelectSource
        {
            public Node node;
            public string portName;
            public int paramIndex;
            public int[] itemIndexes;
            private ActionNodeGraphCtrl _editor;

            public CardPoolSelectSourceInputDefaultValue(ActionNodeGraphCtrl editor, IEnumerable<ICardPoolReference> poolRef) : base(poolRef)
            {
                _editor = editor;
            }

            /// <summary>
            /// Forwards only the first selected pool, or null when nothing is selected, and always
            /// reports the choice as accepted.
            /// </summary>
            public override bool Confirm()
            {
                _editor.selectCardPoolForNodeInputDefaultValue(node, portName, paramIndex, itemIndexes,
                    _selectedCardPools.FirstOrDefault()?.ToReference());
                return true;
            }
        }
        
        #region undo/redo

        /// <summary>
        /// Undo history shared by every GraphOperation on this controller.
        /// </summary>
        OperationRecordList _recordList = new OperationRecordList();

        public void undo()
        {
            _recordList.undo();
        }

        public void redo()
        {
            _recordList.redo();
        }

        public bool canUndo()
        {
            return _recordList.canUndo();
        }

        public bool canRedo()
        {
            return _recordList.canRedo();
        }

        /// <summary>
        /// Recording an operation also fires the edited callback, so callers report an edit once by
        /// recording it, without a separate notification.
        /// </summary>
        public void addOperationRecord(OperationRecord record)
        {
            _recordList.addOperation(record);
            callOnEdited();
        }

        /// <summary>
        /// Inserts a breakpoint into the history list; its grouping rules live in
        /// OperationRecordList.
        /// </summary>
        public void addRecordBreakpoint()
        {
            _recordList.addBreakpoint();
        }

        /// <summary>
        /// Records appending a target checker. Like the other operations it stores the node id, not
        /// the node, and resolves it again each time; if no ActiveEntryNode has that id, nothing
        /// happens.
        /// </summary>
        private class AddTargetCheckerOperation : GraphOperation
        {
            private int _nodeId;
            public AddTargetCheckerOperation(ActionNodeGraphCtrl graphCtrl, ActiveEntryNode node) : base(graphCtrl)
            {
                _nodeId = node.id;
            }

            /// <summary>
            /// Removes the last checker, which matches redo only while additions land at the end of
            /// the list.
            /// </summary>
            public override void undo()
            {
                if (_graphCtrl.getActionNode(_nodeId) is ActiveEntryNode activeEntryNode)
                    _graphCtrl.removeTargetChecker(activeEntryNode, activeEntryNode.targetCheckerList.Count - 1);
            }

            public override void redo()
            {
                if (_graphCtrl.getActionNode(_nodeId) is ActiveEntryNode activeEntryNode)
                    _graphCtrl.addTargetChecker(activeEntryNode);
            }
        }

        /// <summary>
        /// Records removing a target checker. The checker is snapshotted into a
        /// SerializableTargetChecker at construction time, so undo can rebuild it after the
        /// original is gone.
        /// </summary>
        private class RemoveTargetCheckerOperation : GraphOperation
        {
            private int _nodeId;
            private int _removeIndex;
            private SerializableTargetChecker _removedTargetChecker;

            public RemoveTargetCheckerOperation(ActionNodeGraphCtrl graphCtrl, ActiveEntryNode node, int index,
                TouhouCardEngine.TargetChecker targetChecker) : base(graphCtrl)
            {
                _nodeId = node.id;
                _removeIndex = index;
                _removedTargetChecker = new SerializableTargetChecker(targetChecker);
            }

            /// <summary>
            /// Rebuilds the checker at its original index and refreshes the node's item directly,
            /// rather than going through removeTargetChecker's counterpart.
            /// </summary>
            public override void undo()
            {
                var node = _graphCtrl.getActionNode(_nodeId);
                if (node is ActiveEntryNode activeEntryNode)
                {
                    var removedTargetChecker = _removedTargetChecker.toTargetChecker();
                    activeEntryNode.InsertTargetChecker(_removeIndex, removedTargetChecker);
                    var actionNodeItem = _graphCtrl.getActionNodeItem(node);
                    _graphCtrl.updateActiveEntryNode(actionNodeItem, activeEntryNode);
                }
            }

            public override void redo()
            {
                if (_graphCtrl.getActionNode(_nodeId) is ActiveEntryNode activeEntryNode)
                    _graphCtrl.removeTargetChecker(activeEntryNode, _removeIndex);
            }
        }

        /// <summary>
        /// Records a target-type change of one checker. Replay uses the stored index, so it must
        /// still address the same checker when undo or redo runs.
        /// </summary>
        private class ChangeTargetCheckerTypeOperation : GraphOperation
        {
            private int _nodeId;
            private int _index;
            private string _beforeValue;
            private string _afterValue;

            public ChangeTargetCheckerTypeOperation(ActionNodeGraphCtrl graphCtrl, ActiveEntryNode node, int index,
                string beforeValue, string afterValue) : base(graphCtrl)
            {
                _nodeId = node.id;
                _index = index;
                _beforeValue = beforeValue;
                _afterValue = afterValue;
            }

            public override void undo()
            {
                var node = _graphCtrl.getActionNode(_nodeId);
                if (node is ActiveEntryNode activeEntryNode)
                {
                    activeEntryNode.targetCheckerList[_index].targetType = _beforeValue;
                    var actionNodeItem = _graphCtrl.getActionNodeItem(node);
                    _graphCtrl.updateActiveEntryNode(actionNodeItem, activeEntryNode);
                }
            }

            public override void redo()
            {
                var node = _graphCtrl.getActionNode(_nodeId);
                if (node is ActiveEntryNode activeEntryNode)
                {
                    activeEntryNode.targetCheckerList[_index].targetType = _afterValue;
                    var actionNodeItem = _graphCtrl.getActionNodeItem(node);
                    _graphCtrl.updateActiveEntryNode(actionNodeItem, activeEntryNode);
                }
            }
        }

        /// <summary>
        /// Same before/after pattern as the type change, applied to the checker's errorTip and
        /// followed by a refresh of the node's item.
        /// </summary>
        private class ChangeTargetCheckerErrorTipOperation : GraphOperation
        {
            int _nodeId;
            int _index;

            public ChangeTargetCheckerErrorTipOperation(ActionNodeGraphCtrl graphCtrl, ActiveEntryNode node, int index,
                string beforeValue, string afterValue) : base(graphCtrl)
            {
                _nodeId = node.id;
                _index = index;
                _beforeValue = beforeValue;
                _afterValue = afterValue;
            }

            string _beforeValue;
            string _afterValue;

            public override void undo()
            {
                var node = _graphCtrl.getActionNode(_nodeId);
                if (node is ActiveEntryNode activeEntryNode)
                {
                    activeEntryNode.targetCheckerList[_index].errorTip = _beforeValue;
                    var actionNodeItem = _graphCtrl.getActionNodeItem(node);
                    _graphCtrl.updateActiveEntryNode(actionNodeItem, activeEntryNode);
                }
            }

            public override void redo()
            {
                var node = _graphCtrl.getActionNode(_nodeId);
                if (node is ActiveEntryNode activeEntryNode)
                {
                    activeEntryNode.targetCheckerList[_index].errorTip = _afterValue;
                    var actionNodeItem = _graphCtrl.getActionNodeItem(node);
                    _graphCtrl.updateActiveEntryNode(actionNodeItem, activeEntryNode);
                }
            }
        }

        /// <summary>
        /// Records adding an effect property by name. undo removes it by that name; redo recreates
        /// it from the stored type and value. Both then refresh the property list UI.
        /// </summary>
        private class AddEffectPropertyOperation : GraphOperation
        {
            private string _propertyName;
            private UI.NodeValueType _type;
            private object _value;

            public AddEffectPropertyOperation(ActionNodeGraphCtrl graphCtrl, UI.PropertyItemInfo propItem) : this(graphCtrl,
                propItem.propertyName, propItem.type, propItem.value)
            {
            }

            public AddEffectPropertyOperation(ActionNodeGraphCtrl graphCtrl, string propertyName, UI.NodeValueType type,
                object value) : base(graphCtrl)
            {
                _propertyName = propertyName;
                _type = type;
                _value = value;
            }

            public override void undo()
            {
                _graphCtrl._effect.removeProp(_propertyName);
                _graphCtrl.updateEffectProperties();
            }

            public override void redo()
            {
                _graphCtrl.createEffectProperty(_propertyName, _type, _value);
                _graphCtrl.updateEffectProperties();
            }
        }

        /// <summary>
        /// Exact inverse of AddEffectPropertyOperation, built from the property item that was
        /// removed.
        /// </summary>
        private class RemoveEffectPropertyOperation : GraphOperation
        {
            private string _propertyName;
            private UI.NodeValueType _type;
            private object _value;

            public RemoveEffectPropertyOperation(ActionNodeGraphCtrl graphCtrl, UI.PropertyItemInfo propItem) : base(
                graphCtrl)
            {
                _propertyName = propItem.propertyName;
                _type = propItem.type;
                _value = propItem.value;
            }

            public override void undo()
            {
                _graphCtrl.createEffectProperty(_propertyName, _type, _value);
                _graphCtrl.updateEffectProperties();
            }

            public override void redo()
            {
                _graphCtrl._effect.removeProp(_propertyName);
                _graphCtrl.updateEffectProperties();
            }
        }

        /// <summary>
        /// Records a value change of one effect property, addressed by name.
        /// </summary>
        private class ChangeEffectPropertyValueOperation : GraphOperation
        {
            private string _name;
            private object _beforeValue;
            private object _afterValue;

            public ChangeEffectPropertyValueOperation(ActionNodeGraphCtrl graphCtrl, string name, object beforeValue,
                object afterValue) : base(graphCtrl)
            {
                _name = name;
                _beforeValue = beforeValue;
                _afterValue = afterValue;
            }

            /// <summary>
            /// Shared by undo and redo. The value goes through cloneValue before setProp, and only
            /// that property's UI item is refreshed.
            /// </summary>
            void setValue(object value)
            {
                value = value.cloneValue();
                _graphCtrl._effect.setProp(_name, value);
                _graphCtrl.updatePropertyItem(_name);
            }

            public override void undo()
            {
                setValue(_beforeValue);
            }

            public override void redo()
            {
                setValue(_afterValue);
            }
        }

        /// <summary>
        /// Card-pool picker source for an effect property. Confirm passes the first selected pool,
        /// or null, together with propName and propIndexes.
        /// </summary>
        public class CardPoolSelectSourceEffectProperty : CardPoolSelectSource
        {
            public string propName;
            public int[] propIndexes;
            private ActionNodeGraphCtrl _editor;

            public CardPoolSelectSourceEffectProperty(ActionNodeGraphCtrl editor, IEnumerable<ICardPoolReference> poolRef) : base(poolRef)
            {
                _editor = editor;
            }

            public override bool Confirm()
            {
                _editor.selectCardPoolForEffectProperty(propName, propIndexes, _selectedCardPools.FirstOrDefault()?.ToReference());
                return true;
            }
        }

        /// <summary>
        /// Base of the operations here, giving each access to the controller whose graph and UI it
        /// changes.
        /// </summary>
        private abstract class GraphOperation : OperationRecord
        {
            protected ActionNodeGraphCtrl _graphCtrl;

            public GraphOperation(ActionNodeGraphCtrl graphCtrl)
            {
                _graphCtrl = graphCtrl;
            }
        }

        /// <summary>
        /// Records a node creation. The node is serialized at construction, so redo can recreate it
        /// after undo has removed it.
        /// </summary>
        private class CreateNodeOperation : GraphOperation
        {
            private int _nodeID;
            private SerializableNode _seriNode;

            public CreateNodeOperation(ActionNodeGraphCtrl graphCtrl, Node node) : base(graphCtrl)
            {
                _nodeID = node.id;
                _seriNode = node.ToSerializable();
            }

            /// <summary>
            /// Looks the node up by id and does nothing if it is no longer in the graph.
            /// </summary>
            public override void undo()
            {
                var nodeToDelete = _graphCtrl.graph.nodes.FirstOrDefault(x => x.id == _nodeID);
                if (nodeToDelete == null)
                    return;
                _graphCtrl.removeActionNode(nodeToDelete);
            }

            /// <summary>
            /// Deserializes the node, adds it to the graph, defines it with the node definer, then
            /// builds its UI. Being async void, redo returns before applyNode finishes.
            /// </summary>
            public override async void redo()
            {
                var nodeDefiner = _graphCtrl.getNodeDefiner();
                var node = _seriNode.ToNode(_graphCtrl.graph);
                _graphCtrl.graph.addNode(node);
                nodeDefiner.Define(node);
                await _graphCtrl.applyNode(node);
            }
        }

        /// <summary>
        /// Mirror of CreateNodeOperation: undo recreates the node from the snapshot taken before
        /// deletion, and redo removes it again by id.
        /// </summary>
        private class DeleteNodeOperation : GraphOperation
        {
            private int _nodeID;
            private SerializableNode _seriNode;
            public DeleteNodeOperation(ActionNodeGraphCtrl graphCtrl, Node node) : base(graphCtrl)
            {
                _nodeID = node.id;
                _seriNode = node.ToSerializable();
            }

            /// <summary>
            /// Same rebuild sequence as CreateNodeOperation.redo, so a restored node is defined and
            /// displayed the same way as a re-created one.
            /// </summary>
            public override async void undo()
            {
                var nodeDefiner = _graphCtrl.getNodeDefiner();
                var node = _seriNode.ToNode(_graphCtrl.graph);
                _graphCtrl.graph.addNode(node);
                nodeDefiner.Define(node);
                await _graphCtrl.applyNode(node);
            }

            public override void redo()
            {
                var nodeToDelete = _graphCtrl.graph.nodes.FirstOrDefault(x => x.id == _nodeID);
                if (nodeToDelete == null)
                    return;
                _graphCtrl.removeActionNode(nodeToDelete);
            }
        }

        private partial class ConnectOperation : GraphOperation
        {
            /// <summary>
            /// Both ends are stored as node id plus port name; _destParamIndex selects which
            /// parameter slot of the destination port is meant.
            /// </summary>
            private int _srcNodeId;
            private string _srcName;
            private int _destNodeId;
            private string _destName;
            private int _destParamIndex;

            public ConnectOperation(ActionNodeGraphCtrl graphCtrl, Node srcNode, string srcName, Node destNode,
                string destName, int destParamIndex) : base(graphCtrl)
            {
                _srcNodeId = srcNode.id;
                _srcName = srcName;
                _destNodeId = destNode.id;
                _destName = destName;
                _destParamIndex = destParamIndex;
            }

            /// <summary>
            /// Builds the record from an existing connection's source and destination ends.
            /// </summary>
            public ConnectOperation(ActionNodeGraphCtrl graphCtrl, NodeConnection connection) : this(graphCtrl,
                connection.source, connection.destination)
            {
            }
        }

        #endregion
    }
}
