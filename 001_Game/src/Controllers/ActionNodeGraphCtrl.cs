/*
 * Runs the editor panel for action node graphs. It shows one of three kinds of edit target (a
 * generated action define, a generated rule logic or a generated effect), translates node, port
 * and event names for display, and handles copy, paste and delete of selected nodes. display is
 * the entry point: it clears the recorded operations, fills the value-input lookup tables, shows
 * and resets the panel, then opens the target by its type. Pasting routes nodes through a detached
 * ActionGraph. The nodes get fresh ids and a recentred position before they join the live graph,
 * and each created node and connection is recorded as an operation.
 */
using MukioI18n;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using TouhouCardEngine;
using BJSYGameCore;
using BJSYGameCore.UI;
using Game;
using System.Linq;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using Game.UndoRedo;

namespace Controllers
{
    internal partial class ActionNodeGraphCtrl : GameObjectCtrl<MainSceneCtrl>, IUICtrl
    {
        /// <summary>
        /// Localizable HTML fragments used to build a node's help document; each template's {0}
        /// receives the node-specific text.
        /// </summary>
        [TranslateMsg("节点帮助的标题，{0}是节点名称")]
        private const string EDITOR_NODE_DOC_TITLE_TEMPLATE = "<h2>{0}</h2>";
        [TranslateMsg("节点参数列表的标题")]
        private const string EDITOR_NODE_DOC_PARAMETER_TITLE = "<h3>参数列表</h3>";
        [TranslateMsg("节点输入参数")]
        private const string EDITOR_NODE_DOC_INPUT_PARAMETERS = "<p>输入参数</p>";
        [TranslateMsg("节点输出参数")]
        private const string EDITOR_NODE_DOC_OUTPUT_PARAMETERS = "<p>输出参数</p>";
        /// <summary>
        /// The attribute lists five format slots, but the default text places only {0} (name), {1}
        /// (type) and {4} (comment), so the array and parameter arguments do not appear unless a
        /// translation uses them.
        /// </summary>
        [TranslateMsg("参数模板。{0}: 参数名称, {1}: 参数类型, {2}: 数组, {3}: 参数, {4}: 注释")]
        private const string EDITOR_NODE_DOC_PARAMETER_TEMPLATE = "<li>{0}({1}): {4}</li>";
        [TranslateMsg("节点说明模板, {0} 为节点自带说明", "节点文档说明")]
        private const string EDITOR_NODE_DOC_SUMMARY_TEMPLATE = "<p>{0}</p>";
        [TranslateMsg("节点分类模板, {0} 为分类名称")]
        private const string EDITOR_NODE_DOC_CATEGORY_TEMPLATE = "<p><b>分类</b>: {0}</p>";
        [TranslateMsg("节点过期模板")]
        private const string EDITOR_NODE_DOC_OBSOLETE_TEMPLATE = "<p><b>此节点已被废弃，可能在后续版本中删除。</b>{0}</p>";
        [TranslateMsg("节点示例标题")]
        private const string EDITOR_NODE_DOC_EXAMPLE_TITLE = "<h3>示例</h3>";
        [TranslateMsg("节点示例模板, {0} 为节点自带说明", "节点文档示例")]
        private const string EDITOR_NODE_DOC_EXAMPLE_TEMPLATE = "<p>{0}</p>";

        /// <summary>
        /// Public localizable names so other code can show entry nodes, effect types and parameter
        /// labels in the current language.
        /// </summary>
        [TranslateMsg("编辑器-参数名称-目标增益（自定义光环-更新动作-输出值）")]
        public const string EDITOR_PARAM_NAME_TARGET_BUFF = "目标增益";
        [TranslateMsg("编辑器-节点名称-主动效果入口节点")]
        public const string EDITOR_NODE_NAME_ACTIVE_ENTRY_NODE = "主动效果入口";
        [TranslateMsg("编辑器-节点名称-被动效果入口节点")]
        public const string EDITOR_NODE_NAME_PASSIVE_ENTRY_NODE = "被动效果入口";
        [TranslateMsg("编辑器-节点名称-光环效果入口节点")]
        public const string EDITOR_NODE_NAME_AURA_ENTRY_NODE = "光环效果入口";

