/*
 * Migrates stored action graphs, effects and card defines to newer definitions. The
 * ReplaceActionNode methods each inspect one node's define reference. For listed ids they either
 * swap in a successor define and rebuild the node's ports, or rewrite the node's default values.
 * After a swap they rewire the old data flow, insert helper nodes, or hand the node to
 * migrateNodePorts, which moves connections and default values to the rebuilt ports by name and
 * type. updateDefineRef redirects references into built-in pools to their classic alternates in
 * pool 1. It returns null when nothing changed, so callers write back only real updates.
 */
using BJSYGameCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using Debug = UnityEngine.Debug;

namespace Game
{
    public partial class CardManager : Manager
    {

        /// <summary>
        /// Only references with pool id 0 are considered. Each listed old define maps to a new
        /// define and to the port name that carried its condition; for example, 111003 becomes
        /// 111012 with port "condition". An unlisted id leaves newDefineId at 0, and the node is
        /// not touched.
        /// </summary>
        void ReplaceActionNodeCardRef(ActionNode actionNode)
        {
            if (actionNode.defineRef == null) { return; }
            if (actionNode.defineRef.cardPoolId == 0)
            {
                // 更改动作
                var newDefineId = 0;
                var oldConditionName = default(string);
                var newConditionName = default(string);
                
                switch (actionNode.defineRef.defineId)
                {
                    case 111003:
                        newDefineId = 111012;
                        oldConditionName = "condition";
                        newConditionName = "condition";
                        break;
                    case 111006:
                        newDefineId = 111013;
                        oldConditionName = "condition";
                        newConditionName = "condition";
                        break;
                    case 212003:
                        newDefineId = 212005;
                        oldConditionName = "condition";
                        newConditionName = "condition";
                        break;
                    case 201011:
                        newDefineId = 201012;
                        oldConditionName = "filter";
                        newConditionName = "filter";
                        break;
                }

                if (newDefineId != 0)
                {
                    // 备份原有的连接
                    var oldConditionControlOutput = actionNode.getOutputPort<ControlOutput>(oldConditionName);
                    // The old condition was a control output wired into another node. The
                    // connection is found by its source port name. If it is an
                    // InvalidNodeConnection with no resolved destination, the other node is looked
                    // up by the stored destination id instead.
                    var oldCondNodeConn = actionNode.graph.getNodeConnections(actionNode).FirstOrDefault(c => c.source.name == oldConditionName);
                    var targetValueInput = oldCondNodeConn?.destination;
                    Node targetNode = null;
                    if (targetValueInput != null)
                    {
                        targetNode = targetValueInput.node;
                    }
                    else if (oldCondNodeConn is InvalidNodeConnection invalidConn)
                    {
                        targetNode = THHActionGraph.findNodeById(actionNode.graph, invalidConn.destNodeId);
                    }
                    // The first value output of that other node becomes the source for the new
                    // condition input. If there is no such node or output, the node is still
                    // redefined but left without that link.
                    var sourceValue = targetNode?.getOutputPorts<ValueOutput>()?.FirstOrDefault();
                    
                    // 移除原有的连接
                    if (oldConditionControlOutput != null && targetValueInput != null)
                    {
                        // The old link is removed only when both ends resolved; an invalid
                        // connection stays as it is.
                        actionNode.graph.disconnect(oldConditionControlOutput, targetValueInput);
                    }
                    
                    // 需要先将节点的动作类型改变，否则无法获取对应的输入参数
                    actionNode.defineRef = new ActionReference(0, newDefineId);
                    getLocalNodeDefiner().Define(actionNode);
                    // After Define, the node exposes the new define's ports, so the condition is
                    // now a value input fed by the other node. This reverses the direction of the
                    // original link.
                    var conditionPort = actionNode.getInputPort<ValueInput>(newConditionName);
                    // 改写连线
                    if (conditionPort != null && sourceValue != null)
                    {
                        actionNode.graph.connect(sourceValue, conditionPort);
                    }
                }
            }
        }

        /// <summary>
        /// For the two listed built-in defines, every input default value runs through
        /// updateDefineRef, and only the changed ones are written back.
        /// </summary>
        void ReplaceActionNode_MakeControlChoice(ActionNode actionNode)
        {
            var defineRef = actionNode.defineRef;
            if (defineRef == null)
            {
                return;
            }

            if (defineRef.isBuiltinReference(103002) || defineRef.isBuiltinReference(103003))
            {
                // ToArray snapshots the entries, so the loop does not walk the collection that
                // setInputDefaultValue writes to.
                foreach (var entry in actionNode.inputDefaultValues.ToArray())
                {
                    var migratedValue = updateDefineRef(entry.value);
                    if (migratedValue != null)
                    {
                        actionNode.setInputDefaultValue(entry.name, entry.paramIndex, migratedValue);
                    }
                }
            }
        }

