/*
 * Runs an interactive node-graph editor on a Unity UI canvas. Nodes are cloned from a template
 * under a nodes root, and each link between an output port and an input port is stored as a
 * connection entry with its own line object. Pointer gestures are turned into events for
 * listeners: panning and box selection on the background, dragging nodes, and dragging from ports
 * to link or unlink them. The panel does not change the connection list or node positions for
 * those gestures; that happens only when connectNode, unconnectNode or moveActionNodeTo is called.
 * Lines are redrawn in LateUpdate after nodes report transform changes. Free-space queries use a
 * Region that is built lazily from the viewport and the node rects, and any change to the view or
 * the nodes discards it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BJSYGameCore;
using FreespaceFinder;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Awake reads the background trigger, scroll handler and both templates without null checks,
    /// so these serialized references must be assigned in the inspector before the object is
    /// enabled.
    /// </summary>
    public class ActionNodeGraphPanel : MonoBehaviour
    {
        #region Fields and Properties

        /// <summary>
        /// The box-selection start point is stored as an offset from _content's world position;
        /// updateSelectFrame adds _content.position back, so the start corner stays at the same
        /// graph point even if the content moves while the frame is open.
        /// </summary>
        [SerializeField] private Vector2 _selectFrameDragStartPosition;
        /// <summary>
        /// Handles zoom; Awake adds the background drag triggers to its GameObject, and
        /// isTouchZooming reads its touch-zoom state to suppress panning and dragging during a
        /// pinch.
        /// </summary>
        [Header("模板属性和UI控件")] [SerializeField] private ScaleScrollHandler _scaleScrollHandler;

        /// <summary>
        /// Its pointer-down and pointer-up callbacks start the long-press timer and decide whether
        /// a plain tap clears the node selection.
        /// </summary>
        [SerializeField] private EventTriggerWithoutUseEvent _backgroundEventTrigger;

        /// <summary>
        /// The panned and zoomed container; its localPosition and localScale are the view transform
        /// used by the free-space region, the view centre and resetView.
        /// </summary>
        [SerializeField] private RectTransform _content;

        /// <summary>
        /// Sized in its parent's local space by updateSelectFrame and shown only while a box
        /// selection is being dragged.
        /// </summary>
        [SerializeField] private RectTransform _selectFrameTrans;

        /// <summary>
        /// Its rect size, grown by the expansion vector and divided by zoom, gives the size of the
        /// free-space Region.
        /// </summary>
        [SerializeField] private RectTransform _viewPort;

        /// <summary>
        /// Node prefab. It is hidden in Awake when it sits under the nodes root, so it never shows
        /// up as a node, and initValueInputFieldProperties also configures it so that later clones
        /// inherit the settings.
        /// </summary>
        [Header("节点")] [SerializeField] private ActionNodeItem _actionNodeItemTemplate;

        /// <summary>
        /// Parent of all node clones; node anchoredPositions and every graph position in this class
        /// are in this transform's space.
        /// </summary>
        [SerializeField] private RectTransform _actionNodesRoot;

        /// <summary>
        /// Optional; when it is unassigned, showNodeDocument does nothing.
        /// </summary>
        [SerializeField] private Game.NodeDocument _nodeDocument;

        /// <summary>
        /// Line prefab cloned for every real connection and for the temporary line drawn during a
        /// port drag.
        /// </summary>
        [SerializeField] [Header("连接")] private ActionNodeGraphLine _ActionNodeGraphLineTemplate;

        /// <summary>
        /// Parent of connection lines and of the temporary "Slot" object that marks the pointer end
        /// when a port drag begins.
        /// </summary>
        [SerializeField] private RectTransform _actionNodeLineRoot;

        /// <summary>
        /// The node that received pointer-down. Pointer-up on the same node selects it, but
        /// beginning a drag clears this field, so a drag never counts as a click.
        /// </summary>
        [Header("杂项字段")] [SerializeField] private ActionNodeItem _pointerOverActionNodeItem;

        /// <summary>
        /// The node being dragged; onDragActionNodeItem ignores drag events from any other node.
        /// </summary>
        [SerializeField] private ActionNodeItem _dragItem;

        /// <summary>
        /// Anchored position minus the pointer's graph position, captured at drag start so the node
        /// keeps its grab point instead of snapping its pivot to the pointer.
        /// </summary>
        [SerializeField] private Vector2 _dragItemPositionOffset;

        /// <summary>
        /// Temporary line from a port to the pointer. A non-null value means a port drag is active,
        /// and the drag and end-drag port handlers return early without it.
        /// </summary>
        [SerializeField] private ActionNodeGraphLine _dragLine;

        /// <summary>
        /// Pointer world position minus _content.position at the start of a background pan;
        /// onBackgroundDrag subtracts it so the grabbed graph point stays under the pointer.
        /// </summary>
        [SerializeField] private Vector2 _backgroundDragStartPosition;

        // 框选状态
        private HashSet<ActionNodeItem> _selectedNodes = new HashSet<ActionNodeItem>();
        /// <summary>
        /// Every node made by createNode, in creation order. The template and the preview node are
        /// not in it. It drives clearGraph, the free-space region, box selection and setReadonly.
        /// </summary>
        [SerializeField] private List<ActionNodeItem> _actionNodeItemList = new List<ActionNodeItem>();
        /// <summary>
        /// One entry per link, each holding the output node and index, the input node and index,
        /// and its line. connectNode skips exact duplicates, and removeConnection destroys the line
        /// along with the entry.
        /// </summary>
        [SerializeField] private List<ActionNodeConnectionData> _connectionList = new List<ActionNodeConnectionData>();
        /// <summary>
        /// Set while the background is being dragged and cleared on any background or node
        /// end-drag; pointer-up on the background checks it so that finishing a drag does not clear
        /// the selection.
        /// </summary>
        private bool _isDragging;
        /// <summary>
        /// When true, port drags are ignored entirely; nodes get the same flag through setReadonly.
        /// </summary>
        private bool _isReadonly;
        /// <summary>
        /// Only one port is highlighted at a time; selectPort turns the previous one off before it
        /// stores the new one.
        /// </summary>
        private ActionNodeItemKnob _currentSelectedPort;
        /// <summary>
        /// The existing line hidden while its port is re-dragged. End-drag shows it again, and
        /// clearGraph nulls it because its line has been destroyed.
        /// </summary>
        private GameObject _dragHiddenConnection;
        /// <summary>
        /// Cached free-space map in region coordinates; null means stale, and the next query
        /// rebuilds it.
        /// </summary>
        private Region _graphRegion;
        /// <summary>
        /// Region size in graph units at build time, used to map graph coordinates into region
        /// coordinates.
        /// </summary>
        private Vector2 _graphRegionSize;
        /// <summary>
        /// A one-frame request flag: setFocused raises it and Update consumes it, so many callbacks
        /// in one frame cause a single EventSystem selection.
        /// </summary>
        private bool _focused;
        /// <summary>
        /// Raised whenever a node reports a transform update; LateUpdate turns any number of such
        /// reports in a frame into one redraw.
        /// </summary>
        private bool _linesDirty;
        /// <summary>
        /// 0.5 second long-press timer. It starts on background pointer-down, and the background
        /// drag handlers reset it.
        /// </summary>
        private BJSYGameCore.Timer _longPressTimer = new BJSYGameCore.Timer{duration = 0.5f};

        /// <summary>
        /// A single reusable node used as a placement preview. It is outside _actionNodeItemList,
        /// so it never blocks free-space checks or joins box selection.
        /// </summary>
        [Header("吸附预览/模拟")] [SerializeField]
        private ActionNodeItem _simulationNode;

        /// <summary>
        /// Shows or hides the preview node through alpha: 0.5 when a preview is set and 0 when
        /// hidden; the node stays active either way.
        /// </summary>
        [SerializeField] private CanvasGroup _simulationNodeCanvasGroup;
        [SerializeField] private RectTransform _previewLinesRoot;
        /// <summary>
        /// Preview links are kept apart from _connectionList, so updateNodeLines, removeNode and
        /// clearGraph never touch them; only disconnectPreviewPorts clears them.
        /// </summary>
        [SerializeField] private List<ActionNodeConnectionData> _previewLines;
        /// <summary>
        /// Cloned under _previewLinesRoot by createPreviewLine.
        /// </summary>
        [SerializeField] private ActionNodeGraphLine _previewLineTemplate;

        #endregion

        #region Events

        /// <summary>
        /// Raised when a port drag is dropped on an unconnected port of the opposite kind, with
        /// arguments in the order output node, output index, input node, input index. The panel
        /// does not add the link itself; that takes a call to connectNode.
        /// </summary>
        public event Action<ActionNodeItem, int, ActionNodeItem, int> onConnectNodes;

        /// <summary>
        /// Same argument order as onConnectNodes. Raised when the drop target is already linked, or
        /// when a drag is released away from any port and the release rule picks an existing link.
        /// </summary>
        public event Action<ActionNodeItem, int, ActionNodeItem, int> onUnconnectNodes;

        /// <summary>
        /// Raised once per node drag, after the grab offset is recorded.
        /// </summary>
        public event Action<ActionNodeItem> onBeginDragActionNode;

        /// <summary>
        /// Passes the node and the position it should move to in nodes-root space; the panel does
        /// not move the node, and moveActionNodeTo applies the position.
        /// </summary>
        public event Action<ActionNodeItem, Vector2> onMoveActionNode;

        public event Action<ActionNodeItem> onEndDragActionNode;

        /// <summary>
        /// The bool is true when the drag started on an output port and false for an input port;
        /// the int is that port's index.
        /// </summary>
        public event Action<ActionNodeItem, int, bool> onStartConnection;

        /// <summary>
        /// Raised at the end of each port drag that still had its drag line, whatever the outcome,
        /// with the same bool meaning as onStartConnection.
        /// </summary>
        public event Action<ActionNodeItem, int, bool> onEndConnection;

        /// <summary>
        /// This and the events below are re-raised from per-node callbacks, mostly after
        /// setFocused, so listeners see one event source for the whole graph.
        /// </summary>
        public event Action<ActionNodeItem, int, object> onNodeInputDefaultValueChanged;
        public event Action<ActionNodeItem, int, int[], ValueInputFieldButton> onClickActionNodeDefaultValueButton;

        public event Action<ActionNodeItem> onClickAddTargetCheckerButton;

        public event Action<ActionNodeItem, int, int> onTargetCheckerTypeValueChanged;

        public event Action<ActionNodeItem, int> onClickRemoveTargetCheckerButton;

        public event Action<ActionNodeItem, int, string> onTargetCheckerErrorTipValueChanged;

        public event Action onClickReturnButton;

        /// <summary>
        /// Raised by selectNode, including box selection, which re-selects overlapping nodes on
        /// every drag update.
        /// </summary>
        public event Action<ActionNodeItem> onNodeSelected;
        /// <summary>
        /// Raised by clearSelection for each live selected node and by deselectNode even when the
        /// node was not selected.
        /// </summary>
        public event Action<ActionNodeItem> onNodeDeselected;
        public event Action<ActionNodeItem> onNodeVisualEffectButtonClicked;
        /// <summary>
        /// Input and output port clicks are reported by port index as returned by the node's
        /// indexOfInput or indexOfOutput.
        /// </summary>
        public event Action<ActionNodeItem, int> onClickInputPort;
        public event Action<ActionNodeItem, int> onClickOutputPort;
        public event Action<string> onClickActionNodeObsoleteButton;
        public event Action<int> onClickActionNodeHelpButton;

        /// <summary>
        /// Effect property editor events, keyed by property name, forwarded from node items.
        /// </summary>
        public event Action onClickAddEffectPropertyButton;
        public event Action<string> onDeleteEffectProperty;
        public event Action<string, object> onEffectPropertyValueChanged;
        public event Action<string, int[], ValueInputFieldButton> onClickEffectPropertyButton;

        #endregion Events

        #region Lifecycle

        /// <summary>
        /// Wires background and zoom callbacks and installs the background drag triggers. It runs
        /// once, before any node is created.
        /// </summary>
        protected void Awake()
        {
            _backgroundEventTrigger.onPointerDown += onPointerDownBackgroundImage;
            _backgroundEventTrigger.onPointerUp += onPointerUpBackgroundImage;
            _scaleScrollHandler.onScroll += onScaleScrollCallback;

            // The template is hidden only when it lives under the nodes root; a template kept
            // elsewhere is left as it is.
            if (_actionNodeItemTemplate.transform.parent == _actionNodesRoot)
            {
                _actionNodeItemTemplate.gameObject.SetActive(false);
            }

            if (_ActionNodeGraphLineTemplate.transform.parent == _actionNodeLineRoot)
            {
                _ActionNodeGraphLineTemplate.gameObject.SetActive(false);
            }

            // Each drag phase gets its own EventTrigger component added to the scroll handler's
            // GameObject, so pan and box selection listen on the same surface that receives zoom
            // input.
            EventTrigger.Entry drag = new EventTrigger.Entry();
            drag.eventID = EventTriggerType.Drag;
            drag.callback.AddListener(onBackgroundDrag);
            _scaleScrollHandler.gameObject.AddComponent<EventTrigger>().triggers.Add(drag);

            EventTrigger.Entry beginDrag = new EventTrigger.Entry();
            beginDrag.eventID = EventTriggerType.BeginDrag;
            beginDrag.callback.AddListener(onBackgroundBeginDrag);
            _scaleScrollHandler.gameObject.AddComponent<EventTrigger>().triggers.Add(beginDrag);

            EventTrigger.Entry endDrag = new EventTrigger.Entry();
            endDrag.eventID = EventTriggerType.EndDrag;
            endDrag.callback.AddListener(OnBackgroundEndDrag);
            _scaleScrollHandler.gameObject.AddComponent<EventTrigger>().triggers.Add(endDrag);
        }

        /// <summary>
        /// Applying the selection here, outside the pointer callbacks that requested it, keeps the
        /// panel registered as the EventSystem's selected object once per frame.
        /// </summary>
        private void Update()
        {
            if (_focused)
            {
                _focused = false;
                // SerializeReferenceUIProxy、DropdownList等UI需要被视为处于选中状态
                EventSystem.current.SetSelectedGameObject(this.gameObject);
            }
        }

        /// <summary>
        /// LateUpdate runs after every Update, so lines follow node moves made in the same frame;
        /// the region is dropped as well because node rects may have changed.
        /// </summary>
        private void LateUpdate()
        {
            if (_linesDirty)
            {
                _linesDirty = false;
                updateNodeLines();
                clearFreePlaceCheckRegion();
            }
        }

        /// <summary>
        /// Starting the timer on press lets pointer-up tell a long press from a tap.
        /// </summary>
        private void onPointerDownBackgroundImage(EventTriggerWithoutUseEvent eventTrigger, BaseEventData eventData)
        {
            _longPressTimer.start();
            setFocused();
        }

        /// <summary>
        /// A 0.6 second press without dragging finds the timer expired, so it is reset and the
        /// selection is kept. A 0.2 second tap with no drag clears the selection. A tap that ended
        /// a drag keeps it because _isDragging is still true.
        /// </summary>
        private void onPointerUpBackgroundImage(EventTriggerWithoutUseEvent eventTrigger, BaseEventData eventData)
        {
            if (_longPressTimer.isExpired())
            {
                _longPressTimer.reset();
            }
            else if (!_isDragging)
            {
                clearSelection();
            }
            setFocused();
        }

        /// <summary>
        /// Zooming changes the graph area that the viewport covers, so the cached free-space region
        /// no longer matches.
        /// </summary>
        private void onScaleScrollCallback(ScaleScrollHandler handler, PointerEventData eventData)
        {
            clearFreePlaceCheckRegion();
            setFocused();
        }

        #endregion Lifecycle

        #region Public methods

        /// <summary>
        /// Builds a node through createNode, switches it to the plain action layout and invalidates
        /// the free-space region; the caller gets the node for later connectNode calls.
        /// </summary>
        public ActionNodeItem createActionNode(float posX, float posY, string nodeName, InputPortInfo[] inputViewData, PortItemInfo[] outputViewData, string obsoleteMsg = null, int nodeKey = -1, bool visualEffect = false)
        {
            var node = createNode(posX, posY, nodeName, inputViewData, outputViewData, obsoleteMsg, nodeKey, visualEffect);
            node.switchToActionNode();
            clearFreePlaceCheckRegion();
            return node;
        }

        /// <summary>
        /// Entry nodes always show the visual-effect button and get no obsolete message and a
        /// document key of -1; the target checkers are applied after the mode switch.
        /// </summary>
        public ActionNodeItem createActiveEntryNode(float posX, float posY, string nodeName,
            InputPortInfo[] inputViewData,
            string[] targetCheckerTypes, (int target, string type, string errorTip)[] targetCheckers,
            PortItemInfo[] outputViewData)
        {
            var item = createNode(posX, posY, nodeName, inputViewData, outputViewData, null, -1, true);
            item.switchToActiveEntryNode();
            item.setActiveEntry(targetCheckerTypes, targetCheckers);

            clearFreePlaceCheckRegion();

            return item;
        }

        /// <summary>
        /// Passes text to the document view when one is assigned; otherwise nothing happens.
        /// </summary>
        public void showNodeDocument(string str)
        {
            if (_nodeDocument)
            {
                _nodeDocument.Show(str);
            }
        }

        /// <summary>
        /// 双链接，某个APN节点的某个Port直接连接到一个节点的某个port
        /// </summary>
        public void connectNodeWithOutColor(ActionNodeItem node, int outputIndex, ActionNodeItem targetNode, int inputIndex, ActionNodeConnectionType connectionType)
        {
            // Throws instead of returning quietly, so a self-link reaching this method is treated
            // as a caller error.
            if (node == targetNode)
            {
                throw new ArgumentException("一个节点不能连接自己");
            }

            // An identical link, with all four of node, index, target and index matching, is
            // skipped without a message, which makes repeated calls harmless.
            if (_connectionList.Exists(c => c.outputNode == node && c.outputIndex == outputIndex && c.inputNode == targetNode && c.inputIndex == inputIndex))
            {
                return;
            }
            node.getOutput(outputIndex);
            targetNode.getOutput(inputIndex);

            // This line joins the two node GameObjects rather than port objects and gets no port
            // colours.
            var line = createLine(node.gameObject, targetNode.gameObject);
            _connectionList.Add(new ActionNodeConnectionData { outputNode = node, outputIndex = outputIndex, inputNode = targetNode, inputIndex = inputIndex, line = line });
        }

        /// <summary>
        /// Adds one link between a node's output port and another node's input port. It throws on a
        /// self-link, ignores exact duplicates, and logs and returns when either port index
        /// resolves to nothing.
        /// </summary>
        public void connectNode(ActionNodeItem node, int outputIndex, ActionNodeItem targetNode, int inputIndex, ActionNodeConnectionType connectionType)
        {
            if (node == targetNode)
            {
                throw new ArgumentException("一个节点不能连接自己");
            }

            if (_connectionList.Exists(c => c.outputNode == node && c.outputIndex == outputIndex && c.inputNode == targetNode && c.inputIndex == inputIndex))
            {
                return;
            }

            // Both ports are looked up first so that no line is created for a link that cannot be
            // drawn.
            var output = node.getOutput(outputIndex);
            var input = targetNode.getInput(inputIndex);
            if (!output || !input)
            {
                Debug.LogWarning($"不存在{node}:{outputIndex}与{targetNode}:{inputIndex}之间的连接");
                return;
            }

            // The line takes its start colour from the output port and its end colour from the
            // input port; updateNodeLines refreshes both later.
            var line = createLine(output.gameObject, input.gameObject, output.GetColor(), input.GetColor());
            _connectionList.Add(new ActionNodeConnectionData { outputNode = node, outputIndex = outputIndex, inputNode = targetNode, inputIndex = inputIndex, line = line });
        }

        /// <summary>
        /// 双取消连接，两个节点都得有取消连接
        /// </summary>
        public void unconnectNode(ActionNodeItem node, int ouputIndex, ActionNodeItem targetNode, int inputIndex)
        {
            // Only an exact four-field match is removed; other links on the same ports stay in
            // place.
            var index = _connectionList.FindIndex(c => c.outputNode == node && c.outputIndex == ouputIndex && c.inputNode == targetNode && c.inputIndex == inputIndex);
            if (index < 0)
            {
                Debug.LogWarning($"不存在{node}:{ouputIndex}与{targetNode}:{inputIndex}之间的连接");
                return;
            }

            removeConnection(index);
        }

        /// <summary>
        /// 取消连接所有节点
        /// </summary>
        /// <param name="node"></param>
        public void unconnectNodeAllInput(ActionNodeItem node)
        {
            // Removes every link that ends at this node's inputs. After RemoveAt the next entry
            // shifts into slot i, so i is stepped back to check it.
            for (var i = 0; i < _connectionList.Count; i++)
            {
                if (_connectionList[i].inputNode == node)
                {
                    removeConnection(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// The position is in nodes-root anchored space, the same space as the position passed to
        /// onMoveActionNode.
        /// </summary>
        public void moveActionNodeTo(ActionNodeItem item, Vector2 graphPosition)
        {
            (item.transform as RectTransform).anchoredPosition = graphPosition;
            item.SetDirty();
        }

        /// <summary>
        /// Drops the node from the list, queues its GameObject for destruction and removes every
        /// link that touches it. Unity destroys it at the end of the frame, so the node still
        /// compares equal inside the loop below.
        /// </summary>
        public void removeNode(ActionNodeItem node)
        {
            _actionNodeItemList.Remove(node);
            Destroy(node.gameObject);
            for (var i = 0; i < _connectionList.Count; i++)
            {
                if (_connectionList[i].inputNode == node || _connectionList[i].outputNode == node)
                {
                    removeConnection(i);
                    i--;
                }
            }

            clearFreePlaceCheckRegion();
        }

        /// <summary>
        /// Null entries are skipped because a destroyed node compares equal to null in Unity, so
        /// nodes already destroyed elsewhere do not break the loop.
        /// </summary>
        public void clearGraph()
        {
            for (var i = 0; i < _actionNodeItemList.Count; i++)
            {
                if (_actionNodeItemList[i] == null)
                {
                    continue;
                }

                Destroy(_actionNodeItemList[i].gameObject);
            }

            _actionNodeItemList.Clear();
            for (var i = 0; i < _connectionList.Count; i++)
            {
                if (_connectionList[i].line == null)
                {
                    continue;
                }

                Destroy(_connectionList[i].line.gameObject);
            }

            _connectionList.Clear();
            // The hidden line, if any, was among the lines just destroyed, so the reference is
            // dropped.
            _dragHiddenConnection = null;
            clearFreePlaceCheckRegion();
        }

        /// <summary>
        /// Converts the node's world position, which is its pivot, into nodes-root local space.
        /// </summary>
        public Vector2 getActionNodePosition(ActionNodeItem item)
        {
            Vector3 position = item.transform.position;
            position = _actionNodesRoot.InverseTransformPoint(position);
            return position;
        }

        /// <summary>
        /// Maps a world point, such as a pointer raycast hit, into the same graph space that node
        /// positions use.
        /// </summary>
        public Vector2 worldPositionToGraphPosition(Vector2 worldPosition)
        {
            return _actionNodesRoot.InverseTransformPoint(worldPosition);
        }

        /// <summary>
        /// Configures the template as well as the current nodes, so nodes created afterwards start
        /// with the same input field properties.
        /// </summary>
        public void initValueInputFieldProperties(ValueInputFieldProperties properties)
        {
            _actionNodeItemTemplate.initNodeInputFields(properties);
            foreach (var actionNodeItem in _actionNodeItemList)
            {
                actionNodeItem.initNodeInputFields(properties);
            }
        }

        /// <summary>
        /// Resets pan to zero and zoom to one, clears the port highlight and hides the selection
        /// frame; the node selection is not changed.
        /// </summary>
        public void resetView()
        {
            selectPort(null);
            _content.localPosition = Vector3.zero;
            _content.localScale = Vector3.one;

            _selectFrameTrans.gameObject.SetActive(false);

            clearFreePlaceCheckRegion();
        }

        /// <summary>
        /// Line colours are refreshed only when both ports still resolve, but endpoints are updated
        /// for every link, so each entry must still own a line.
        /// </summary>
        public void updateNodeLines()
        {
            foreach (var connection in _connectionList)
            {
                ActionNodeItemInput input = null;
                ActionNodeItemOutput output = null;
                if (connection.inputNode)
                {
                    input = connection.inputNode.getInput(connection.inputIndex);
                }

                if (connection.outputNode)
                {
                    output = connection.outputNode.getOutput(connection.outputIndex);
                }

                if (input && output)
                {
                    connection.line.SetColor(output.GetColor(), input.GetColor());
                }

                connection.line.UpdatePoints();
            }
        }

        public Vector2 getNodesRootPosition()
        {
            return _actionNodesRoot.anchoredPosition;
        }

        /// <summary>
        /// Undoes the content pan and zoom to get the graph point at the view centre. For example,
        /// an anchored position of (200, -100) at scale 2 gives (-100, 50).
        /// </summary>
        public Vector2 getViewCenterPosition()
        {
            return -new Vector2(_content.anchoredPosition.x / _content.localScale.y, _content.anchoredPosition.y / _content.localScale.y);
        }

        /// <summary>
        /// Returns the live set, not a copy; changing the selection while the caller is iterating
        /// makes the HashSet enumerator throw.
        /// </summary>
        public IEnumerable<ActionNodeItem> getSelectedNodes()
        {
            return _selectedNodes;
        }

        /// <summary>
        /// Destroyed nodes test false and are skipped without events, but they are still removed
        /// when the set is cleared.
        /// </summary>
        public void clearSelection()
        {
            foreach (var vARNodeItem in _selectedNodes)
            {
                if (vARNodeItem)
                {
                    vARNodeItem.deselect();
                    onNodeDeselected?.Invoke(vARNodeItem);
                }

            }

            _selectedNodes.Clear();
        }

        /// <summary>
        /// The HashSet ignores a duplicate, but select() and onNodeSelected still run again for a
        /// node that is already selected.
        /// </summary>
        public void selectNode(ActionNodeItem item)
        {
            _selectedNodes.Add(item);
            item.select();
            onNodeSelected?.Invoke(item);
        }

        public void deselectNode(ActionNodeItem item)
        {
            _selectedNodes.Remove(item);
            item.deselect();
            onNodeDeselected?.Invoke(item);
        }

        public bool isNodeSelected(ActionNodeItem item)
        {
            return _selectedNodes.Contains(item);
        }

        public void clearAndSelectNode(ActionNodeItem item)
        {
            clearSelection();
            selectNode(item);
        }

        /// <summary>
        /// pos is the rect's minimum corner in graph space, not its centre.
        /// </summary>
        public bool isNodePositionFree(Vector2 pos, Vector2 size)
        {
            return isNodePositionFree(new Rect(pos, size));
        }

        /// <summary>
        /// Shifts a graph-space rect into region coordinates with the current offset and asks
        /// whether it overlaps no node; the region is built on first use.
        /// </summary>
        public bool isNodePositionFree(Rect itemRect)
        {
            var region = getGraphFreePlaceCheckRegion();
            var pos = getGraphFreePlaceCheckRegionOffset();
            var rect = itemRect;
            rect.position += pos;
            bool isFree = region.ContainsFreeRect(rect);
            return isFree;
        }

        /// <summary>
        /// Uses the node's own rect, so the search starts from where the node already is.
        /// </summary>
        public Vector2 findFreeNodeCreatePosition(ActionNodeItem item)
        {
            return findFreeNodeCreatePosition(item.getNodeItemRect());
        }

        public Vector2 findFreeNodeCreatePosition(Rect itemRect)
        {
            return findFreeNodeCreatePosition(itemRect, itemRect.center);
        }

        /// <summary>
        /// Returns a centre position for a rect of itemRect's size. If the rect is already free,
        /// its centre comes back unchanged. If no free area is found, the original centre is
        /// returned even though it is occupied.
        /// </summary>
        public Vector2 findFreeNodeCreatePosition(Rect itemRect, Vector2 distancePivot)
        {
            var target = itemRect.center;

            var region = getGraphFreePlaceCheckRegion();
            var pos = getGraphFreePlaceCheckRegionOffset();
            var rect = itemRect;
            rect.position += pos;

            if (region.ContainsFreeRect(rect))
            {
                return target;
            }

            // canCutByNearest receives the size and both points shifted into region space and
            // returns a free area in region coordinates.
            if (region.canCutByNearest(itemRect.width, itemRect.height, itemRect.center + pos, distancePivot + pos, out var rectRegion))
            {
                // Example: a free area with minimum (100, 0) and size (300, 200), and an item of
                // size (100, 50). Shrinking by the item size around the same centre gives minimum
                // (150, 25) and maximum (350, 175). Any centre inside that keeps the whole item
                // inside the free area, so a wanted centre of (50, 40) clamps to (150, 40).
                var first = rectRegion;
                first.position -= pos;
                var second = first;
                second.size -= itemRect.size;
                second.center = first.center;

                target = findNearestPosInRect(itemRect.center, second);
            }

            return target;
        }

        /// <summary>
        /// 下次findFreeNodeCreatePosition前调用
        /// 用于强制更新FreespaceFinder.Region
        /// 常用于数次MouseWheel时，ActionNodeGraphPanel内的各种坐标转换信息会保持更新，但FreespaceFinder.Region内的数据仅仅在前两次滚动MW时进行了刷新
        /// MW01超出FreespaceFinder.Region的范围时再进行刷新
        /// </summary>
        public void clearFreePlaceCheckRegion()
        {
            // Size and region are cleared together; getGraphFreePlaceCheckRegionOffset rebuilds
            // the region before it reads the size.
            _graphRegion = null;
            _graphRegionSize = Vector2.zero;
        }

        /// <summary>
        /// 寻找对应位置处，是否没有被VARNode阻塞，rect描述了寻找范围的大小
        /// </summary>
        /// <param name="exceptedNodes">排除列表</param>
        public void updateGraphFreePlaceCheckRegion(params ActionNodeItem[] exceptedNodes)
        {
            // Uses a default margin of 600 by 400 on top of the viewport, the same margin the lazy
            // getters use.
            updateGraphFreePlaceCheckRegion(new Vector2(600f, 400f), exceptedNodes);
        }

        /// <param name="rectExpansion">在视口大小的基础上，需要额外增加的检测范围大小</param>
        /// <param name="exceptedNodes">排除列表</param>
        public void updateGraphFreePlaceCheckRegion(Vector2 rectExpansion, params ActionNodeItem[] exceptedNodes)
        {
            // 图表尺寸
            var scale = _content.localScale;
            // Dividing by zoom turns viewport pixels into graph units. At scale 2, an 800 by 600
            // viewport plus the 600 by 400 margin becomes 700 by 500 graph units.
            var scaleFactor = new Vector2(1f / scale.x, 1f / scale.y);
            var viewPortRect = _viewPort.rect;
            viewPortRect.size = Vector2.Scale(viewPortRect.size + rectExpansion, scaleFactor);
            // The negated content position divided by zoom is the graph point at the view centre;
            // content at (-200, 100) with scale 2 gives a centre of (100, -50).
            viewPortRect.center = Vector2.Scale(-_content.localPosition, scaleFactor);

            // Region: 根据图表尺寸创建Region
            var size = viewPortRect.size;
            // A fresh Region starts fully free; node rects are cut from it below.
            _graphRegion = new Region(size.x, size.y);
            _graphRegionSize = size;

            // Region: 更新其中存在VARNode的部分
            var offset = 0.5f * size - viewPortRect.center;
            foreach (var item in _actionNodeItemList)
            {
                // Excluded nodes, such as one being placed, do not block their own spot.
                if (!exceptedNodes.Contains(item))
                {
                    var rect = item.getNodeItemRect();
                    // Nodes outside the checked area are skipped; a node rect that only partly
                    // overlaps is still cut after shifting.
                    if (viewPortRect.Overlaps(rect))
                    {
                        rect.position += offset;
                        _graphRegion.Cut(rect);
                    }
                }
            }
        }

        /// <summary>
        /// The request is applied in the next Update rather than immediately.
        /// </summary>
        public void setFocused()
        {
            _focused = true;
        }

        /// <summary>
        /// Reads the EventSystem directly, so it becomes true only after Update has applied a
        /// setFocused request.
        /// </summary>
        public bool isFocused()
        {
            return EventSystem.current.currentSelectedGameObject == this.gameObject;
        }

        /// <summary>
        /// Passing null only clears the current highlight.
        /// </summary>
        public void selectPort(ActionNodeItemKnob port)
        {
            if (_currentSelectedPort)
            {
                _currentSelectedPort.setSelected(false);
            }

            _currentSelectedPort = port;
            if (_currentSelectedPort)
            {
                _currentSelectedPort.setSelected(true);
            }
        }

        /// <summary>
        /// Sets the panel flag that blocks port drags and passes the value to every node currently
        /// in the list; createNode does not apply it to nodes made later.
        /// </summary>
        public void setReadonly(bool isReadonly)
        {
            _isReadonly = isReadonly;
            foreach (var item in _actionNodeItemList)
            {
                item.setReadonly(_isReadonly);
            }
        }
        #endregion

        #region Node Graph事件

        #region 背景

        /// <summary>
        /// A left-button drag draws a selection frame; any other button pans. Panning puts the
        /// content at pointer position minus the start offset. Example: content at (0, 0) grabbed
        /// at (10, 10) and dragged to (60, 30) moves to (50, 20).
        /// </summary>
        public void onBackgroundDrag(BaseEventData eventData)
        {
            var pointer = eventData as PointerEventData;
            if (pointer == null)
            {
                return;
            }

            setFocused();

            Vector2 currentPos = pointer.pointerCurrentRaycast.worldPosition;
            _isDragging = true;
            // Box selection is checked before the timer reset, so a long left-button drag still
            // leaves the timer running.
            if (shouldDragSelectionFrame(eventData))
            {
                updateSelectFrame(pointer);
                return;
            }

            _longPressTimer.reset();
            // During a pinch zoom the content position is left to the zoom handler.
            if (isTouchZooming) return;
            _content.position = currentPos - _backgroundDragStartPosition;
            clearFreePlaceCheckRegion();
        }

        /// <summary>
        /// Records the start offset for whichever gesture this button will drive. Drags whose first
        /// raycast misses are ignored, and then onBackgroundDrag pans from the previous offset.
        /// </summary>
        public void onBackgroundBeginDrag(BaseEventData eventData)
        {
            var pointer = eventData as PointerEventData;
            if (pointer == null || !pointer.pointerCurrentRaycast.isValid)
            {
                return;
            }

            setFocused();

            Vector2 currentPos = pointer.pointerCurrentRaycast.worldPosition;

            if (shouldDragSelectionFrame(eventData))
            {
                _selectFrameDragStartPosition = currentPos - (Vector2)_content.position;
                return;
            }

            _longPressTimer.reset();
            _backgroundDragStartPosition = currentPos - (Vector2)_content.position;
        }

        /// <summary>
        /// Ends both pan and box selection; the nodes selected by the frame stay selected.
        /// </summary>
        public void OnBackgroundEndDrag(BaseEventData eventData)
        {
            _isDragging = false;
            _selectFrameTrans.gameObject.SetActive(false);
        }

        #endregion

        #region 输入、输出口

        /// <summary>
        /// Starts dragging a link from an input port. A non-control input that is already linked
        /// has its line hidden, so the drag looks like picking up that link; a temporary line then
        /// runs from the port's node to the pointer.
        /// </summary>
        private void onBeginDragInputNode(ActionNodeItem item, ActionNodeItemInput input, BaseEventData eventData)
        {
            var pointer = eventData as PointerEventData;
            if (pointer == null || !pointer.pointerCurrentRaycast.isValid)
            {
                return;
            }

            if (isTouchZooming) return;

            setFocused();
            if (_isReadonly)
            {
                return;
            }

            var inputIndex = item.indexOfInput(input);
            // Only the first link on this input is hidden; other links on a control input stay
            // visible.
            var index = _connectionList.FindIndex(c => c.inputNode == item && c.inputIndex == inputIndex);
            if (index >= 0 && !input.isControl)
            {
                _dragHiddenConnection = _connectionList[index].line.gameObject;
                _dragHiddenConnection.SetActive(false);
            }

            var root = input.getNode();
            // The Slot object, with a child Slot_d, marks the free end of the line at the
            // pointer's world position under the line root.
            var slot = new GameObject();
            slot.name = "Slot";
            var slot_d = new GameObject { name = "Slot_d" };
            slot_d.transform.SetParent(slot.transform);
            slot.transform.SetParent(_actionNodeLineRoot);
            slot.transform.position = pointer.pointerCurrentRaycast.worldPosition;

            _dragLine = createLine(root, slot, input.GetColor(), input.GetColor());
            onStartConnection?.Invoke(item, inputIndex, false);
        }

        /// <summary>
        /// Moves the free end each frame by creating a new Slot under the drag line, so all of them
        /// are destroyed together with the drag line at end-drag.
        /// </summary>
        private void onDragInputNode(ActionNodeItem item, ActionNodeItemInput input, BaseEventData eventData)
        {
            var pointer = eventData as PointerEventData;
            if (pointer == null)
            {
                return;
            }

            if (isTouchZooming || !_dragLine) return;

            setFocused();
            if (_isReadonly)
            {
                return;
            }

            var root = input.getNode();
            var slot = new GameObject();
            slot.name = "Slot";
            var slot_d = new GameObject { name = "Slot_d" };
            slot_d.transform.SetParent(slot.transform);
            slot.transform.SetParent(_dragLine.transform);
            slot.transform.position = pointer.pointerCurrentRaycast.worldPosition;
            _dragLine.setPosition(root, slot);
        }

        /// <summary>
        /// Finishes an input-port drag. It restores any hidden line, removes the drag line, and
        /// raycasts under the pointer for an output port. The first hit with an output port raises
        /// either an unlink (already linked) or a link event; otherwise the release rule below
        /// applies.
        /// </summary>
        private void onEndDragInputNode(ActionNodeItem item, ActionNodeItemInput input, BaseEventData eventData)
        {
            if (_isReadonly || !_dragLine)
            {
                return;
            }

            var inputIndex = item.indexOfInput(input);
            if (_dragHiddenConnection)
            {
                _dragHiddenConnection.SetActive(true);
                _dragHiddenConnection = null;
            }

            Destroy(_dragLine.gameObject);
            _dragLine = null;

            // Without a valid raycast the hit list stays empty and the code falls through to the
            // release rule.
            var raycasts = new List<RaycastResult>();
            var pointer = eventData as PointerEventData;
            if (pointer != null)
            {
                if (pointer.pointerCurrentRaycast.isValid)
                {
                    EventSystem.current.RaycastAll(pointer, raycasts);
                }
            }

            for (var i = 0; i < raycasts.Count; i++)
            {
                // GetComponentInParent lets a hit on any child graphic of a port count as that
                // port.
                var outputPortGameObject = raycasts[i].gameObject.GetComponentInParent<ActionNodeItemOutput>();
                if (outputPortGameObject != null)
                {
                    var outputItem = outputPortGameObject.GetComponentInParent<ActionNodeItem>();
                    var outputIndex = outputItem.indexOfOutput(outputPortGameObject);
                    // Dropping onto the port that is already linked to this input toggles the link
                    // off instead of adding a duplicate.
                    if (_connectionList.Exists(c => c.inputNode == item && c.inputIndex == inputIndex && c.outputNode == outputItem && c.outputIndex == outputIndex))
                    {
                        onUnconnectNodes?.Invoke(outputItem, outputIndex, item, inputIndex);
                        onEndConnection?.Invoke(item, inputIndex, false);
                        return;
                    }

                    onConnectNodes?.Invoke(outputItem, outputIndex, item, inputIndex);
                    onEndConnection?.Invoke(item, inputIndex, false);

                    return;
                }
            }

            // 断开连接
            int count = _connectionList.Count(c => c.inputNode == item && c.inputIndex == inputIndex);
            // A non-control input always releases its first link. A control input releases one
            // only when it has exactly one link, so dropping a control input with two or more
            // links in empty space keeps all of them.
            if (!input.isControl || count == 1)
            {
                int index = _connectionList.FindIndex(c => c.inputNode == item && c.inputIndex == inputIndex);
                if (index >= 0)
                {
                    onUnconnectNodes?.Invoke(_connectionList[index].outputNode, _connectionList[index].outputIndex, item, inputIndex);
                }
            }
            onEndConnection?.Invoke(item, inputIndex, false);
        }

        /// <summary>
        /// Reports which input was clicked by index; nothing in the graph changes.
        /// </summary>
        private void onClickInputNode(ActionNodeItem item, ActionNodeItemInput input, BaseEventData eventData)
        {
            setFocused();
            var inputIndex = item.indexOfInput(input);
            onClickInputPort?.Invoke(item, inputIndex);
        }

        /// <summary>
        /// Mirror of onBeginDragInputNode, except that the existing line is hidden only for control
        /// outputs, the opposite of the input rule.
        /// </summary>
        private void onBeginDragOutputNode(ActionNodeItem item, ActionNodeItemOutput output, BaseEventData eventData)
        {
            var pointer = eventData as PointerEventData;
            if (pointer == null || !pointer.pointerCurrentRaycast.isValid)
            {
                return;
            }

            if (isTouchZooming) return;

            setFocused();
            if (_isReadonly)
            {
                return;
            }

            var outputIndex = item.indexOfOutput(output);
            var index = _connectionList.FindIndex(c => c.outputNode == item && c.outputIndex == outputIndex);
            if (index >= 0 && output.isControl)
            {
                _dragHiddenConnection = _connectionList[index].line.gameObject;
                _dragHiddenConnection.SetActive(false);
            }

            var root = output.getNode();
            var slot = new GameObject();
            slot.name = "Slot";
            var slot_d = new GameObject { name = "Slot_d" };
            slot_d.transform.SetParent(slot.transform);
            slot.transform.SetParent(_actionNodeLineRoot);
            slot.transform.position = pointer.pointerCurrentRaycast.worldPosition;

            _dragLine = createLine(root, slot, output.GetColor(), output.GetColor());
            onStartConnection?.Invoke(item, outputIndex, true);
        }

        /// <summary>
        /// Same as onDragInputNode, but anchored at the output port's node.
        /// </summary>
        private void onDragOutputNode(ActionNodeItem item, ActionNodeItemOutput output, BaseEventData eventData)
        {
            var pointer = eventData as PointerEventData;
            if (pointer == null)
            {
                return;
            }

            if (isTouchZooming || !_dragLine) return;

            setFocused();
            if (_isReadonly)
            {
                return;
            }

            var root = output.getNode();
            var slot = new GameObject();
            slot.name = "Slot";
            var slot_d = new GameObject { name = "Slot_d" };
            slot_d.transform.SetParent(slot.transform);
            slot.transform.SetParent(_dragLine.transform);
            slot.transform.position = pointer.pointerCurrentRaycast.worldPosition;
            _dragLine.setPosition(root, slot);
        }

        /// <summary>
        /// Mirror of onEndDragInputNode: it looks for an input port under the pointer and raises
        /// the events with this node as the output side.
        /// </summary>
        private void onEndDragOutputNode(ActionNodeItem item, ActionNodeItemOutput output, BaseEventData eventData)
        {
            if (_isReadonly || !_dragLine)
            {
                return;
            }

            var outputIndex = item.indexOfOutput(output);
            if (_dragHiddenConnection)
            {
                _dragHiddenConnection.SetActive(true);
                _dragHiddenConnection = null;
            }

            Destroy(_dragLine.gameObject);
            _dragLine = null;

            var raycasts = new List<RaycastResult>();
            var pointer = eventData as PointerEventData;
            if (pointer != null)
            {
                if (pointer.pointerCurrentRaycast.isValid)
                {
                    EventSystem.current.RaycastAll(pointer, raycasts);
                }
            }

            for (var i = 0; i < raycasts.Count; i++)
            {
                var inputPortGameObject = raycasts[i].gameObject.GetComponentInParent<ActionNodeItemInput>();
                if (inputPortGameObject != null)
                {
                    var inputItem = inputPortGameObject.GetComponentInParent<ActionNodeItem>();
                    var inputIndex = inputItem.indexOfInput(inputPortGameObject);
                    if (_connectionList.Exists(c => c.inputNode == inputItem && c.inputIndex == inputIndex && c.outputNode == item && c.outputIndex == outputIndex))
                    {
                        onUnconnectNodes?.Invoke(item, outputIndex, inputItem, inputIndex);
                        onEndConnection?.Invoke(item, outputIndex, true);
                        return;
                    }

                    onConnectNodes?.Invoke(item, outputIndex, inputItem, inputIndex);
                    onEndConnection?.Invoke(item, outputIndex, true);

                    return;
                }
            }

            int count = _connectionList.Count(c => c.outputNode == item && c.outputIndex == outputIndex);
            // A control output always releases its first link, while a non-control output releases
            // one only when it has exactly one link, so a data output feeding several inputs keeps
            // them all when dropped in empty space.
            if (output.isControl || count == 1)
            {
                int index = _connectionList.FindIndex(c => c.outputNode == item && c.outputIndex == outputIndex);
                if (index >= 0)
                {
                    onUnconnectNodes?.Invoke(item, outputIndex, _connectionList[index].inputNode, _connectionList[index].inputIndex);
                }
            }
            onEndConnection?.Invoke(item, outputIndex, true);

        }

        /// <summary>
        /// Reports which output was clicked by index; nothing in the graph changes.
        /// </summary>
        private void onClickOutputNode(ActionNodeItem item, ActionNodeItemOutput output, BaseEventData eventData)
        {
            setFocused();
            var outputIndex = item.indexOfOutput(output);
            onClickOutputPort?.Invoke(item, outputIndex);
        }

        #endregion

        #region Node事件

        /// <summary>
        /// Ignored during a pinch zoom, so a two-finger gesture never counts as a node click.
        /// </summary>
        private void onPointerDownActionNodeItem(ActionNodeItem item, PointerEventData eventData)
        {
            if (isTouchZooming) return;
            setFocused();
            _pointerOverActionNodeItem = item;
        }

        /// <summary>
        /// Selection happens on release and only when the press was on the same node and no drag
        /// started in between.
        /// </summary>
        private void onPointerUpActionNodeItem(ActionNodeItem item, PointerEventData eventData)
        {
            if (_pointerOverActionNodeItem == item)
            {
                setFocused();
                clearAndSelectNode(item);
            }
        }

        /// <summary>
        /// Cancels the pending click and records the grab offset. Example: a node at (100, 50)
        /// grabbed at graph point (130, 40) gets offset (-30, 10); the pointer later at (230, 90)
        /// yields a target of (200, 100).
        /// </summary>
        private void onBeginDragActionNodeItem(ActionNodeItem item, PointerEventData eventData)
        {
            if (!eventData.pointerCurrentRaycast.isValid)
            {
                return;
            }

            if (isTouchZooming) return;
            setFocused();
            if (_pointerOverActionNodeItem == item)
            {
                _pointerOverActionNodeItem = null;
            }

            _dragItem = item;
            Vector2 mousePositionOnPlane = eventData.pointerCurrentRaycast.worldPosition;
            _dragItemPositionOffset = (item.transform as RectTransform).anchoredPosition - (Vector2)_actionNodesRoot.InverseTransformPoint(mousePositionOnPlane);

            onBeginDragActionNode?.Invoke(item);
        }

        /// <summary>
        /// Computes the target position and makes the dragged node the only selected one if it is
        /// not selected already; the actual move is left to listeners.
        /// </summary>
        private void onDragActionNodeItem(ActionNodeItem item, PointerEventData eventData)
        {
            if (item != _dragItem)
            {
                return;
            }
            setFocused();

            Vector2 mousePositionOnPlane = eventData.pointerCurrentRaycast.worldPosition;
            Vector2 itemPosition = (Vector2)_actionNodesRoot.InverseTransformPoint(mousePositionOnPlane) + _dragItemPositionOffset;

            if (!isNodeSelected(item))
            {
                clearAndSelectNode(item);
            }

            onMoveActionNode?.Invoke(item, itemPosition);
        }

        /// <summary>
        /// Ends the drag state and also hides the selection frame and clears _isDragging, the same
        /// flags the background end-drag clears.
        /// </summary>
        private void onEndDragActionNodeItem(ActionNodeItem item, PointerEventData eventData)
        {
            _isDragging = false;
            _selectFrameTrans.gameObject.SetActive(false);

            _dragItem = null;
            _dragItemPositionOffset = Vector3.zero;

            onEndDragActionNode?.Invoke(item);
        }

        private void onNodeInputDefaultValueChangedCallback(ActionNodeItem item, int constValueIndex, object value)
        {
            setFocused();
            onNodeInputDefaultValueChanged?.Invoke(item, constValueIndex, value);
        }

        private void onClickActionNodeItemDefaultValueButton(ActionNodeItem item, int constValueIndex, int[] itemIndexes, ValueInputFieldButton type)
        {
            setFocused();
            onClickActionNodeDefaultValueButton?.Invoke(item, constValueIndex, itemIndexes, type);
        }

        private void onClickTriggerNodeAddTargetCheckerButton(ActionNodeItem item)
         {
             setFocused();
             onClickAddTargetCheckerButton?.Invoke(item);
         }

         private void onTargetCheckerTypeValueChangedCallback(ActionNodeItem item, int targetCheckerIndex, int value)
         {
             setFocused();
             onTargetCheckerTypeValueChanged?.Invoke(item, targetCheckerIndex, value);
         }

         private void onClickTriggerNodeRemoveTargetCheckerButton(ActionNodeItem item, int targetCheckerIndex)
         {
             setFocused();
             onClickRemoveTargetCheckerButton?.Invoke(item, targetCheckerIndex);
         }

         private void onTargetCheckerErrorTipValueChangedCallback(ActionNodeItem item, int targetCheckerIndex, string value)
         {
             setFocused();
             onTargetCheckerErrorTipValueChanged?.Invoke(item, targetCheckerIndex, value);
         }

        #endregion

        /// <summary>
        /// Only marks lines dirty; LateUpdate does the redraw once per frame however many nodes
        /// report.
        /// </summary>
        private void onActionNodeItemUpdateTransform(ActionNodeItem item)
        {
            _linesDirty = true;
        }

        #region Obsolete

        private void onActionNodeClickObsoleteButtonCallback(string value)
        {
            setFocused();
            onClickActionNodeObsoleteButton?.Invoke(value);
        }

        #endregion

        #region Help

        private void onActionNodeClickHelpButton(int key)
        {
            setFocused();
            onClickActionNodeHelpButton?.Invoke(key);
        }

        #endregion

        #region VisualEffect

        /// <summary>
        /// Unlike most forwarders, this one does not call setFocused.
        /// </summary>
        private void onActionNodeVisualEffectButtonClickedCallback(ActionNodeItem item)
        {
            onNodeVisualEffectButtonClicked?.Invoke(item);
        }

        #endregion

        #region 属性编辑器

        private void onClickAddEffectPropertyButtonCallback()
        {
            setFocused();
            onClickAddEffectPropertyButton?.Invoke();
        }

        private void onDeleteEffectPropertyCallback(string name)
        {
            setFocused();
            onDeleteEffectProperty?.Invoke(name);
        }

        private void onClickEffectPropertyButtonCallback(string name, int[] itemIndexes, ValueInputFieldButton button)
        {
            setFocused();
            onClickEffectPropertyButton?.Invoke(name, itemIndexes, button);
        }

        private void onEffectPropertyValueChangedCallback(string name, object value)
        {
            setFocused();
            onEffectPropertyValueChanged?.Invoke(name, value);
        }

        #endregion

        #endregion


        #region 创建功能方法

        /// <summary>
        /// Attaches a clone of the line template to two objects without setting colours.
        /// </summary>
        private ActionNodeGraphLine createLine(GameObject from, GameObject to)
        {
            var line = Instantiate(_ActionNodeGraphLineTemplate, _actionNodeLineRoot);
            line.gameObject.SetActive(true);
            line.setPosition(from, to);

            return line;
        }

        /// <summary>
        /// The same as the two-object overload, with start and end colours set right after
        /// positioning.
        /// </summary>
        private ActionNodeGraphLine createLine(GameObject from, GameObject to, Color color, Color targetColor)
        {
            var line = Instantiate(_ActionNodeGraphLineTemplate, _actionNodeLineRoot);
            line.gameObject.SetActive(true);
            line.setPosition(from, to);
            line.SetColor(color, targetColor);
            return line;
        }

        /// <summary>
        /// The index must be valid; callers that loop step their counter back after each call
        /// because the list shifts down.
        /// </summary>
        private void removeConnection(int index)
        {
            Destroy(_connectionList[index].line.gameObject);
            _connectionList.RemoveAt(index);
        }

        /// <summary>
        /// Clones the template, registers it, activates it, places it and subscribes to all its
        /// callbacks. Registering it invalidates the free-space region because a new rect now takes
        /// up space.
        /// </summary>
        private ActionNodeItem createNode(float posX, float posY)
        {
            var actionNodeItem = Instantiate(_actionNodeItemTemplate, _actionNodesRoot);
            _actionNodeItemList.Add(actionNodeItem);
            actionNodeItem.gameObject.SetActive(true);
            (actionNodeItem.transform as RectTransform).anchoredPosition = new Vector2(posX, posY);
            initNodeCallbacks(actionNodeItem);

            clearFreePlaceCheckRegion();

            return actionNodeItem;
        }

        /// <summary>
        /// Fills in the visible data of the base node; callers then pick the layout mode.
        /// </summary>
        private ActionNodeItem createNode(float posX, float posY, string nodeName,
            InputPortInfo[] inputViewData, PortItemInfo[] outputViewData, string obsoleteMsg = null, int nodeKey = -1, bool visualEffect = false)
        {
            var node = createNode(posX, posY);

            node.setName(nodeName);

            node.setInputs(inputViewData);
            node.setOutputs(outputViewData);

            node.setObsoleteMsg(obsoleteMsg);

            node.setDocumentKey(nodeKey);

            node.showVisualEffectButton(visualEffect);

            return node;
        }

        /// <summary>
        /// Each panel handler is subscribed once per node, when the node is created, so every
        /// node's gestures reach the panel's shared drag and selection state.
        /// </summary>
        private void initNodeCallbacks(ActionNodeItem actionNodeItem)
        {
            actionNodeItem.onBeginDragInputNode += onBeginDragInputNode;
            actionNodeItem.onDragInputNode += onDragInputNode;
            actionNodeItem.onEndDragInputNode += onEndDragInputNode;
            actionNodeItem.onClickInputNode += onClickInputNode;

            actionNodeItem.onBeginDragOutputNode += onBeginDragOutputNode;
            actionNodeItem.onDragOutputNode += onDragOutputNode;
            actionNodeItem.onEndDragOutputNode += onEndDragOutputNode;
            actionNodeItem.onClickOutputNode += onClickOutputNode;

            actionNodeItem.onPointerDown += onPointerDownActionNodeItem;
            actionNodeItem.onPointerUp += onPointerUpActionNodeItem;
            actionNodeItem.onBeginDrag += onBeginDragActionNodeItem;
            actionNodeItem.onDrag += onDragActionNodeItem;
            actionNodeItem.onEndDrag += onEndDragActionNodeItem;

            actionNodeItem.onUpdateTransform += onActionNodeItemUpdateTransform;

            actionNodeItem.onDefaultValueChanged += onNodeInputDefaultValueChangedCallback;
            actionNodeItem.onClickDefaultValueButton += onClickActionNodeItemDefaultValueButton;

            actionNodeItem.onClickAddEffectPropertyButton += onClickAddEffectPropertyButtonCallback;
            actionNodeItem.onClickEffectPropertyButton += onClickEffectPropertyButtonCallback;
            actionNodeItem.onEffectPropertyValueChanged += onEffectPropertyValueChangedCallback;
            actionNodeItem.onDeleteEffectProperty += onDeleteEffectPropertyCallback;

            actionNodeItem.onClickHelpButton += onActionNodeClickHelpButton;

            actionNodeItem.onClickObsoleteButton += onActionNodeClickObsoleteButtonCallback;
            actionNodeItem.onClickVisualEffectButton += onActionNodeVisualEffectButtonClickedCallback;

            actionNodeItem.onClickAddTargetCheckerButton += onClickTriggerNodeAddTargetCheckerButton;
            actionNodeItem.onClickRemoveTargetCheckerButton += onClickTriggerNodeRemoveTargetCheckerButton;
            actionNodeItem.onTargetCheckerTypeValueChanged += onTargetCheckerTypeValueChangedCallback;
            actionNodeItem.onTargetCheckerErrorTipValueChanged += onTargetCheckerErrorTipValueChangedCallback;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// Clamps each axis on its own: target (50, 40) in a rect from (150, 25) to (350, 175)
        /// gives (150, 40).
        /// </summary>
        private Vector2 findNearestPosInRect(Vector2 target, Rect range)
        {
            var x = Mathf.Clamp(target.x, range.min.x, range.max.x);
            var y = Mathf.Clamp(target.y, range.min.y, range.max.y);
            return new Vector2(x, y);
        }

        /// <summary>
        /// Left-button drags select; right and middle button drags pan.
        /// </summary>
        private bool shouldDragSelectionFrame(BaseEventData eventData)
        {
            var pointer = eventData as PointerEventData;
            return pointer != null && pointer.button == PointerEventData.InputButton.Left;
        }

        /// <summary>
        /// Builds the region with the default margin if it has been cleared.
        /// </summary>
        private Region getGraphFreePlaceCheckRegion()
        {
            if (_graphRegion == null)
            {
                updateGraphFreePlaceCheckRegion(new Vector2(600f, 400f));
            }

            return _graphRegion;
        }

        /// <summary>
        /// The offset is recomputed from the current pan and zoom on each call, but uses the size
        /// stored when the region was built, matching the offset formula in
        /// updateGraphFreePlaceCheckRegion.
        /// </summary>
        private Vector2 getGraphFreePlaceCheckRegionOffset()
        {
            if (_graphRegion == null)
            {
                updateGraphFreePlaceCheckRegion(new Vector2(600f, 400f));
            }

            var scale = _content.localScale;
            var scaleFactor = new Vector2(1f / scale.x, 1f / scale.y);
            var size = _graphRegionSize;
            var viewPosition = Vector2.Scale(-_content.localPosition, scaleFactor);
            var offset = 0.5f * size - viewPosition;
            return offset;
        }

        /// <summary>
        /// Rebuilds the selection from scratch on every drag update. It turns the frame's world
        /// corners into content-local space and selects every node whose rect overlaps it.
        /// </summary>
        private void updateSelectFrame(PointerEventData pointer)
        {
            _selectFrameTrans.gameObject.SetActive(true);

            Vector2 dragStartPos = _selectFrameDragStartPosition + (Vector2)_content.position;
            Vector2 dragCurrentPos = pointer.pointerCurrentRaycast.worldPosition;

            // Taking the component-wise min and max lets the frame be dragged in any direction.
            var frameMin = Vector2.Min(dragStartPos, dragCurrentPos);
            var frameMax = Vector2.Max(dragStartPos, dragCurrentPos);

            var localMin = _content.InverseTransformPoint(frameMin);
            var localMax = _content.InverseTransformPoint(frameMax);

            // This rect is in content local space and is what the node rects are tested against.
            var frameRect = new Rect(localMin, localMax - localMin);

            // The visible frame is sized in its parent's space, which can differ from the
            // content's.
            var transformMin = _selectFrameTrans.parent.InverseTransformPoint(frameMin);
            var transformMax = _selectFrameTrans.parent.InverseTransformPoint(frameMax);
            _selectFrameTrans.localPosition = transformMin;
            _selectFrameTrans.sizeDelta = transformMax - transformMin;
            // Clearing first means nodes that leave the frame are deselected again.
            clearSelection();

            foreach (var node in _actionNodeItemList)
            {
                RectTransform rt = node.transform as RectTransform;
                if (rt)
                {
                    var nSize = rt.sizeDelta;
                    // Moves from the pivot to the minimum corner: size (200, 100), pivot (0.5, 1)
                    // and anchored (300, 0) give a rect starting at (200, -100).
                    var nPos = rt.anchoredPosition - Vector2.Scale(nSize, rt.pivot);
                    var itemRect = new Rect(nPos, nSize);

                    if (itemRect.Overlaps(frameRect))
                    {
                        selectNode(node);
                    }
                }
            }
        }

        #endregion

        #region 吸附预览/模拟

        /// <summary>
        /// Reconfigures the single preview node as a half-transparent action node; previous preview
        /// content is overwritten.
        /// </summary>
        public void setPreviewNode(string nodeName, InputPortInfo[] inputViewData,
            PortItemInfo[] outputViewData, string obsoleteMsg = null, int docKey = -1, bool visualEffect = false)
        {
            var item = _simulationNode;
            _simulationNodeCanvasGroup.alpha = 0.5f;
            item.switchToActionNode();

            item.setName(nodeName);
            item.setInputs(inputViewData);
            item.setOutputs(outputViewData);
            item.setObsoleteMsg(obsoleteMsg);
            item.setDocumentKey(docKey);
            item.showVisualEffectButton(visualEffect);
        }

        /// <summary>
        /// The preview is first set to the action layout for its name and ports, then switched to
        /// the event-entry layout with the visual-effect button shown.
        /// </summary>
        public void setPreviewEventNode(string nodeName, InputPortInfo[] inputViewData, PortItemInfo[] outputViewData)
        {
            var item = _simulationNode;
            _simulationNodeCanvasGroup.alpha = 0.5f;
            item.switchToActionNode();

            item.setName(nodeName);
            item.setInputs(inputViewData);
            item.setOutputs(outputViewData);

            item.switchToEventEntryNode();

            item.showVisualEffectButton(true);
        }

        /// <summary>
        /// Sets the entry checkers before the ports and shows the visual-effect button; the alpha
        /// is not changed here.
        /// </summary>
        public void setPreviewActiveEntryNode(string nodeName, InputPortInfo[] inputViewData,
            PortItemInfo[] outputViewData, string[] targetCheckerTypes,
            (int target, string type, string errorTip)[] targetCheckers)
        {
            var item = _simulationNode;
            item.setName(nodeName);

            item.switchToActiveEntryNode();
            item.setActiveEntry(targetCheckerTypes, targetCheckers);

            item.setInputs(inputViewData);
            item.setOutputs(outputViewData);

            item.showVisualEffectButton(true);
        }

        /// <summary>
        /// Hiding only zeroes the alpha, so the position and size getters keep working while the
        /// preview is invisible.
        /// </summary>
        public void hidePreviewNode()
        {
            _simulationNodeCanvasGroup.alpha = 0f;
        }

        public void setPreviewNodePosition(Vector2 pos)
        {
            (_simulationNode.transform as RectTransform).anchoredPosition = pos;
        }

        public Vector2 getPreviewNodePosition()
        {
            return (_simulationNode.transform as RectTransform).anchoredPosition;
        }

        /// <summary>
        /// Uses the laid-out rect size, not sizeDelta, so the size comes out the same whatever the
        /// anchor setup.
        /// </summary>
        public Vector2 getPreviewNodeSize()
        {
            return (_simulationNode.transform as RectTransform).rect.size;
        }

        /// <summary>
        /// Destroys every preview line and empties the list; real connections are untouched.
        /// </summary>
        public void disconnectPreviewPorts()
        {
            foreach (var connectionData in _previewLines)
            {
                Destroy(connectionData.line.gameObject);
            }

            _previewLines.Clear();
        }

        /// <summary>
        /// With isOutput true, the existing node's output feeds the preview's input; otherwise the
        /// preview's output feeds the node's input. The link is stored only among the preview lines
        /// and raises no events.
        /// </summary>
        public void connectPreviewPorts(ActionNodeItem nodeItem, int nodePortIndex, int previewIndex, bool isOutput)
        {
            ActionNodeItem sender, receiver;
            int senderPortIndex, receiverPortIndex;
            if (isOutput)
            {
                sender = nodeItem;
                senderPortIndex = nodePortIndex;
                receiver = _simulationNode;
                receiverPortIndex = previewIndex;
            }
            else
            {
                sender = _simulationNode;
                senderPortIndex = previewIndex;
                receiver = nodeItem;
                receiverPortIndex = nodePortIndex;
            }

            // Unlike connectNode, the ports are used without a null check.
            var output = sender.getOutput(senderPortIndex);
            var input = receiver.getInput(receiverPortIndex);
            var line = createPreviewLine(output.gameObject, input.gameObject);
            var color = output.GetColor();
            var targetColor = input.GetColor();
            line.SetColor(color, targetColor);
            _previewLines.Add(new ActionNodeConnectionData { outputNode = sender, outputIndex = senderPortIndex, inputNode = receiver, inputIndex = receiverPortIndex, line = line });
        }

        /// <summary>
        /// Preview lines use their own template and root, so they can be styled and cleared apart
        /// from real links.
        /// </summary>
        private ActionNodeGraphLine createPreviewLine(GameObject from, GameObject to)
        {
            var line = Instantiate(_previewLineTemplate, _previewLinesRoot);
            line.gameObject.SetActive(true);
            line.setPosition(from, to);

            return line;
        }
        #endregion
        /// <summary>
        /// True between a background drag event and the next background or node end-drag.
        /// </summary>
        public bool IsDragging
        {
            get { return _isDragging; }
        }

        /// <summary>
        /// Reads the zoom handler's state, which the drag handlers use to ignore input during a
        /// pinch.
        /// </summary>
        public bool isTouchZooming
        {
            get
            {
                return _scaleScrollHandler.isTouchZooming;
            }
        }
    }
}