        [TranslateMsg("编辑器-效果类型-主动效果")]
        public const string EDITOR_ENUM_EFFECT_TYPE_ACTIVE = "主动效果";
        [TranslateMsg("编辑器-效果类型-被动效果")]
        public const string EDITOR_ENUM_EFFECT_TYPE_PASSIVE = "被动效果";
        [TranslateMsg("编辑器-效果类型-事件效果")]
        public const string EDITOR_ENUM_EFFECT_TYPE_EVENT = "事件效果";
        [TranslateMsg("编辑器-效果类型-光环效果")]
        public const string EDITOR_ENUM_EFFECT_TYPE_AURA = "光环效果";

        /// <summary>
        /// Error texts for adding an event entry node: one for an effect that is not an event
        /// effect, one for an event effect that already has an entry node.
        /// </summary>
        [TranslateMsg("编辑器-错误提示")]
        public const string EDITOR_ERROR_CREATE_ENTRY_FOR_NON_EVENT_EFFECT = "非事件效果不能添加事件入口节点。";
        [TranslateMsg("编辑器-错误提示")]
        public const string EDITOR_ERROR_ALREADY_HAS_EVENT_ENTRY = "该事件效果已包含入口节点，请将其删除。";

        [SerializeField]
        UI.ActionNodeGraphPanel _ui;

        [SerializeField]
        bool _isReadonly;

        ConfigManager _config;
        /// <summary>
        /// The graph currently being edited; pasted nodes and connections are added to it.
        /// </summary>
        TouhouCardEngine.ActionGraph graph;
        GeneratedEffect _effect;
        /// <summary>
        /// Holds a port while a connection drag is in progress.
        /// </summary>
        IPort _connectingPort;
        /// <summary>
        /// Node whose input values are being edited; deleteSelection sets it to null so it cannot
        /// point at a removed node.
        /// </summary>
        Node _curEditNode;
        int[] _curEditNodeInputDefaultValueItemIndexes;

        /// <summary>
        /// Localizable labels for specific node parameters and for operator enum values shown in
        /// dropdowns.
        /// </summary>
        [TranslateMsg("节点参数 PropertyName")]
        private const string EDITOR_PARAM_PROPERTY_NAME = "属性名";
        [TranslateMsg("节点参数 DamageEvent")]
        private const string EDITOR_PARAM_DAMAGE_EVENT = "伤害事件";
        [TranslateMsg("节点参数 DamageSource")]
        private const string EDITOR_PARAM_DAMAGE_SOURCE = "伤害来源";
        [TranslateMsg("节点参数 Amount")]
        private const string EDITOR_PARAM_DAMAGE_AMOUNT = "伤害量";
        [TranslateMsg("节点参数 Target")]
        private const string EDITOR_PARAM_TARGET = "目标";

        [TranslateMsg("整数运算符，加法 +")]
        private const string EDITOR_ENUM_INT_OPERATOR_ADD = "加";
        [TranslateMsg("整数运算符，减法 -")]
        private const string EDITOR_ENUM_INT_OPERATOR_SUB = "减";
        [TranslateMsg("整数运算符，乘法 *")]
        private const string EDITOR_ENUM_INT_OPERATOR_MUL = "乘";
        [TranslateMsg("整数运算符，除法 /")]
        private const string EDITOR_ENUM_INT_OPERATOR_DIV = "除";
        [TranslateMsg("整数运算符，取模 %")]
        private const string EDITOR_ENUM_INT_OPERATOR_MOD = "取模";
        [TranslateMsg("逻辑运算符，取反 !")]
        private const string EDITOR_ENUM_LOGIC_OPERATOR_NOT = "非";
        [TranslateMsg("逻辑运算符，逻辑与 &&")]
        private const string EDITOR_ENUM_LOGIC_OPERATOR_AND = "与";
        [TranslateMsg("逻辑运算符，逻辑或 ||")]
        private const string EDITOR_ENUM_LOGIC_OPERATOR_OR = "或";