        /// <summary>
        /// Each listed built-in define is swapped for its successor: the new define is loaded from
        /// the built-in pool and Define rebuilds the ports. Then new nodes are added to feed an
        /// input of the migrated node. Each branch returns, so at most one applies.
        /// </summary>
        void ReplaceActionNode_PauseTimer(ActionNode actionNode)
        {
            if (actionNode.defineRef == null)
            {
                return;
            }
            // Graph and position are captured for the local helpers, which place the new nodes to
            // the left of this node.
            var graph = actionNode.graph;
            var posX = actionNode.posX;
            var posY = actionNode.posY;
            if (actionNode.defineRef.isBuiltinReference(201005))
            {
                actionNode.defineRef = new ActionReference(0, 201017);
                actionNode.define = getActionDefine(builtinCardPoolReference, actionNode.defineRef.defineId);
                actionNode.Define();
                // The successor's "player" input is fed by the two helper nodes inserted here.
                addResourceConsumer("player");
                return;
            }
            if (actionNode.defineRef.isBuiltinReference(201004))
            {
                actionNode.defineRef = new ActionReference(0, 201016);
                actionNode.define = getActionDefine(builtinCardPoolReference, actionNode.defineRef.defineId);
                actionNode.Define();
                addResourceConsumer("player");
                return;
            }
            if (actionNode.defineRef.isBuiltinReference(202039))
            {
                actionNode.defineRef = new ActionReference(0, 202047);
                actionNode.define = getActionDefine(builtinCardPoolReference, actionNode.defineRef.defineId);
                actionNode.Define();
                // This successor instead gets one resource node wired into its "source" input.
                addResource("source");
                return;
            }
            
            // Creates one node from define 102001 at 800 units left and one from 102010 at 500
            // units left. The first's "return" feeds the second's "card", and the second's
            // "return" feeds inputName. For a node at x 1000, the helpers land at 200 and 500.
            void addResourceConsumer(string inputName)
            {
                const int newestConsumptionResourceDefine = 102001;
                const int selectResourceConsumption = 102010;
    
                // 在招式节点前增加一个用来可用值的消耗资源，并将输出连入招式端口
                var definePlayerResource = getActionDefine(builtinCardPoolReference, newestConsumptionResourceDefine);
                var nodeSelectResource = graph.createActionNode(definePlayerResource, posX - 800, posY);
                var defineSelectResource = getActionDefine(builtinCardPoolReference, selectResourceConsumption);
                var nodeConsumptionResource = graph.createActionNode(defineSelectResource, posX - 500, posY);
    
                // 连接动作
                var fromPort = nodeSelectResource.getOutputPort("return");
                var toPort = nodeConsumptionResource.getInputPort("card");
                var fromPort2 = nodeConsumptionResource.getOutputPort("return");
                var toPort2 = actionNode.getInputPort(inputName);
                graph.connect(fromPort, toPort);
                graph.connect(fromPort2, toPort2);
            }

            // Single-node variant: one 102001 node, 500 units left, whose "return" feeds inputName
            // directly.
            void addResource(string inputName)
            {
                const int newestConsumptionResourceDefine = 102001;

                var defineResource = getActionDefine(builtinCardPoolReference, newestConsumptionResourceDefine);
                var fromPort = graph.createActionNode(defineResource, posX - 500, posY).getOutputPort("return");
                var toPort = actionNode.getInputPort(inputName);
                graph.connect(fromPort, toPort);
            }
        }

        /// <summary>
        /// Uses the same swap pattern for three arrangement defines, followed by port migration. A
        /// node matching none of them is left unchanged.
        /// </summary>
        void ReplaceActionNode_CardArrangement(ActionNode actionNode)
        {
            if (actionNode.defineRef == null)
            {
                return;
            }
            if (actionNode.defineRef.isBuiltinReference(102002))
            {
                actionNode.defineRef = new ActionReference(0, 102032);
                actionNode.define = getActionDefine(builtinCardPoolReference, actionNode.defineRef.defineId);
                actionNode.Define();
                migrateCardArrangementPorts(actionNode);
                return;
            }
            if (actionNode.defineRef.isBuiltinReference(103005))
            {
                actionNode.defineRef = new ActionReference(0, 103024);
                actionNode.define = getActionDefine(builtinCardPoolReference, actionNode.defineRef.defineId);
                actionNode.Define();
                migrateCardArrangementPorts(actionNode);
                return;
            }
            if (actionNode.defineRef.isBuiltinReference(104003))
            {
                actionNode.defineRef = new ActionReference(0, 104017);
                actionNode.define = getActionDefine(builtinCardPoolReference, actionNode.defineRef.defineId);
                actionNode.Define();
                migrateCardArrangementPorts(actionNode);
            }
        }

