/*
 * Drives the node-graph editor side panel. It builds a list of node definitions (action defines
 * from the current card-pool environment, plus event entries), filters it by category, output type
 * and search text, and turns list drags or double-clicks into nodes on the graph controller.
 * Toolbar buttons and Ctrl shortcuts send copy, paste, duplicate, cut, delete, undo and redo to
 * the graph controller, share the node clipboard held by scene.editor, and then refresh the button
 * states. The panel also hosts the visual-effect dialog with its color picker and preview table,
 * the create-action and effect-property dialogs, and a card-select panel. Awake wires every
 * callback, display populates the lists, and updateNodeDefines must run before updateNodesList
 * because the latter reads _nodeDefines.
 */
using MukioI18n;
using System;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    // 编辑器面板控制器
    class GraphEditorPanelCtrl : Controllers.GameObjectCtrl<Controllers.MainSceneCtrl>
    {
        /// <summary>
        /// Raw category names, which display pairs by index with their translated labels in the
        /// nodes panel, so the stored filter is always the untranslated value. The first entry is
        /// the "none" name, which filterNodeDefine treats the same as an empty filter.
        /// </summary>
        public static readonly string[] categories = {
            ACTION_CATEGORY_NAME_NONE,
            "玩家",
            "卡牌",
            "卡牌定义",
            "卡牌快照",
            "牌堆",
            "增益",
            "效果",
            "事件",
            "事件入口",
            "行动",
            "集合运算",
            "映射",
            "其他"
        };

        /// <summary>
        /// Parallel to defineTypeNames: the option the user picks at index i in the create dialog
        /// becomes defineTypes[i] in onCreateActionDefineCallback. Both arrays must keep the same
        /// order and length, or a typeIndex past the end throws IndexOutOfRangeException.
        /// </summary>
        public static readonly NodeDefineType[] defineTypes = {
            NodeDefineType.Action,
            NodeDefineType.Function,
            NodeDefineType.Event
        };
        /// <summary>
        /// These labels are passed through game.lang._ in display before they reach the create
        /// dialog.
        /// </summary>
        public static readonly string[] defineTypeNames = {
            "动作",
            "函数",
            "事件",
        };

        // 需要国际化的字符串
        [TranslateMsg("尝试添加空名称的自定义属性的错误提示")]
        public const string EDITOR_ERROR_ACTION_DEFINE_NAME_EMPTY = "请输入动作名称";
        // 上下文：画面特效
        [TranslateMsg("特效动画的始末位置选项", "画面特效")]
        public const string VISUAL_EFFECT_POSITION_SELF_MASTER = "己方英雄";
        [TranslateMsg("特效动画的始末位置选项", "画面特效")]
        public const string VISUAL_EFFECT_POSITION_ENEMY_MASTER = "敌方英雄";
        [TranslateMsg("特效动画的始末位置选项", "画面特效")]
        public const string VISUAL_EFFECT_POSITION_THIS_CARD = "这张卡牌";
        [TranslateMsg("特效动画的始末位置选项", "画面特效")]
        public const string VISUAL_EFFECT_POSITION_TARGET_CARD = "目标卡牌";
        [TranslateMsg("特效动画的始末位置选项", "画面特效")]
        public const string VISUAL_EFFECT_POSITION_TEMP_VAR = "临时变量";
        [TranslateMsg("特效动画的始末位置选项", "画面特效")]
        public const string VISUAL_EFFECT_POSITION_EVENT_VAR = "事件变量";
        /// <summary>
        /// The array order sets the option order in the visual-effect dialog's position dropdowns.
        /// display translates each entry with the CONTEXT_VISUAL_EFFECT context.
        /// </summary>
        public static readonly string[] visualEffectPositionNames = {
            VISUAL_EFFECT_POSITION_SELF_MASTER,
            VISUAL_EFFECT_POSITION_ENEMY_MASTER,
            VISUAL_EFFECT_POSITION_THIS_CARD,
            VISUAL_EFFECT_POSITION_TARGET_CARD,
            VISUAL_EFFECT_POSITION_TEMP_VAR,
            VISUAL_EFFECT_POSITION_EVENT_VAR
        };
        /// <summary>
        /// Matches the context argument of the TranslateMsg attributes above, so _p lookups with
        /// this context find those entries.
        /// </summary>
        public const string CONTEXT_VISUAL_EFFECT = "画面特效";
        /// <summary>
        /// The preview toggle button shows this label while the preview is visible and
        /// VISUAL_EFFECT_SHOW_PREVIEW while it is hidden; see
        /// onAnimationShowPreviewButtonClickedCallback.
        /// </summary>
        [TranslateMsg("特效动画的预览特效按钮", "画面特效")]
        public const string VISUAL_EFFECT_HIDE_PREVIEW = "隐藏预览";
        [TranslateMsg("特效动画的预览特效按钮", "画面特效")]
        public const string VISUAL_EFFECT_SHOW_PREVIEW = "显示预览";

        /// <summary>
        /// filterNodeDefine compares against this value and skips category filtering when it
        /// matches.
        /// </summary>
        public static string ACTION_CATEGORY_NAME_NONE => "无";

        /// <summary>
        /// Raised from OnNodeVisualEffectButtonClicked with the clicked node, and only when the
        /// graph is not read-only.
        /// </summary>
        public event Action<Node> onOpenNodeAnimationDialog;

        #region 数据
        /// <summary>
        /// The three filter properties read and write game.editor rather than fields on this panel,
        /// so the values outlive the panel. display pushes them into the nodes panel, and the
        /// end-edit callbacks write them back before rebuilding the list.
        /// </summary>
        string categoryFilter
        {
            get => game.editor.categoryFilter;
            set => game.editor.categoryFilter = value;
        }
        /// <summary>
        /// One flag per port-type index as returned by Game.GraphTypes.getPortTypeAt. Every true
        /// entry is a required output type in filterNodeDefine.
        /// </summary>
        bool[] outputFilter
        {
            get => game.editor.outputFilter;
            set => game.editor.outputFilter = value;
        }
        string searchFilter
        {
            get => game.editor.searchFilter;
            set => game.editor.searchFilter = value;
        }
        /// <summary>
        /// New action defines created from the dialog are added to this pool.
        /// </summary>
        long curCardPoolId => game.editor.currentCardPoolId;
        /// <summary>
        /// Each entry is turned into an event-entry node define in updateNodeDefines.
        /// </summary>
        EventTriggerTime[] eventTriggerTimes => scene.editor.eventTriggerTimes;
        /// <summary>
        /// Set by the selection events and consumed in the next Update, so several selection
        /// changes in one frame refresh the delete button only once.
        /// </summary>
        bool _deleteButtonDirty = false;
        /// <summary>
        /// Set by displayAnimationDialog and cleared on confirm. The dialog and color-picker
        /// callbacks dereference it without a null check, so they rely on the dialog being open.
        /// </summary>
        Game.VFXSelectSource _curVFXSelectSource = null;
        /// <summary>
        /// Index of the color entry the color picker is editing. It is set when a color item is
        /// clicked and set to -1 when the picker or the dialog is confirmed.
        /// </summary>
        int _curEditingAnimationColorIndex = 0;
        /// <summary>
        /// World-space distance that horizontal pointer movement must exceed before a list drag
        /// becomes a node drag. For example, with 0.5, a move of (0.6, 0.2) starts a node drag,
        /// while (0.3, 0.1) decides nothing yet.
        /// </summary>
        [SerializeField]
        float _dragThreshold = 0.5f;

        #endregion

        #region 引用
        /// <summary>
        /// All graph editing, selection, undo history and clipboard serialization go through this
        /// controller.
        /// </summary>
        [SerializeField] Controllers.ActionNodeGraphCtrl _actionGraphCtrl = default;
        /// <summary>
        /// Used only for hit-testing: isPositionOverActionGraph tests world points against this
        /// rect.
        /// </summary>
        [SerializeField] RectTransform _actionGraphViewport = default;
        /// <summary>
        /// Drop and preview positions are converted into this transform's local space before being
        /// handed to the graph controller.
        /// </summary>
        [SerializeField] RectTransform _actionGraphContent = default;
        [SerializeField] CreateActionDefineDialog _createActionDefineDialog = default;
        [SerializeField] GameObject _editVisualEffectDialogObj = default;
        /// <summary>
        /// Owns the previewTable that all the preview play, pause, stop and color methods below act
        /// on.
        /// </summary>
        [SerializeField] VisualEffectEditorDialog _editVisualEffectDialog = default;
        [SerializeField] Button _editVisualEffectDialogResetColorButton = default;
        [SerializeField] GameObject _colorPickerPanelObj = default;
        [SerializeField] HSVPicker.ColorPicker _colorPicker = default;
        [SerializeField] Button _colorPickerConfirmButton = default;

        [Header("按钮")]
        [SerializeField] Button _undoButton = default;
        [SerializeField] Button _redoButton = default;
        [SerializeField] Button _copyButton = default;
        [SerializeField] Button _pasteButton = default;
        [SerializeField] Button _deleteButton = default;

        [Header("高亮")]
        [SerializeField] GameObject _singleSelectObj = default;
        [SerializeField] GameObject _multiSelectObj = default;

        [Header("节点")]
        [SerializeField] NodesPanel _nodesPanel = default;
        /// <summary>
        /// Floating copy of a list item, shown under the pointer while a dragged define is outside
        /// the graph.
        /// </summary>
        [SerializeField] GameObject _dragNodeItemObj = default;
        [SerializeField] NodesPanelItem _dragNodeItem = default;

        [Header("全屏UI引用")]
        [SerializeField] Button _cancelSelectCardButton = default;
        [SerializeField] GameObject _cardSelectPanelObj = default;
        [SerializeField] Controllers.CardPoolViewPanelCtrl _cardSelectPanel = default;
        [SerializeField] HintMessage _hintMessageText = default;
        [SerializeField] CreatePropertyItemDialog _createEffectPropDialog = default;

        #region 节点拖动
        /// <summary>
        /// Drag state is shared between the begin, drag and end handlers. At most one direction
        /// flag is set per drag, and end-drag resets all four values.
        /// </summary>
        Vector2 _dragStartPosition = default;
        bool _isDraggingHorizontal = default;
        bool _isDraggingVertical = default;
        Controllers.NodeDefine _dragNode = null;
        #endregion

        /// <summary>
        /// _nodeDefines holds every define from the environment, and _filteredDefines holds the
        /// subset currently shown. Panel item index i always means _filteredDefines[i], so this
        /// array and the panel list must be rebuilt together.
        /// </summary>
        Controllers.NodeDefine[] _nodeDefines = null;
        Controllers.NodeDefine[] _filteredDefines = null;
        #endregion



        #region 界面交互方法

        /// <summary>
        /// Fills the panel from scratch. The category and type options are initialized before the
        /// saved filters are applied so the filters can select existing options, and the node
        /// defines are rebuilt before the list that is filtered from them.
        /// </summary>
        public void display()
        {
            // Translated names are shown to the user, while the raw names are kept as the values,
            // so categoryFilter stays language-independent.
            var categoryOptions = categories.Select(c => _actionGraphCtrl.translateCategoryName(c)).ToArray();
            _nodesPanel.initCategories(categoryOptions, categories);
            _nodesPanel.initTypes(game.editor.getEditorPortTypeNames());
            _nodesPanel.setCategoryFilter(categoryFilter);
            _nodesPanel.setOutputFilter(outputFilter);
            _nodesPanel.setSearchFilter(searchFilter);

            _createActionDefineDialog.setDefineTypeOptions(defineTypeNames.Select(n => game.lang._(n)).ToArray());

            updatePasteButton();
            updateDeleteButton();
            updateUndoRedoButton();
            updateNodeDefines();
            updateNodesList();
            var visualEffectPositionOptions = Array.ConvertAll(visualEffectPositionNames, p => game.lang._p(CONTEXT_VISUAL_EFFECT, p));
            initNodeAnimationPositions(visualEffectPositionOptions);
            hideErrorTip();
            hideCardSelectPanel();
        }

        /// <summary>
        /// Gathers every action define in the card-pool environment and one event-entry define per
        /// trigger time. Union drops items that are equal under NodeDefine's equality. The result
        /// replaces _nodeDefines but does not refresh the visible list.
        /// </summary>
        public void updateNodeDefines()
        {
            var env = getCardPoolEnv();
            var actionNodes = game.card.getAllActionDefines(env).Select(a => new Controllers.NodeDefine(a));
            var eventNodes = eventTriggerTimes.Select(e => new Controllers.NodeDefine(game.card.getEventDefineInEnv(e.defineRef, env, true), e.type));
            _nodeDefines = actionNodes.Union(eventNodes).ToArray();
        }

        /// <summary>
        /// Re-applies the filters to _nodeDefines and sends one view item per match to the panel.
        /// Generated action defines may be editable, event entries never are, and any other define
        /// gets a default NodeViewData.
        /// </summary>
        public void updateNodesList()
        {
            _filteredDefines = _nodeDefines.Where(d => filterNodeDefine(d)).ToArray();
            var viewDatas = _filteredDefines.Select(d =>
            {
                var name = getNodeDefineName(d);
                if (d.actionDefine != null)
                {
                    Sprite icon = null;
                    bool editable = false;
                    if (d.actionDefine is GeneratedActionDefine generatedDefine)
                    {
                        var currentDefine = scene.editor.getCurrentDisplayPage()?.displayObj?.actionDefine;
                        // An item is editable unless it is the define open on the current display
                        // page, matched on both cardPoolId and defineId. For example, while pool
                        // 5, define 12 is open, that same item gets editable=false, and every
                        // other generated define stays editable.
                        if (currentDefine == null || generatedDefine.cardPoolId != currentDefine.cardPoolId || generatedDefine.defineId != currentDefine.defineId)
                        {
                            editable = true;
                        }
                    }
                    return new NodeViewData(name, icon, editable);
                }
                if (d.isEventEntry())
                {
                    Sprite icon = null;
                    return new NodeViewData(name, icon, false);
                }
                return default(NodeViewData);
            }).ToArray();
            _nodesPanel.updateList(viewDatas);
        }

        /// <summary>
        /// Called after undo, redo and every OnGraphEdited, so the buttons follow the controller's
        /// history.
        /// </summary>
        public void updateUndoRedoButton()
        {
            _undoButton.interactable = _actionGraphCtrl.canUndo();
            _redoButton.interactable = _actionGraphCtrl.canRedo();
        }

        public void initNodeAnimationDialog(string[] animations)
        {
            _editVisualEffectDialog.initEffects(animations);
        }

        public void initNodeAnimationPositions(string[] positions)
        {
            _editVisualEffectDialog.initPositionOptions(positions);
        }

        public void initNodeAnimationDialogEvents(string[] eventNames)
        {
            _editVisualEffectDialog.initEvents(eventNames);
        }

        public void updateAnimationDialog(VisualEffectDialogViewData viewData)
        {
            _editVisualEffectDialog.update(viewData);
        }

        public void updateAnimationDialogColors(ColorModifyViewData[] viewDatas)
        {
            _editVisualEffectDialog.updateColors(viewDatas);
        }

        /// <summary>
        /// The source is stored first because the dialog's later callbacks read it. Effect names
        /// are reloaded from the source on every open, and the preview is reset so no earlier
        /// animation is left showing.
        /// </summary>
        public void displayAnimationDialog(Game.VFXSelectSource source)
        {
            _curVFXSelectSource = source;
            initNodeAnimationDialog(_curVFXSelectSource.getAnimationNames());
            _editVisualEffectDialogObj.SetActive(true);
            _editVisualEffectDialog.resetPreview();
        }

        public void displayColorPicker(Color color)
        {
            _colorPickerPanelObj.SetActive(true);
            _colorPicker.CurrentColor = color;
        }

        public bool isPreviewPlaying()
        {
            return _editVisualEffectDialog.previewTable.isPlaying();
        }

        public void playAnimationPreview(Game.Animations.AnimationDefine define, Game.Animations.VisualEffectInfo info)
        {
            _editVisualEffectDialog.previewTable.play(define, info);
            _editVisualEffectDialog.updatePreviewPaused();
        }

        public void modifyAnimationPreviewEffectColor(Game.Animations.ColorTarget target, Color color)
        {
            _editVisualEffectDialog.previewTable.modifyColor(target, color);
        }

        public void pauseAnimationPreview()
        {
            _editVisualEffectDialog.previewTable.pause();
            _editVisualEffectDialog.updatePreviewPaused();
        }

        public void resumeAnimationPreview()
        {
            _editVisualEffectDialog.previewTable.resume();
            _editVisualEffectDialog.updatePreviewPaused();
        }

        /// <summary>
        /// Toggles by reading the table's paused state, so pause and resume each refresh the paused
        /// indicator.
        /// </summary>
        public void switchAnimationPreviewPaused()
        {
            if (_editVisualEffectDialog.previewTable.isPaused())
            {
                resumeAnimationPreview();
                return;
            }
            pauseAnimationPreview();
        }

        public void stopAnimationPreview()
        {
            _editVisualEffectDialog.previewTable.stop();
            _editVisualEffectDialog.updatePreviewPaused();
        }

        /// <summary>
        /// The position is an index into the preview table; it comes from
        /// VFXPreviewData.sourcePosition or targetPosition.
        /// </summary>
        public Transform getPreviewTableTransform(int position)
        {
            return _editVisualEffectDialog.previewTable.getPreviewTableTransform(position);
        }

        /// <summary>
        /// Only pools from the environment that exist locally are listed. The panel object is
        /// activated only after the awaited display finishes, so it appears already filled.
        /// </summary>
        public async Task displayCardSelectPanel(long[] cardPoolFiltersId = null, DefineReference[] characterRefs = null, Predicate<CardDefine> cardFilter = null)
        {
            var cardPoolIds = getCardPoolEnv()
                .Where(poolRef => game.card.isLocalCardPoolRefExists(poolRef))
                .Select(r => r.CardPoolID)
                .ToArray();
            await _cardSelectPanel.display(cardPoolIds, cardPoolFiltersId, characterRefs, cardFilter);
            _cardSelectPanelObj.SetActive(true);
        }
        #endregion

        /// <summary>
        /// Subscribes to every child control once. Effect-property types and names are loaded here
        /// rather than in display, so they are read once per Awake.
        /// </summary>
        void Awake()
        {
            _undoButton.onClick.AddListener(OnClickUndoButton);
            _redoButton.onClick.AddListener(OnClickRedoButton);
            _copyButton.onClick.AddListener(OnClickCopyButton);
            _pasteButton.onClick.AddListener(OnClickPasteButton);
            _deleteButton.onClick.AddListener(OnClickDeleteButton);

            _createActionDefineDialog.onConfirm += onCreateActionDefineCallback;
            _actionGraphCtrl.OnNodeSelected += OnNodeSelected;
            _actionGraphCtrl.OnNodeDeselected += OnNodeDeselected;
            _actionGraphCtrl.OnGraphEdited += OnGraphEditedCallback;
            _actionGraphCtrl.OnNodeVisualEffectButtonClicked += OnNodeVisualEffectButtonClicked;
            _actionGraphCtrl.onStartSelectCard += onStartSelectCardForGraphCallback;
            _actionGraphCtrl.onShowErrorTip += onShowErrorTipCallback;
            _actionGraphCtrl.onAddEffectPropertyButtonClicked += onAddEffectPropertyButtonClickedCallback;
            _actionGraphCtrl.onOpenNodeInputDefaultValueCardDefine += onOpenActionNodeConstCardDefineCallback;
            _actionGraphCtrl.onOpenEffectPropertyCardDefine += onOpenEffectPropertyCardDefineCallback;

            _nodesPanel.onItemBeginDrag += OnNodeItemBeginDrag;
            _nodesPanel.onItemDrag += OnNodeItemDrag;
            _nodesPanel.onItemEndDrag += OnNodeItemEndDrag;
            _nodesPanel.onItemEditClicked += OnNodeItemEditClicked;
            _nodesPanel.onItemDoubleClicked += OnNodeItemDoubleClicked;
            _nodesPanel.onCategoryFilterEndEdit += onCategoryFilterEndEdit;
            _nodesPanel.onOutputFilterValueChanged += onOutputFilterValueChanged;
            _nodesPanel.onSearchFilterEndEdit += onSearchFilterEndEdit;
            _nodesPanel.onCreateActionClicked += onCreateActionClicked;

            _editVisualEffectDialog.onPropValueChanged += onAnimationPropChangedCallback;
            _editVisualEffectDialog.onConfirm += onAnimationConfirmButtonClickedCallback;
            _editVisualEffectDialog.onColorModifyItemClicked += onAnimationColorModifyItemClickedCallback;
            _editVisualEffectDialogResetColorButton.onClick.AddListener(onAnimationResetColorClickedCallback);
            _editVisualEffectDialog.onShowPreviewButtonClicked += onAnimationShowPreviewButtonClickedCallback;
            _editVisualEffectDialog.onPreviewPlayButtonClicked += onAnimationPreviewPlayButtonClickedCallback;
            _editVisualEffectDialog.onPreviewPauseButtonClicked += onAnimationPreviewPauseButtonClickedCallback;
            _editVisualEffectDialog.onPreviewStopButtonClicked += onAnimationPreviewStopButtonClickedCallback;

            _colorPicker.onValueChanged.AddListener(onColorPickerValueChangedCallback);
            // HSV changes are converted to RGB and sent through the same handler as RGB changes,
            // so both edit paths update the effect source.
            _colorPicker.onHSVChanged.AddListener((float h, float s, float v) => onColorPickerValueChangedCallback(Color.HSVToRGB(h, s, v)));
            _colorPickerConfirmButton.onClick.AddListener(onColorPickerConfirmButtonClickedCallback);

            _createEffectPropDialog.onConfirm += onConfirmCreateEffectPropertyCallback;

            _cancelSelectCardButton?.onClick.AddListener(onClickCancelSelectButtonCallback);
            // Card counts are turned off because the panel is used here to pick one card, not to
            // build a deck.
            _cardSelectPanel.enableCount(false);
            _cardSelectPanel.onClickCard += onClickCardSelectPanelCardCallback;
            // Hovering a card in the select panel shows a popup for it, and leaving the card
            // removes it.
            _cardSelectPanel.onCardHoverEnter += (item, def) => scene.addLocalCardPopup(item.card, def);
            _cardSelectPanel.onCardHoverExit += (item, def) => scene.removeCardPopup(item.card);

            var types = Game.EditorManager.getCustomPropTypes();
            var names = game.editor.getCustomPropNames();
            setEffectPropertyTypes(types, names);

            hideCardSelectPanel();
        }

        /// <summary>
        /// Flushes the pending delete-button refresh before handling shortcuts for this frame.
        /// </summary>
        void Update()
        {
            if (_deleteButtonDirty)
            {
                updateDeleteButton();
            }

            shortcutsUpdate();
        }

        /// <summary>
        /// Runs every frame but does nothing unless the graph has focus. Ctrl+C copies even in
        /// read-only mode. Ctrl+V, D, X, Z, Y and Delete require a writable graph, and each edit
        /// ends with addRecordBreakpoint, as the button handlers do. Being async void, a paste
        /// finishes on a later frame and its breakpoint is added only after it completes.
        /// </summary>
        async void shortcutsUpdate()
        {
            if (!_actionGraphCtrl.isFocused())
            {
                return;
            }

            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                if (Input.GetKeyDown(KeyCode.C))
                {
                    var clipboard = _actionGraphCtrl.copySelection();
                    scene.editor.nodeClipboard = clipboard;
                    updatePasteButton();
                }

                // Pastes the shared clipboard, which is also filled by the copy button, so text
                // copied in one graph can be pasted into another.
                if (Input.GetKeyDown(KeyCode.V) && !_actionGraphCtrl.isReadonly)
                {
                    var clipboard = scene.editor.nodeClipboard;
                    if (!string.IsNullOrEmpty(clipboard))
                    {
                        await _actionGraphCtrl.pasteClipboard(clipboard);
                        _actionGraphCtrl.addRecordBreakpoint();
                    }
                }

                // Duplicate: copies the selection into the shared clipboard, which replaces the
                // previous contents, and then pastes it straight back.
                if (Input.GetKeyDown(KeyCode.D) && !_actionGraphCtrl.isReadonly)
                {
                    var clipboard = _actionGraphCtrl.copySelection();
                    scene.editor.nodeClipboard = clipboard;
                    updatePasteButton();
                    if (!string.IsNullOrEmpty(clipboard))
                    {
                        await _actionGraphCtrl.pasteClipboard(clipboard);
                        _actionGraphCtrl.addRecordBreakpoint();
                    }
                }

                // Cut: the clipboard is written before the nodes are deleted, so the removed nodes
                // can be pasted later.
                if (Input.GetKeyDown(KeyCode.X) && !_actionGraphCtrl.isReadonly)
                {
                    var clipboard = _actionGraphCtrl.copySelection();
                    scene.editor.nodeClipboard = clipboard;
                    updatePasteButton();

                    _actionGraphCtrl.deleteSelection();
                    _actionGraphCtrl.addRecordBreakpoint();
                }

                // canUndo and canRedo are checked here because shortcuts, unlike the buttons, are
                // not gated by interactable state.
                if (Input.GetKeyDown(KeyCode.Z) && !_actionGraphCtrl.isReadonly && _actionGraphCtrl.canUndo())
                {
                    _actionGraphCtrl.undo();
                    updateUndoRedoButton();
                }

                if (Input.GetKeyDown(KeyCode.Y) && !_actionGraphCtrl.isReadonly && _actionGraphCtrl.canRedo())
                {
                    _actionGraphCtrl.redo();
                    updateUndoRedoButton();
                }
            }

            // Delete works with or without Ctrl held.
            if (Input.GetKeyDown(KeyCode.Delete) && !_actionGraphCtrl.isReadonly)
            {
                _actionGraphCtrl.deleteSelection();
                _actionGraphCtrl.addRecordBreakpoint();
            }
        }

        /// <summary>
        /// Has no canUndo check of its own; the button is made non-interactable by
        /// updateUndoRedoButton when nothing can be undone.
        /// </summary>
        void OnClickUndoButton()
        {
            _actionGraphCtrl.undo();
            updateUndoRedoButton();
        }

        void OnClickRedoButton()
        {
            _actionGraphCtrl.redo();
            updateUndoRedoButton();
        }

        /// <summary>
        /// Copying is allowed on read-only graphs; refreshing the paste button lets it enable once
        /// the clipboard is non-empty.
        /// </summary>
        void OnClickCopyButton()
        {
            string clipboard = _actionGraphCtrl.copySelection();
            scene.editor.nodeClipboard = clipboard;
            updatePasteButton();
        }

        /// <summary>
        /// Returns early when the graph is read-only or the clipboard is empty, then adds the
        /// record breakpoint only after the paste has finished.
        /// </summary>
        async void OnClickPasteButton()
        {
            if (_actionGraphCtrl.isReadonly)
            {
                return;
            }

            var clipboard = scene.editor.nodeClipboard;
            if (string.IsNullOrEmpty(clipboard))
            {
                return;
            }
            await _actionGraphCtrl.pasteClipboard(clipboard);
            _actionGraphCtrl.addRecordBreakpoint();
        }

        void OnClickDeleteButton()
        {
            if (_actionGraphCtrl.isReadonly)
            {
                return;
            }

            _actionGraphCtrl.deleteSelection();
            _actionGraphCtrl.addRecordBreakpoint();
        }

        /// <summary>
        /// Only marks the delete button dirty; Update performs the actual refresh.
        /// </summary>
        void OnNodeSelected(Node node)
        {
            _deleteButtonDirty = true;
        }

        void OnNodeDeselected(Node node)
        {
            _deleteButtonDirty = true;
        }

        void OnGraphEditedCallback()
        {
            updateUndoRedoButton();
        }

        void OnNodeVisualEffectButtonClicked(Node node)
        {
            if (_actionGraphCtrl.isReadonly)
            {
                return;
            }
            onOpenNodeAnimationDialog?.Invoke(node);
        }

        /// <summary>
        /// Validation order: an empty name is rejected first, then a name that already exists, each
        /// with a dialog error and without closing the dialog. On success the define is created and
        /// added to curCardPoolId, events are updated, the category is set, the dialog closes and
        /// the new define opens in the action editor.
        /// </summary>
        public async void onCreateActionDefineCallback(string name, string category, int typeIndex)
        {
            if (string.IsNullOrEmpty(name))
            {
                showCreateActionDefineDialogError(game.langManager.getString(EDITOR_ERROR_ACTION_DEFINE_NAME_EMPTY));
                return;
            }

            if (_actionGraphCtrl.isActionDefineNameExist(name))
            {
                showCreateActionDefineDialogError(game.langManager.getString("已存在具有相同名称的动作定义"));
                return;
            }

            // typeIndex is the dialog's option index into defineTypes.
            var type = defineTypes[typeIndex];
            var actionDef = game.card.createActionDefine(curCardPoolId, name, type);
            game.card.addActionDefine(curCardPoolId, actionDef);
            scene.editor.updateAllEvents();

            actionDef.setCategory(category);

            displayCreateActionDefineDialog(false);
            await scene.editor.openActionEditor(actionDef);
        }

        /// <summary>
        /// Records which filtered define is being dragged and the world start point, and clears
        /// both direction flags so the direction is decided again for this drag.
        /// </summary>
        Task<bool> OnNodeItemBeginDrag(int index, PointerEventData data)
        {
            _dragNode = _filteredDefines[index];
            _dragStartPosition = data.pointerCurrentRaycast.worldPosition;
            _isDraggingHorizontal = false;
            _isDraggingVertical = false;

            _actionGraphCtrl.hidePreviewNode();

            return Task.FromResult(false);
        }

        /// <summary>
        /// The direction is decided on the first move away from the start. A mostly vertical move
        /// marks the drag vertical at once, whatever the threshold, while a mostly horizontal move
        /// becomes a node drag only past _dragThreshold. Only an ongoing horizontal drag returns
        /// true.
        /// </summary>
        Task<bool> OnNodeItemDrag(int index, PointerEventData data)
        {
            if (_dragNode == null)
            {
                return Task.FromResult(false);
            }

            Vector2 position = data.pointerCurrentRaycast.worldPosition;

            if (!_isDraggingHorizontal && !_isDraggingVertical)
            {
                // Because of Math.Abs the sign of diff does not matter. For example, start (1,0)
                // and current (0.2,0.1) give diff (0.8,-0.1); |x| > |y| and 0.8 > 0.5, so a node
                // drag starts.
                Vector2 diff = _dragStartPosition - position;
                if (diff.magnitude > 0)
                {
                    if (Math.Abs(diff.x) > Math.Abs(diff.y))
                    {
                        // Until the threshold is passed, no flag is set and the next drag event
                        // tests again from the same start point.
                        if (Math.Abs(diff.x) > _dragThreshold)
                        {
                            _isDraggingHorizontal = true;
                            dragNode(data.pointerCurrentRaycast.worldPosition);
                        }
                    }
                    else
                    {
                        _isDraggingVertical = true;
                        return Task.FromResult(false);
                    }
                }
                return Task.FromResult(false);
            }

            if (_isDraggingHorizontal)
            {
                dragNode(position);
                return Task.FromResult(true);
            }

            if (_isDraggingVertical)
            {
                return Task.FromResult(false);
            }

            return Task.FromResult(false);
        }

        /// <summary>
        /// A vertical drag ends with only a state reset. Otherwise, a drop over a writable graph
        /// creates the node at the snapped preview position, and if it snapped, it connects the
        /// snap links and moves the node to a free position. The preview and the ghost item are
        /// hidden whether or not a node was created.
        /// </summary>
        async Task<bool> OnNodeItemEndDrag(int index, PointerEventData data)
        {
            if (_isDraggingVertical)
            {
                _dragNode = null;
                _dragStartPosition = Vector2.zero;
                _isDraggingHorizontal = false;
                _isDraggingVertical = false;
                return false;
            }

            if (_dragNode == null)
            {
                return false;
            }

            Vector2 position = data.pointerCurrentRaycast.worldPosition;

            // This does not require the drag to have been classified as horizontal; any drop point
            // over the graph creates the node.
            if (isPositionOverActionGraph(position) && !_actionGraphCtrl.isReadonly)
            {
                // The world drop point becomes content-local first, because the snap preview and
                // node creation work in graph content coordinates.
                var localPosRaw = _actionGraphContent.InverseTransformPoint(position);
                var localPos = _actionGraphCtrl.getNodeSnapPreviewPosition(localPosRaw);
                var node = await _actionGraphCtrl.createNode(_dragNode, localPos);
                if (node != null && _actionGraphCtrl.isNodeSnapped())
                {
                    _actionGraphCtrl.connectSnapConnections(node);
                    _actionGraphCtrl.moveNodeToFreePosition(node);
                }
                _actionGraphCtrl.addRecordBreakpoint();
            }
            _actionGraphCtrl.hidePreviewNode();

            _dragNode = null;
            _dragStartPosition = Vector2.zero;
            _isDraggingHorizontal = false;
            _isDraggingVertical = false;

            hideDragNode();

            return false;
        }

        /// <summary>
        /// Out-of-range indexes are ignored. Only generated action defines can be opened for
        /// editing; any other define does nothing.
        /// </summary>
        void OnNodeItemEditClicked(int index)
        {
            if (index < 0 || index >= _filteredDefines.Length)
            {
                return;
            }

            var define = _filteredDefines[index];
            if (define.actionDefine is GeneratedActionDefine actionDef)
            {
                scene.editor.openActionEditor(actionDef);
            }
        }

        /// <summary>
        /// Creates the define at the viewport center and then moves it to a free spot, so repeated
        /// double-clicks do not stack nodes on one point.
        /// </summary>
        async void OnNodeItemDoubleClicked(int index)
        {
            if (_actionGraphCtrl.isReadonly)
            {
                return;
            }

            if (index < 0 || index >= _filteredDefines.Length)
            {
                return;
            }

            var dragNode = _filteredDefines[index];
            var pos = _actionGraphCtrl.getViewportCenter();
            var node = await _actionGraphCtrl.createNode(dragNode, pos);
            if (node != null)
            {
                _actionGraphCtrl.moveNodeToFreePosition(node);
            }
            _actionGraphCtrl.addRecordBreakpoint();
        }

        /// <summary>
        /// Each filter callback stores the new value in the shared editor state before rebuilding,
        /// because filterNodeDefine reads the shared properties.
        /// </summary>
        void onCategoryFilterEndEdit(string value)
        {
            categoryFilter = value;
            updateNodesList();
        }

        void onOutputFilterValueChanged(bool[] value)
        {
            outputFilter = value;
            updateNodesList();
        }

        void onSearchFilterEndEdit(string value)
        {
            searchFilter = value;
            updateNodesList();
        }

        void onCreateActionClicked()
        {
            displayCreateActionDefineDialog(true);
        }

        /// <summary>
        /// After the property is applied to the source, both the dialog view and the color list are
        /// re-read, since a property change can change the available color entries.
        /// </summary>
        void onAnimationPropChangedCallback(VisualEffectDialogInfo info)
        {
            _curVFXSelectSource.changeProp(info);
            VisualEffectDialogViewData viewData = _curVFXSelectSource.getAnimationViewData();
            updateAnimationDialog(viewData);
            ColorModifyViewData[] colorViewDatas = _curVFXSelectSource.getColorViewDatas();
            updateAnimationDialogColors(colorViewDatas);
        }

        /// <summary>
        /// Clears the source and the color index, so color callbacks must not run again until
        /// displayAnimationDialog sets a new source.
        /// </summary>
        void onAnimationConfirmButtonClickedCallback()
        {
            _editVisualEffectDialogObj.SetActive(false);
            _curVFXSelectSource = null;
            _curEditingAnimationColorIndex = -1;
        }

        /// <summary>
        /// The index is stored first, so later picker changes write to this color entry.
        /// </summary>
        void onAnimationColorModifyItemClickedCallback(int index)
        {
            _curEditingAnimationColorIndex = index;
            Color color = _curVFXSelectSource.getAnimationColor(index);
            displayColorPicker(color);
        }

        void onAnimationResetColorClickedCallback()
        {
            _curVFXSelectSource.resetColors();
            ColorModifyViewData[] colorViewDatas = _curVFXSelectSource.getColorViewDatas();
            updateAnimationDialogColors(colorViewDatas);
        }

        /// <summary>
        /// Writes the picked color into the source at the current index and refreshes the color
        /// list. A playing preview is stopped; the new color shows on the next play, where
        /// onAnimationPreviewPlayButtonClickedCallback applies the color modifies.
        /// </summary>
        void onColorPickerValueChangedCallback(Color color)
        {
            _curVFXSelectSource.setAnimationColor(_curEditingAnimationColorIndex, color);
            ColorModifyViewData[] colorViewDatas = _curVFXSelectSource.getColorViewDatas();
            updateAnimationDialogColors(colorViewDatas);
            if (isPreviewPlaying())
            {
                stopAnimationPreview();
            }
        }

        void onColorPickerConfirmButtonClickedCallback()
        {
            _colorPickerPanelObj.SetActive(false);
            _curEditingAnimationColorIndex = -1;
        }

        /// <summary>
        /// Flips the preview visibility and sets the button label to the action now available:
        /// "hide" while visible, "show" while hidden.
        /// </summary>
        void onAnimationShowPreviewButtonClickedCallback()
        {
            var visible = !_editVisualEffectDialog.isPreviewVisible();
            _editVisualEffectDialog.setPreviewVisible(visible);
            var text = game.lang._p(CONTEXT_VISUAL_EFFECT, visible ? VISUAL_EFFECT_HIDE_PREVIEW : VISUAL_EFFECT_SHOW_PREVIEW);
            _editVisualEffectDialog.setShowPreviewButtonText(text);
        }

        /// <summary>
        /// Plays the source's preview animation between the two preview-table positions, and skips
        /// everything if there is no animation define. After play starts, each color modify that
        /// refers to this animation and has a valid group index recolors every target in that
        /// group.
        /// </summary>
        void onAnimationPreviewPlayButtonClickedCallback()
        {
            VFXPreviewData previewData = _curVFXSelectSource.getPreviewData();
            Game.Animations.AnimationDefine animDefine = previewData.animDefine;
            if (animDefine == null) { return; }
            DefineReference defRef = animDefine.getDefineRef();
            Transform sourceTransform = getPreviewTableTransform(previewData.sourcePosition);
            Transform targetTransform = getPreviewTableTransform(previewData.targetPosition);
            var info = new Game.Animations.VisualEffectInfo()
            {
                srcTransform = sourceTransform,
                destTransform = targetTransform,
            };
            playAnimationPreview(animDefine, info);
            if (previewData.colorModifies == null) { return; }
            Game.Animations.ColorTargetGroup[] colorTargetGroups = animDefine.getColorTargetGroups();
            foreach (Game.Animations.ColorModifyData colorModify in previewData.colorModifies)
            {
                // For example, with three color target groups, targetIndex 1 recolors all targets
                // in group 1, while targetIndex 3 or -1 is skipped.
                if (colorModify.animationRef == defRef && colorModify.targetIndex >= 0 && colorModify.targetIndex < colorTargetGroups.Length)
                {
                    Game.Animations.ColorTargetGroup targetGroup = colorTargetGroups[colorModify.targetIndex];
                    foreach (Game.Animations.ColorTarget target in targetGroup.targets)
                    {
                        modifyAnimationPreviewEffectColor(target, colorModify.getColor());
                    }
                }
            }
        }

        void onAnimationPreviewPauseButtonClickedCallback()
        {
            switchAnimationPreviewPaused();
        }

        void onAnimationPreviewStopButtonClickedCallback()
        {
            stopAnimationPreview();
        }


        /// <summary>
        /// No dialog is offered when the graph is read-only.
        /// </summary>
        void onAddEffectPropertyButtonClickedCallback()
        {
            if (_actionGraphCtrl.isReadonly)
            {
                return;
            }
            displayEffectPropertyDialog(true);
        }

        /// <summary>
        /// Checks run in order: read-only, then empty name, then a name already taken. The first
        /// failure shows a translated error and leaves the dialog open; only a valid name adds the
        /// property and closes the dialog.
        /// </summary>
        void onConfirmCreateEffectPropertyCallback(PropertyItemInfo item)
        {
            if (_actionGraphCtrl.isReadonly)
            {
                return;
            }
            if (string.IsNullOrEmpty(item.propertyName))
            {
                string errorString = game.lang._("请输入名称！");
                showEffectPropertyDialogError(errorString);
                return;
            }

            if (_actionGraphCtrl.isPropertyNameTaken(item.propertyName))
            {
                string errorString = game.lang._("该名称已被使用！");
                showEffectPropertyDialogError(errorString);
                return;
            }

            _actionGraphCtrl.addEffectProperty(item);
            displayEffectPropertyDialog(false);
        }

        /// <summary>
        /// Limits the select panel to the requested pool and accepts every card in it.
        /// </summary>
        Task onStartSelectCardForGraphCallback(long cardPoolId)
        {
            return displayCardSelectPanel(new long[] { cardPoolId }, null, (c) => true);
        }

        /// <summary>
        /// Clears the graph's pending card selection before hiding, so no stale request remains.
        /// </summary>
        void onClickCancelSelectButtonCallback()
        {
            _actionGraphCtrl.resetCardSelectInfo();
            hideCardSelectPanel();
        }

        /// <summary>
        /// Hands the picked card to the graph controller, which owns the pending selection, then
        /// hides the panel.
        /// </summary>
        void onClickCardSelectPanelCardCallback(CardDefine define)
        {
            _actionGraphCtrl.setSelectedCardFromPanel(define);
            hideCardSelectPanel();
        }

        /// <summary>
        /// Reads the node's default value for the named input and parameter, and follows
        /// itemIndexes into nested lists to a DefineReference. If one is found, the referenced card
        /// opens; when another card is chosen, a copy of the value with that element replaced
        /// becomes the new default value.
        /// </summary>
        async void onOpenActionNodeConstCardDefineCallback(Node node, string name, int paramIndex, int[] itemIndexes)
        {
            var defaultParam = node.getInputDefaultValue(name, paramIndex);
            DefineReference defRef;
            if (Game.ListValueHelper.tryGetListElementByIndexes(defaultParam, itemIndexes, out defRef))
            {
                await scene.editor.openReferedCard(defRef, (cardDefine) =>
                {
                    // The new reference is built from the chosen card's pool id and define id.
                    DefineReference newDefRef = new DefineReference(cardDefine.cardPoolId, cardDefine.id);
                    object newParam;
                    if (Game.ListValueHelper.replaceListElementByIndexes(defaultParam, itemIndexes, newDefRef, out newParam))
                    {
                        _actionGraphCtrl.setNodeDefaultValue(node, name, paramIndex, newParam);
                    }
                });
            }
        }

        /// <summary>
        /// Works like onOpenActionNodeConstCardDefineCallback, but on an effect property. After
        /// replacing the element, it also refreshes that property's item in the panel.
        /// </summary>
        async void onOpenEffectPropertyCardDefineCallback(GeneratedEffect effect, string name, int[] itemIndexes)
        {
            var prop = effect.getProp(name);
            DefineReference defRef;
            if (Game.ListValueHelper.tryGetListElementByIndexes(prop, itemIndexes, out defRef))
            {
                await scene.editor.openReferedCard(defRef, (cardDefine) =>
                {
                    DefineReference newDefRef = new DefineReference(cardDefine.cardPoolId, cardDefine.id);
                    object newProp;
                    if (Game.ListValueHelper.replaceListElementByIndexes(prop, itemIndexes, newDefRef, out newProp))
                    {
                        _actionGraphCtrl.setEffectProp(name, newProp);
                        _actionGraphCtrl.updatePropertyItem(name);
                    }
                });
            }
        }

        void onShowErrorTipCallback(string msg)
        {
            showErrorTip(msg);
        }

        #region Helpers
        /// <summary>
        /// The world point is converted into the viewport's local space first, because
        /// RectTransform.rect is expressed in local coordinates.
        /// </summary>
        public bool isPositionOverActionGraph(Vector2 position)
        {
            return _actionGraphViewport.rect.Contains(_actionGraphViewport.InverseTransformPoint(position));
        }

        void moveDragNode(Vector2 position)
        {
            _dragNodeItemObj.transform.position = position;

        }

        /// <summary>
        /// Does nothing without an active drag. The ghost shows only the define's name, with no
        /// icon and no edit button.
        /// </summary>
        void showDragNode()
        {
            if (_dragNode == null)
            {
                return;
            }
            _dragNodeItemObj.SetActive(true);
            var name = getNodeDefineName(_dragNode);
            Sprite sprite = null;
            _dragNodeItem.setNode(name, sprite, false);
        }

        void hideDragNode()
        {
            _dragNodeItemObj.SetActive(false);
        }

        public void displayCreateActionDefineDialog(bool display)
        {
            if (display)
            {
                _createActionDefineDialog.display();
            }
            else
            {
                _createActionDefineDialog.hide();
            }
        }

        public void showCreateActionDefineDialogError(string message)
        {
            _createActionDefineDialog.showErrorTip(message);
        }

        void setEffectPropertyTypes(ActionNodeValueType[] types, string[] names)
        {
            _createEffectPropDialog.setTypes(types, names);
        }

        void showEffectPropertyDialogError(string message)
        {
            _createEffectPropDialog.showErrorTip(message);
        }

        void displayEffectPropertyDialog(bool display)
        {
            if (display)
            {
                _createEffectPropDialog.display();
            }
            else
            {
                _createEffectPropDialog.hide();
            }
        }

        void showErrorTip(string msg)
        {
            _hintMessageText.show(msg);

        }
        void hideErrorTip()
        {
            _hintMessageText.hide();
        }

        /// <summary>
        /// 隐藏卡牌选择面板
        /// </summary>
        void hideCardSelectPanel()
        {
            _cardSelectPanelObj.SetActive(false);
        }
        /// <summary>
        /// Enabled only when the shared clipboard has text and the graph is writable.
        /// </summary>
        void updatePasteButton()
        {
            _pasteButton.interactable = !string.IsNullOrEmpty(scene.editor.nodeClipboard) && !_actionGraphCtrl.isReadonly;
        }

        /// <summary>
        /// Enabled when at least one selected node can be deleted and the graph is writable.
        /// Clearing the dirty flag here stops Update from refreshing again until the selection
        /// changes.
        /// </summary>
        void updateDeleteButton()
        {
            var nodes = _actionGraphCtrl.getSelectedNodes();
            _deleteButton.interactable = nodes != null && nodes.Length > 0 && nodes.Any(n => Controllers.ActionNodeGraphCtrl.CanNodeBeDeleted(n)) && !_actionGraphCtrl.isReadonly;
            _deleteButtonDirty = false;
        }

        string getNodeDefineName(Controllers.NodeDefine define)
        {
            return _actionGraphCtrl.getNodeDefineName(define);
        }

        /// <summary>
        /// A define passes only if it is not obsolete and passes every active filter: category,
        /// output types and search text.
        /// </summary>
        bool filterNodeDefine(Controllers.NodeDefine define)
        {
            var isObs = define.isObsolete();
            if (isObs)
            {
                return false;
            }

            // Category matching appends "/" to both strings and tests containment, so whole path
            // segments match anywhere. For example, filter "Card" passes "Card/Draw" and
            // "Misc/Card" but rejects "CardDefine".
            if (!string.IsNullOrEmpty(categoryFilter) && categoryFilter != ACTION_CATEGORY_NAME_NONE)
            {
                var catey = define.getCategory();
                if (string.IsNullOrEmpty(catey))
                {
                    return false;
                }
                if (!(catey + "/").Contains(categoryFilter + "/"))
                {
                    return false;
                }
            }

            // Every checked type must be among the define's outputs. For example, [false, true,
            // true] requires port types 1 and 2 together. A non-empty array, even with every entry
            // false, still rejects defines that have no outputs.
            if (outputFilter != null && outputFilter.Length > 0)
            {
                var outTypes = define.getOutputTypes();
                if (outTypes == null || outTypes.Length <= 0)
                {
                    return false;
                }
                for (int i = 0; i < outputFilter.Length; i++)
                {
                    if (outputFilter[i])
                    {
                        var outputType = Game.GraphTypes.getPortTypeAt(i);
                        if (!outTypes.Any(d => d == outputType))
                        {
                            return false;
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(searchFilter))
            {
                var name = getNodeDefineName(define);
                if (string.IsNullOrEmpty(name))
                {
                    return false;
                }
                // Case-insensitive substring match on the display name, using ToUpper on both
                // sides.
                if (!name.ToUpper().Contains(searchFilter.ToUpper()))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Over the graph, the ghost is hidden and the graph controller shows its own preview at
        /// the content-local point. Outside the graph, the ghost follows the pointer and the graph
        /// preview is hidden, so only one of the two is visible at a time.
        /// </summary>
        void dragNode(Vector2 position)
        {
            if (isPositionOverActionGraph(position))
            {
                hideDragNode();
                Vector3 localPos = _actionGraphContent.InverseTransformPoint(position);
                _actionGraphCtrl.dragNodeItemToGraph(_dragNode, localPos);
            }
            else
            {
                showDragNode();
                moveDragNode(position);
                _actionGraphCtrl.hidePreviewNode();
            }
        }

        /// <summary>
        /// 获取当前可用的卡池环境
        /// </summary>
        TouhouCardEngine.Shared.ICardPoolReference[] getCardPoolEnv()
        {
            // Shared by updateNodeDefines and displayCardSelectPanel, so the node list and the
            // card picker draw on the same set of pools.
            return game.editor.getEnvCardPoolRefs();
        }
        #endregion
    }
}