        [TranslateMsg("比较运算符，等于 ==")]
        private const string EDITOR_ENUM_CMP_OPERATOR_EQUAL = "等于";
        [TranslateMsg("比较运算符，不等于 !=")]
        private const string EDITOR_ENUM_CMP_OPERATOR_UNEQUAL = "不等于";
        [TranslateMsg("比较运算符，大于 >")]
        private const string EDITOR_ENUM_CMP_OPERATOR_GREATER = "大于";
        [TranslateMsg("比较运算符，大于等于 >=")]
        private const string EDITOR_ENUM_CMP_OPERATOR_GREATER_EQUAL = "大于等于";
        [TranslateMsg("比较运算符，小于 <")]
        private const string EDITOR_ENUM_CMP_OPERATOR_LESS = "小于";
        [TranslateMsg("比较运算符，小于等于 <=")]
        private const string EDITOR_ENUM_CMP_OPERATOR_LESS_EQUAL = "小于等于";

        /// <summary>
        /// Title and body of the notice shown for an obsolete node; {0} in the body receives the
        /// node's own obsolete message.
        /// </summary>
        [TranslateMsg]
        private const string TITLE_NODE_OBSOLETE = "过时的节点";
        [TranslateMsg("参数0为节点自带的消息")]
        private const string MESSAGE_NODE_OBSOLETE = "此节点已被弃用，很可能在之后的版本中删除。\n{0}";

        /// <summary>
        /// Filled on each display call: card type values from the editor and the Name of every
        /// registered port type, which are also passed to the value input fields.
        /// </summary>
        string[] cardTypeValues;
        string[] typeValues;

        /// <summary>
        /// Of the three edit targets, getCurrentDisplayInfo reports the first one that is non-null,
        /// checking _effect first, then this, then _generatedRuleLogic.
        /// </summary>
        GeneratedActionDefine _generatedActionDefine;

        /// <summary>
        /// State for the card effect property that is currently being searched or picked.
        /// </summary>
        string _curCardSeekingEffectPropName;
        int[] _curCardSeekingEffectPropIndexes;

        /// <summary>
        /// Snapping state used while dragging a node onto a snap target.
        /// </summary>
        bool _nodeSnapped;
        NodeSnapTarget _currentNodeSnapTarget;
        GeneratedRuleLogic _generatedRuleLogic;

        #region Interfaces

        /// <summary>
        /// Clearing the operation records at the start of display keeps undo and redo from reaching
        /// into a graph that was open before.
        /// </summary>
        public void quitGraph()
        {
            _recordList.clear();
        }

        /// <summary>
        /// The setup order matters: lookup tables are pushed to the UI before the panel is
        /// activated and reset, so fields built while opening the target already have their name
        /// and value lists.
        /// </summary>
        public Task display(object editObject)
        {
            quitGraph();
            var typeInfos = GraphTypes.getAllPortTypeInfos();
            var keywordKeys = EditorManager.editorKeywords;
            var cardTagKeys = EditorManager.editorCardTags;
            cardTypeValues = game.editor.getCardTypes();
            // Graph type values are the short type names, for example Int32 rather than
            // System.Int32.
            typeValues = typeInfos.Select(i => i.type.Name).ToArray();

            // Each Names array is paired with its Values array by index, so the two must be built
            // from the same key sequence in the same order.
            var valueInputFieldProperties = new UI.ValueInputFieldProperties()
            {
                backText = game.lang._("返回"),
                graphTypeNames = game.editor.getEditorPortTypeNames(),
                graphTypeValues = typeValues,
                eventNames = eventEditorNames,
                eventValues = eventReferences,
                eventTriggerTimeNames = eventTriggerTimeEditorNames,
                eventTriggerTimeValues = eventTriggerTimes,
                cardTypeNames = game.editor.getCardTypeNames(),
                cardTypeValues = cardTypeValues,
                buffValues = game.editor.getBuffReferenceRecursions(),
                anyPileName = game.editor.getAnyPileName(),
                pileNames = game.editor.getAllPileNames(),
                pileValues = game.editor.getAllPileValues(),
                keywordNames = keywordKeys.Select(k => game.card.getKeywordName(k)).ToArray(),
                keywordValues = keywordKeys.ToArray(),
                cardTagNames = cardTagKeys.Select(t => game.card.getCardTagName(t)).ToArray(),
                cardTagValues = cardTagKeys.ToArray(),
                effectTagNames = getAllEffectTagNames(),
                effectTagValues = getAllEffectTagValues(),
                cardProperties = game.editor.getTranslatedCardProperties().ToArray(),
                defaultValueTypeName = game.editor.getDefaultValueTypeName(),
                valueTypeNames = game.editor.getValueTypeNameMaps()
            };
            _ui.initValueInputFieldProperties(valueInputFieldProperties);
            _ui.gameObject.SetActive(true);
            _ui.resetView();

            // The type tests run in this order and the first match wins; an object of any other
            // type, or null, leaves the panel shown and empty and returns an already completed
            // task.
            if (editObject is GeneratedActionDefine define)
                return openGeneratedActionDefine(define);

            if (editObject is GeneratedRuleLogic logic)
                return openGeneratedRuleLogic(logic);

            if (editObject is GeneratedEffect effect)
                return openActionGraph(effect);

            return Task.CompletedTask;
        }