        /// <summary>
        /// The old arrangement actions took a CardDefineSelect constant "select" where their
        /// replacements take a card type "type": the constant becomes the type, then the other
        /// connections and default values move to the new ports of the same name.
        /// </summary>
        void migrateCardArrangementPorts(ActionNode actionNode)
        {
            // Integers read back from a binary pool are of the smallest size that holds them.
            if (actionNode.getInputDefaultValue("select") is IConvertible select && !(select is int))
                actionNode.setInputDefaultValue("select", Convert.ToInt32(select));
            // Only a node that still holds a "select" default is upgraded. Without one, the
            // connections and values are just moved by migrateNodePorts.
            if (actionNode.hasInputDefaultValue("select"))
            {
                var context = new UpgradeContext { actionNode = actionNode };
                upgradeCardDefineSelect(ref context);
            }
            migrateNodePorts(actionNode);
        }

        /// <summary>
        /// After a node's ports were rebuilt for another define, moves its connections to the new
        /// ports of the same name and type and drops, with a warning, those and the default values
        /// that have no such port. An invalid connection to the node that now resolves by its ids
        /// and names is connected; the others stay for the caller to drop.
        /// </summary>
        void migrateNodePorts(Node node)
        {
            var graph = node.graph;
            // Connections are snapshotted because the loop disconnects and connects while walking
            // them.
            foreach (var connection in graph.connections.ToArray())
            {
                IPort source, destination;
                if (connection is InvalidNodeConnection invalid)
                {
                    // Invalid connections that do not touch this node are skipped. For the rest,
                    // both ends are resolved by stored node id, port name and param index, and one
                    // that still fails to resolve is left in place.
                    if (invalid.srcNodeId != node.id && invalid.destNodeId != node.id)
                        continue;
                    source = graph.findNodeById(invalid.srcNodeId)?.getOutputPort(invalid.srcPortName);
                    destination = findInputPort(graph.findNodeById(invalid.destNodeId), invalid.destPortName, invalid.destParamIndex);
                    if (source == null || destination == null)
                        continue;
                }
                else
                {
                    // A stale port belongs to this node but is no longer among its current ports,
                    // so it came from the old define. A connection with neither end stale is
                    // already valid.
                    var staleSource = isStalePort(node, connection.source);
                    var staleDestination = isStalePort(node, connection.destination);
                    if (!staleSource && !staleDestination)
                        continue;
                    // Each stale end is replaced by the current port of the same name (and param
                    // index for a value input; -1 means a plain lookup). The replacement is used
                    // only if its port kind and value type equal the old port's; otherwise the end
                    // becomes null.
                    source = staleSource ? matchPort(node.getOutputPort(connection.source.name), connection.source) : connection.source;
                    destination = staleDestination ? matchPort(findInputPort(node, connection.destination.name, (connection.destination as ValueInput)?.paramIndex ?? -1), connection.destination) : connection.destination;
                }
                // The old connection is removed in every case that reaches here, so a reconnected
                // one is replaced rather than duplicated, and an unmatched one is dropped.
                graph.disconnect(connection);
                if (source != null && destination != null)
                    graph.connect(source, destination);
                else
                    Debug.LogWarning($"节点{node}的新定义中没有同名同类型的端口，移除连线{connection}");
            }
            // Default values are matched by name only, so a value whose param index no longer
            // exists under a surviving name is kept.
            foreach (var value in node.inputDefaultValues.ToArray())
            {
                if (!node.inputPorts.Any(p => p.name == value.name))
                {
                    node.removeInputDefaultValue(value.name, value.paramIndex);
                    Debug.LogWarning($"节点{node}的新定义中没有端口{value.name}，移除默认值{value}");
                }
            }

            static bool isStalePort(Node node, IPort port)
            {
                return port != null && port.node == node && !node.inputPorts.Contains(port) && !node.outputPorts.Contains(port);
            }
            static IPort matchPort(IPort port, IPort old)
            {
                // Both sides having no define also counts as a match, since the two null results
                // compare equal.
                return port != null && port.define?.GetPortType() == old.define?.GetPortType() && port.define?.type == old.define?.type ? port : null;
            }
            static IPort findInputPort(Node node, string name, int paramIndex)
            {
                // A negative index means a plain input, otherwise the indexed parameter port; a
                // null node yields null.
                return paramIndex < 0 ? node?.getInputPort(name) : node?.getParamInputPort(name, paramIndex);
            }
        }