        /// <summary>
        /// Only DisplayInfo carries an edit object. Any other UIDisplayInfo subtype throws instead
        /// of being ignored.
        /// </summary>
        public Task display(UIDisplayInfo uiDisplayInfo)
        {
            if (uiDisplayInfo is DisplayInfo displayInfo)
                return display(displayInfo.editObject);

            throw new NotSupportedException("Unsupported display info.");
        }

        /// <summary>
        /// Captures the current target so the same view can be restored later through
        /// display(UIDisplayInfo); with no target it wraps null, which display then treats as
        /// nothing to open.
        /// </summary>
        public UIDisplayInfo getCurrentDisplayInfo()
        {
            object editObject;
            if (_effect != null)
                editObject = _effect;
            else if (_generatedActionDefine != null)
                editObject = _generatedActionDefine;
            else if (_generatedRuleLogic != null)
                editObject = _generatedRuleLogic;
            else
                editObject = null;

            return new DisplayInfo(editObject);
        }

        public Task hide()
        {
            gameObject.SetActive(false);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Linear scan by exact, case-sensitive editorName; returns false when there are no action
        /// defines.
        /// </summary>
        public bool isActionDefineNameExist(string name)
        {
            foreach (var actionDefine in getActionDefines())
            {
                if (actionDefine.editorName == name)
                    return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Null or empty input gives an empty string. Otherwise a name found in the dictionary is
        /// replaced by its key before translation, and an unknown name is translated as it is.
        /// </summary>
        public string tryTranslateWithDict(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;
            if (_nameTextDict.TryGetValue(input, out var key))
                return game.i18n._(key);

            return game.i18n._(input);
        }

        /// <summary>
        /// Category, port and event variable names all follow the same lookup-then-translate
        /// pattern, each using an empty context.
        /// </summary>
        public string translateCategoryName(string category)
        {
            if (string.IsNullOrEmpty(category))
                return string.Empty;

            if (_nameTextDict.TryGetValue(category, out var key))
                return game.lang._p("", key);

            return game.lang._p("", category);
        }

        /// <summary>
        /// A null define passes a null name on, which yields an empty string.
        /// </summary>
        public string translateActionName(ActionDefine actionDefine)
        {
            return translateActionName(actionDefine?.editorName);
        }

        public string translateActionName(string actionName)
        {
            return tryTranslateWithDict(actionName);
        }

        public string translatePortName(IPort port)
        {
            return translatePortName(port?.define);
        }

        /// <summary>
        /// A null portDefine gives null args and a null display name, so the result is an empty
        /// string. When the define supplies display-name arguments, the overload that formats them
        /// into the translated text is used.
        /// </summary>
        public string translatePortName(PortDefine portDefine)
        {
            var args = portDefine?.getDisplayNameArgs();

            if (args == null || args.Length == 0)
                return translatePortName(portDefine?.getDisplayName());
            else
                return translatePortName(portDefine?.getDisplayName(), args);
        }

        public string translatePortName(string portName)
        {
            if (string.IsNullOrEmpty(portName))
                return string.Empty;

            if (_nameTextDict.TryGetValue(portName, out var key))
                return game.lang._p("", key);

            return game.lang._p("", portName);
        }

        /// <summary>
        /// Uses a parameter-name context instead of the empty context, so formatted port names can
        /// be translated separately from plain ones.
        /// </summary>
        public string translatePortName(string portName, params string[] args)
        {
            if (string.IsNullOrEmpty(portName))
                return string.Empty;

            if (_nameTextDict.TryGetValue(portName, out var key))
                return game.lang._p("节点参数名称", key, args);

            return game.lang._p("节点参数名称", portName, args);
        }

        public string translateEventVarName(string eventVarName)
        {
            if (string.IsNullOrEmpty(eventVarName))
                return string.Empty;

            if (_nameTextDict.TryGetValue(eventVarName, out var key))
                return game.lang._p("", key);

            return game.lang._p("", eventVarName);

        }

        public Vector2 getViewportCenter()
        {
            return _ui.getViewCenterPosition();
        }

        public void callOnEdited()
        {
            OnGraphEdited?.Invoke();
        }

        #region Copy Paste

        public bool isFocused()
        {
            return _ui.isFocused();
        }

        /// <summary>
        /// Copies nodes into a new detached graph. For each node, only connections whose source and
        /// destination nodes are both in the given set are kept, so links to unselected nodes are
        /// dropped. The result is the serializable form of that graph, and the graph itself is
        /// returned through buffer.
        /// </summary>
        public static SerializableActionNodeGraph copyNodes(IEnumerable<Node> nodes, out TouhouCardEngine.ActionGraph buffer)
        {
            buffer = new TouhouCardEngine.ActionGraph();
            foreach (var node in nodes)
            {
                buffer.addNode(node);
                // Contains on the node sequence re-enumerates it for every check, so a lazy query
                // as input is evaluated again each time.
                var clipConnections = buffer.getNodeConnections(node).Where(c => c != null && nodes.Contains(c.source?.node) && nodes.Contains(c.destination?.node));
                buffer.AddConnections(clipConnections);
            }

            return copyNodeGraph(buffer);
        }

        public static SerializableActionNodeGraph copyNodeGraph(TouhouCardEngine.ActionGraph buffer)
        {
            return new SerializableActionNodeGraph(buffer);
        }

        /// <summary>
        /// Rebuilds the clip graph with the definer, then moves every node so that the clip's
        /// bounding-box centre lands on pos. For example, with the centre at (100,50), pos at (0,0)
        /// and a node at (120,60), the node ends up at (20,10). Each node gets a new unique id in
        /// the target graph, and idMap maps old id to new id. The clip's connections are added
        /// unchanged; the returned clip graph lists the moved nodes and those connections.
        /// </summary>
        public static TouhouCardEngine.ActionGraph pasteNodes(SerializableActionNodeGraph seri, TouhouCardEngine.ActionGraph graph, Vector2 pos, INodeDefiner definer, out Dictionary<int, int> idMap)
        {
            var clipGraph = seri.toActionGraph(definer);

            var clipBounds = THHActionGraph.evaluateGraphRect(clipGraph);
            var clipCenter = clipBounds.center;

            idMap = new Dictionary<int, int>();
            foreach (var node in clipGraph.nodes)
            {
                var lastId = node.id;

                // The id is replaced before addNode so the pasted node cannot clash with ids
                // already in the target graph.
                node.id = graph.getUniqueNodeId();
                node.posX += pos.x - clipCenter.x;
                node.posY += pos.y - clipCenter.y;
                node.graph = graph;
                graph.addNode(node);

                idMap.Add(lastId, node.id);
            }

            graph.AddConnections(clipGraph.connections);
            return clipGraph;
        }

        /// <summary>
        /// Returns null when nothing is selected. Selected nodes that are not ActionNodes are left
        /// out, so entry nodes are never copied.
        /// </summary>
        public string copySelection()
        {
            var nodes = _ui.getSelectedNodes();
            if (nodes.Count() <= 0)
                return null;

            var buffer = copyNodes(nodes.Select(i => getActionNode(i)).Where(n => CanNodeBeCloned(n)), out _);
            return JsonHelper.toJson(buffer);
        }

        public Task pasteClipboard(string clipboard)
        {
            var pos = _ui.getViewCenterPosition();
            return pasteClipboard(clipboard, pos);
        }

        /// <summary>
        /// An empty clipboard does nothing. Each pasted node is applied and recorded before any
        /// connection is made, so connections are drawn between nodes that already exist and undo
        /// sees creations before connections.
        /// </summary>
        public async Task pasteClipboard(string clipboard, Vector2 pos)
        {
            if (string.IsNullOrEmpty(clipboard))
                return;

            var seri = JsonHelper.fromJson<SerializableActionNodeGraph>(clipboard);
            var definer = getNodeDefiner();
            var clipGraph = pasteNodes(seri, graph, pos, definer, out var idMap);

            foreach (var node in clipGraph.nodes)
            {
                await applyNode(node);
                addOperationRecord(new CreateNodeOperation(this, node));
            }
            foreach (var connection in clipGraph.connections)
            {
                // Connections for which IsInvalidConnection returns true are neither drawn nor
                // recorded.
                if (!IsInvalidConnection(connection))
                {
                    connectPorts4UI(connection.source, connection.destination);

                    addOperationRecord(new ConnectOperation(this, connection));
                }
            }

            // Clearing the selection afterwards means a later copy or delete does not act on the
            // old selection by mistake.
            _ui.clearSelection();
        }

        /// <summary>
        /// Only nodes that pass CanNodeBeDeleted are removed, so entry nodes other than event
        /// entries survive a delete.
        /// </summary>
        public void deleteSelection()
        {
            var deleteNodes = _ui.getSelectedNodes().Select(n => getActionNode(n)).Where(n => CanNodeBeDeleted(n));
            if (deleteNodes.Count() <= 0)
                return;

            // ToArray runs the lazy query once, before any node is removed, so the removals cannot
            // change which nodes are deleted.
            foreach (var node in deleteNodes.ToArray())
                removeActionNode(node);

            _curEditNode = null;
        }

        /// <summary>
        /// Maps each selected UI node to its graph node.
        /// </summary>
        public TouhouCardEngine.Node[] getSelectedNodes()
        {
            return _ui.getSelectedNodes().Select(n => getActionNode(n)).ToArray();
        }

        public static bool CanNodeBeCloned(Node node)
        {
            if (node == null)
                return false;

            if (!(node is ActionNode))
                return false;

            return true;
        }

        /// <summary>
        /// EventEntryNode is checked first because it is not an ActionNode: event entries can be
        /// deleted, while every other node that is not an ActionNode cannot.
        /// </summary>
        public static bool CanNodeBeDeleted(Node node)
        {
            if (node is EventEntryNode)
                return true;

            if (!(node is ActionNode))
                return false;

            return true;
        }

        /// <summary>
        /// Only action nodes whose define resolves to a GeneratedActionDefine can be opened for
        /// editing; built-in actions cannot.
        /// </summary>
        public bool CanNodeBeEdited(Node node)
        {
            return node is ActionNode actionNode && getActionDefine(actionNode.defineRef) is GeneratedActionDefine;
        }

        public static bool CanActionDefineBeCreated(ActionDefine define)
        {
            if (define == null)
                return false;

            return true;
        }

        /// <summary>
        /// Documentation opens only for action nodes whose define reference has cardPoolId 0; any
        /// other pool, or a node that is not an ActionNode, returns false.
        /// </summary>
        public static bool CanNodeOpenDocument(Node node)
        {
            var actionNode = node as ActionNode;
            if (actionNode == null)
                return false;

            if (actionNode.defineRef.cardPoolId != 0)
                return false;

            return true;
        }

        /// <summary>
        /// Same pool rule as CanNodeOpenDocument, applied to a node define: a define with no action
        /// define returns false.
        /// </summary>
        public static bool CanNodeDefineOpenDocument(NodeDefine node)
        {
            if (node.actionDefine == null)
                return false;

            if (node.actionDefine.cardPoolId != 0)
                return false;

            return true;
        }
        #endregion
    }
}