        void updateCardRefInEffect(GeneratedEffect effect)
        {
            // 效果属性中的引用
            updateDefineRefInProperties(effect);
        }

        /// <summary>
        /// Writes back only the properties that updateDefineRef replaced; a null result means the
        /// value stays as it is.
        /// </summary>
        void updateDefineRefInProperties(GeneratedEffect node)
        {
            foreach (var propName in node.getPropNames())
            {
                var value = node.getProp<object>(propName);
                var result = updateDefineRef(value);
                if (result != null)
                {
                    node.setProp(propName, result);
                }
            }
        }

        /// <summary>
        /// The character and skill references are read through their own accessors. Each one
        /// pointing into a built-in pool with a classic alternate is redirected to that id in pool
        /// 1, and the generic property pass follows.
        /// </summary>
        void updateCardRefInDefine(CardDefine define)
        {
            // CATEGORY.character
            var charRef = CATEGORY.getCharacterRef(define);
            if (charRef != null && isBuiltinCardPool(charRef.cardPoolId))
            {
                if (ClassicCardID.tryGetClassicAlternateOfBuiltin(charRef.defineId, out var classicId))
                {
                    var classicRef = new DefineReference(1, classicId);
                    CATEGORY.setCharacterRef(define, classicRef);
                }
            }
            // THHCard.SkillRef
            var skillRef = THHCard.getSkillRef(define);
            if (skillRef != null && isBuiltinCardPool(skillRef.cardPoolId))
            {
                if (ClassicCardID.tryGetClassicAlternateOfBuiltin(skillRef.defineId, out var classicId))
                {
                    var classicRef = new DefineReference(1, classicId);
                    THHCard.setSkillRef(define, classicRef);
                }
            }
            // Every property, including arrays of references, then goes through updateDefineRef.
            foreach (var propName in define.getPropNames())
            {
                var value = define.getProp<object>(propName);
                var update = updateDefineRef(value);
                if(update != null)
                {
                    define.setProp<object>(propName, update);
                }
            }
        }

        /// <summary>
        /// Returns a replacement, or null when none is needed. A single built-in reference with a
        /// classic alternate becomes pool 1 with the alternate id. A sequence is copied to an array
        /// with each such element replaced: [A, null, B] with only A mapped gives [classic A, null,
        /// B]. The result is an array even if the input was another sequence type.
        /// </summary>
        object updateDefineRef(object value)
        {
            if (value is DefineReference defineRef)
            {
                if (isBuiltinCardPool(defineRef.cardPoolId))
                {
                    if (ClassicCardID.tryGetClassicAlternateOfBuiltin(defineRef.defineId, out var classicId))
                    {
                        // 牌坐标
                        return new DefineReference(1, classicId);
                    }
                }
            }
            else if (value is IEnumerable<DefineReference> _enumerable)
            {
                var _modified = false;
                // ToArray makes a fresh array, so the incoming value itself is never edited.
                var _defineRefArray = _enumerable.ToArray();
                for (var i = 0; i < _defineRefArray.Length; i++)
                {
                    var _item = _defineRefArray[i];
                    // Null entries pass through as null.
                    if (_item == null)
                    {
                        continue;
                    }
                    if (isBuiltinCardPool(_item.cardPoolId))
                    {
                        if (ClassicCardID.tryGetClassicAlternateOfBuiltin(_item.defineId, out var classicId))
                        {
                            // 牌坐标
                            _defineRefArray[i] = new DefineReference(1, classicId);
                            _modified = true;
                        }
                    }
                }
                // A sequence in which nothing was replaced returns null, so the caller keeps the
                // original.
                if (_modified)
                {
                    return _defineRefArray;
                }
            }
            else
            {
                // 其他类型（string、int等）直接返回null（不修改）
                return null;
            }

            return null;
        }

        /// <summary>
        /// Ranks a language group by the index of its key in the game's language list. A key
        /// missing from the list gets -1, ahead of every listed language in an ascending sort.
        /// </summary>
        int getLanguageOrder(IGrouping<string, string> group)
        {
            return Array.IndexOf(game.lang.getLanguages(), group.Key);
        }

    }
}
