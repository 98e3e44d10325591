/*
 * Runs the editor page for one generated action definition. display loads the definition into the
 * panel and the node graph. The panel's events (category change, adding or deleting inputs and
 * outputs, save, delete, close) then change the definition held in _actionDefine, refresh the
 * lists and the graph, and mark the page unsaved. Awake must run before any display call because
 * it resolves _ui and subscribes the handlers. The lists shown to the user hide the built-in
 * "enter" input and "exit" output, so the deletion handlers shift the UI index by one.
 */
using System.Linq;
using System.Threading.Tasks;
using System;
using Game;
using MukioI18n;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using UnityEngine;
using UI;

namespace Controllers
{
    internal class ActionEditorCtrl : CardPoolEditor
    {
        public const string CONTEXT_ACTION_EDITOR = "动作编辑器";
        [TranslateMsg("动作编辑器/标题")]
        public const string ACTION_EDITOR_TITLE = "动作编辑器";
        [TranslateMsg("动作编辑器/添加变量对话框/标题")]
        public const string ACTION_NEW_INPUT_DIALOG_TITLE = "添加输入";
        [TranslateMsg("动作编辑器/添加变量对话框/标题")]
        public const string ACTION_NEW_OUTPUT_DIALOG_TITLE = "添加输出";
        [TranslateMsg("动作编辑器/变量/数组变量的后缀")]
        public const string ACTION_VARIABLE_IS_ARRAY = "[数组]";
        [TranslateMsg("动作编辑器/变量/输入变量的可变长度后缀")]
        public const string ACTION_VARIABLE_IS_PARAMS = "[可变长度]";
        /// <summary>
        /// Filled by updateInputs and updateOutputs with the editor type name, the array suffix or
        /// an empty string, and the params suffix or an empty string; outputs always pass an empty
        /// third argument.
        /// </summary>
        [TranslateMsg("动作编辑器/变量/变量的类型名称模板（{0}：类型名称；{1}：如果是数组，则为数组后缀，否则为空；{2}：如果可变长度，则为可变长度后缀，否则为空）")]
        public const string ACTION_VARIABLE_TYPE_NAME_TEMPLATE = "{0}{1}{2}";
        [TranslateMsg("自定义动作的默认输出值名称前缀")]
        public const string EDITOR_ACTION_DEFINE_OUTPUT_NAME_DEFAULT = "输出值";
        [TranslateMsg("尝试退出自定义动作的编辑页面，但没有保存情况下的警告")]
        public const string ACTION_WARNING_UNSAVED_CHANGES = "是否将更改保存到该自定义动作中？";

        [SerializeField]
        private ActionNodeGraphCtrl _actionNodeGraphCtrl;
        private ActionEditorPanel _ui;
        /// <summary>
        /// The definition being edited. Every handler changes this object directly, and saveAction
        /// hands this same reference to the card pool.
        /// </summary>
        private GeneratedActionDefine _actionDefine;

        /// <summary>
        /// Resets the panel before filling it so nothing from a previously shown definition
        /// remains. The node graph is awaited before updateProperties, which also asks the graph
        /// controller to refresh its entry and return nodes.
        /// </summary>
        public async Task display(GeneratedActionDefine actionDefine)
        {
            gameObject.SetActive(true);

            _ui.reset();

            _actionDefine = actionDefine;

            _ui.setName(actionDefine.editorName);
            _ui.setCategory(actionDefine.category);

            _ui.setDefineType(getDefineTypeName(actionDefine.type));

            await _actionNodeGraphCtrl.display(actionDefine);
            updateProperties();

            this._graphEditor.display();
        }

        /// <summary>
        /// A null page returns without touching displayInfo. A page with no action definition is
        /// stored, but nothing is shown and the unsaved flag is left as it was. Otherwise the
        /// unsaved flag is taken from the page after display finishes.
        /// </summary>
        public override async Task display(CardPoolDisplayPage info)
        {
            if (info == null)
            {
                return;
            }
            displayInfo = info;

            GeneratedActionDefine actionDefine = info?.displayObj?.actionDefine;
            if (actionDefine != null)
            {
                await display(actionDefine);
                if (info.unsaved)
                {
                    markUnsaved();
                }
                else
                {
                    clearUnsaved();
                }
            }
        }

        public override void markUnsaved()
        {
            base.markUnsaved();

            // Rebuilt after the base call so the title reflects the updated hasUnsavedChanges
            // value.
            _ui.setTitleText(scene.editor.getTitleText(hasUnsavedChanges, game.lang._(ACTION_EDITOR_TITLE)));
        }

        public override void clearUnsaved()
        {
            base.clearUnsaved();

            _ui.setTitleText(scene.editor.getTitleText(hasUnsavedChanges, game.lang._(ACTION_EDITOR_TITLE)));
        }

        /// <summary>
        /// The panel reference is looked up among child objects when it is not already set, and
        /// each handler is subscribed here once per Awake.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (_ui == null)
            {
                _ui = GetComponentInChildren<ActionEditorPanel>();
            }

            _ui.onChangeCategory += onChangeCategory;
            _ui.onCreatePortDefine += onCreatePortDefine;
            _ui.onAddInput += onAddInput;
            _ui.onDeleteInput += onDeleteInput;
            _ui.onAddOutput += onAddOutput;
            _ui.onDeleteOutput += onDeleteOutput;

            _ui.onClickDeleteButton += onClickDeleteActionButton;
            _ui.onClickSaveButton += onClickSaveButton;
            _ui.onClickCloseButton += onClickCloseButton;

            // 添加事件
            _actionNodeGraphCtrl.OnGraphEdited += onGraphEdited;
        }

        private void onGraphEdited()
        {
            markUnsaved();
        }

        private void onChangeCategory(string category)
        {
            _actionDefine.setCategory(category);
            _ui.setCategory(category);
            markUnsaved();
        }

        /// <summary>
        /// Handles the create-port dialog's confirm. An empty name or a name already used by the
        /// same kind of port shows an error tip and returns early, leaving the dialog open; an
        /// input and an output may therefore share a name. The display name is the same as the
        /// entered name. The dialog is hidden and the page marked unsaved only on success.
        /// </summary>
        private void onCreatePortDefine(ActionPortDefineItem item)
        {
            string itemName = item.propertyName;
            string itemNameDisplay = itemName;
            if (string.IsNullOrEmpty(itemName))
            {
                string msgName = game.lang._("请输入名称！");
                _ui.showCreatePortDefineDialogErrorTip(msgName);
                return;
            }

            bool hasProperty = false;
            // For any port type other than Input or Output, hasProperty stays false and no
            // duplicate check applies.
            switch (item.portType)
            {
                case ActionPortDefineType.Input:
                    hasProperty = _actionDefine.getInputDefine(itemName) != null;
                    break;
                case ActionPortDefineType.Output:
                    hasProperty = _actionDefine.getOutputDefine(itemName) != null;
                    break;
            }

            if (hasProperty)
            {
                string msgName = game.lang._("该名称已被使用！");
                _ui.showCreatePortDefineDialogErrorTip(msgName);
                return;
            }

            Type type = item.type;
            // The array flag wraps the chosen element type, so choosing a type T with isArray
            // produces T[].
            if (item.isArray)
            {
                type = type.MakeArrayType();
            }

            PortDefine actionDefineVar = PortDefine.Value(type, itemName, itemNameDisplay, item.isParams);
            switch (item.portType)
            {
                case ActionPortDefineType.Input:
                    _actionDefine.addInput(actionDefineVar);

                    // 保证可变长度输入位于最后
                    PortDefine paramInputDef = _actionDefine.inputDefines.FirstOrDefault(d => d.isParams);
                    // Moves the first params input to the end. For example, with inputs [enter,
                    // a(params)], adding b gives [enter, a, b]; removing and re-adding a gives
                    // [enter, b, a]. Only inputs notify the graph controller of a new port;
                    // outputs just refresh the list.
                    if (paramInputDef != null)
                    {
                        // 经测试发现，顺序：先删除再添加
                        _actionDefine.removeInput(paramInputDef);
                        _actionDefine.addInput(paramInputDef);
                    }

                    updateInputs();
                    _actionNodeGraphCtrl.onAddActionDefineInputPort();
                    break;
                case ActionPortDefineType.Output:
                    _actionDefine.addOutput(actionDefineVar);

                    updateOutputs();
                    break;
            }

            _ui.hideCreatePortDefineDialog();
            markUnsaved();
        }

        /// <summary>
        /// On confirmation, removes the definition from the current card pool by id, refreshes
        /// events, marks the pool unsaved, drops the display page for this definition, and exits
        /// with forceSave set to true.
        /// </summary>
        private void onClickDeleteActionButton()
        {
            // 警告：这可能引发一些潜在的BUG，需要检查代码
            game.ui.dialog.ShowQuestion(game.langManager.getString("警告"),
                game.langManager.getString("删除一个动作定义会导致所有使用它的节点无效，确定要这么做吗？"), async () =>
                {
                    game.card.removeActionDefine(curCardPoolId, _actionDefine.defineId);
                    scene.editor.updateAllEvents();
                    scene.editor.markCardPoolUnsaved(curCardPoolId);
                    scene.editor.removeDisplayPageOfObject(_actionDefine);
                    await exit(true);
                });
        }

        private void onClickSaveButton()
        {
            saveAction();
        }

        /// <summary>
        /// With unsaved changes, offers three options. Index 0 saves and exits. Index 1 removes the
        /// display page so its edited data is not kept, then exits. Any other index (cancel) does
        /// nothing and keeps the editor open. Without unsaved changes it exits directly.
        /// </summary>
        private async void onClickCloseButton()
        {
            if (hasUnsavedChanges)
            {
                string title = game.lang._("警告");
                string message = game.lang._(ACTION_WARNING_UNSAVED_CHANGES);
                string[] options = new string[] { game.lang._("保存"), game.lang._("不保存"), game.lang._("取消") };
                game.ui.dialog.ShowOptions(title, message, options, async (index) =>
                {
                    // 保存
                    if (index == 0)
                    {
                        saveAction();
                        await exit(false);
                    }
                    // 不保存
                    else if (index == 1)
                    {
                        // 清除该卡牌页面上对数据的更改（即使这些更改被保存，那样会导致剧本里更改后的数据无法丢弃或直接使用部分更改）
                        scene.editor.removeDisplayPageOfObject(_actionDefine);
                        await exit(false);
                    }
                    // 取消：不执行任何操作
                });
            }
            else
            {
                await exit(false);
            }
        }

        /// <summary>
        /// Pairs each editor type name with the port type at the same position in GraphTypes, so
        /// both lists must be in the same order. The array length comes from the name list.
        /// </summary>
        private (Type, string)[] getEditorVarTypes()
        {
            string[] typeNames = game.editor.getEditorPortTypeNames();
            (Type, string)[] types = new (Type, string)[typeNames.Length];

            for (int i = 0; i < types.Length; i++)
            {
                string typeName = typeNames[i];
                types[i] = (GraphTypes.getPortTypeAt(i), typeName);
            }

            return types;
        }

        private void onAddInput()
        {
            string title = game.lang._(ACTION_NEW_INPUT_DIALOG_TITLE);
            _ui.setActionPortTypes(getEditorVarTypes());
            // The final argument is true only when no params input exists yet, which lets a params
            // option be offered at most once.
            _ui.displayCreatePortDefineDialog(ActionPortDefineType.Input, title, !_actionDefine.inputDefines.Any(d => d.isParams));
        }

        /// <summary>
        /// The UI index counts only visible inputs; adding one maps it onto the full list on the
        /// assumption that "enter" sits at position 0, so UI index 0 becomes inputDefines[1]. The
        /// graph port is removed by name before the definition itself is removed.
        /// </summary>
        private void onDeleteInput(int inputIndex)
        {
            inputIndex++;   // 跳过默认的一个输入：进入该动作
            PortDefine def = _actionDefine.inputDefines.ElementAt(inputIndex);
            _actionNodeGraphCtrl.onDeleteActionDefineInputPort(def.name);
            _actionDefine.removeInput(def);
            updateInputs();
            markUnsaved();
        }

        private void onAddOutput()
        {
            string title = game.lang._(ACTION_NEW_OUTPUT_DIALOG_TITLE);
            _ui.setActionPortTypes(getEditorVarTypes());
            _ui.displayCreatePortDefineDialog(ActionPortDefineType.Output, title, false);
        }

        /// <summary>
        /// Same mapping as onDeleteInput, assuming "exit" is the first output.
        /// </summary>
        private void onDeleteOutput(int outputIndex)
        {
            outputIndex++;   // 跳过默认的一个输出：离开该动作
            PortDefine def = _actionDefine.outputDefines.ElementAt(outputIndex);
            _actionNodeGraphCtrl.onDeleteActionDefineOutputPort(def.name);
            _actionDefine.removeOutput(def);
            updateOutputs();
            markUnsaved();
        }

        protected override void setUIEffects(string[] names, int activeIndex)
        {

        }

        /// <summary>
        /// Clears the unsaved flag before closing, so the title resets, and passes forceSave
        /// through to the scene editor.
        /// </summary>
        private async Task exit(bool forceSave = false)
        {
            clearUnsaved();
            await scene.editor.closeEditor(forceSave);
        }

        #region 动作管理

        /// <summary>
        /// Looks up a definition with the same id in the current card pool and removes it only if
        /// it is a GeneratedActionDefine, since as yields null otherwise. It then adds the edited
        /// object under curCardPoolId, refreshes events, and marks the pool, rather than this page,
        /// as unsaved.
        /// </summary>
        private void saveAction()
        {
            ICardPoolReference cardPoolRef = getCurrentCardPoolRef();

            GeneratedActionDefine copiedDef = game.card.getActionDefine(cardPoolRef, _actionDefine.defineId) as GeneratedActionDefine;
            if (copiedDef != null)
            {
                game.card.removeActionDefine(copiedDef);
            }

            game.card.addActionDefine(curCardPoolId, _actionDefine);
            scene.editor.updateAllEvents();
            scene.editor.markCardPoolUnsaved(curCardPoolId);

            clearUnsaved();
        }

        #endregion


        #region 定义管理
        private void updateProperties()
        {
            updateInputs();
            updateOutputs();
        }

        /// <summary>
        /// Builds the rows for the visible inputs. For array types the element type is resolved,
        /// its Name is mapped to a port type index, and that index picks the editor type name. A
        /// params array input therefore shows the element's type name followed by both the array
        /// and params suffixes.
        /// </summary>
        private void updateInputs()
        {
            ActionPortDefineViewData[] inps = _actionDefine.inputDefines
            // 跳过系统自动添加的输入（用于流程顺序控制，且不允许用户删除）
            // 有输入节点则愈发不需要这个入口节点了
            // 目前所有许可的输入点会自动和这些输入节点建立关系
            .Where(i => i.name != "enter")
            .Select((input, i) =>
            {
                i += 1; // 要避开 Enter 这个默认输入

                System.Type valueType = input.type;
                bool isParams = input.isParams;

                bool isArray = isTypeArray(valueType);
                if (isArray)
                {
                    valueType = valueType.GetElementType();
                }

                int typeIndex = GraphTypes.getPortTypeIndexByName(valueType.Name);
                string typeName = game.editor.getEditorPortTypeNames()[typeIndex];

                string arrayTypeDisplay = isArray ? game.lang._(ACTION_VARIABLE_IS_ARRAY) : string.Empty;
                string paramsTypeDisplay = isParams ? game.lang._(ACTION_VARIABLE_IS_PARAMS) : string.Empty;
                string displayTypeName = game.lang._(ACTION_VARIABLE_TYPE_NAME_TEMPLATE, typeName, arrayTypeDisplay, paramsTypeDisplay);
                return new ActionPortDefineViewData()
                {
                    name = input.getDisplayName(),
                    typeName = displayTypeName
                };
            }).ToArray();

            _ui.updateInputList(inps);

            _actionNodeGraphCtrl.updateActionDefineEntryAndReturnNodes();
        }

        private void updateOutputs()
        {
            // Same as updateInputs but skips "exit" and never adds the params suffix.
            ActionPortDefineViewData[] outs = _actionDefine.outputDefines
                // 跳过系统自动添加的输出（用于流程顺序控制，且不允许用户删除）
                // 有输出节点则愈发不需要这个出口节点了
                // 目前所有许可的返回值会自动和这些输出节点建立关系
                .Where(i => i.name != "exit")
                .Select((output, i) =>
                {
                    System.Type valueType = output.type;
                    bool isArray = isTypeArray(valueType);
                    if (isArray)
                    {
                        valueType = valueType.GetElementType();
                    }

                    int typeIndex = GraphTypes.getPortTypeIndexByName(valueType.Name);
                    string typeName = game.editor.getEditorPortTypeNames()[typeIndex];

                    string arrayTypeDisplay = isArray ? game.lang._(ACTION_VARIABLE_IS_ARRAY) : string.Empty;
                    string displayTypeName = game.lang._(ACTION_VARIABLE_TYPE_NAME_TEMPLATE, typeName, arrayTypeDisplay, string.Empty);
                    return new ActionPortDefineViewData()
                    {
                        name = output.getDisplayName(),
                        typeName = displayTypeName
                    };
                }).ToArray();

            _ui.updateOutputList(outs);

            _actionNodeGraphCtrl.updateActionDefineEntryAndReturnNodes();
        }

        /// <summary>
        /// True for array types other than System.Array itself.
        /// </summary>
        private bool isTypeArray(Type type)
        {
            return type.IsArray && type != typeof(Array);
        }

        /// <summary>
        /// Converts by one level to match isArray. For example, (T, true) gives T[] and (T[],
        /// false) gives T; a type that already matches is returned unchanged.
        /// </summary>
        private Type getTargetType(Type originType, bool isArray)
        {
            Type type = originType;
            bool originTypeIsArray = isTypeArray(type);
            if (isArray && !originTypeIsArray)
            {
                type = type.MakeArrayType();
            }
            else if (!isArray && originTypeIsArray)
            {
                type = type.GetElementType();
            }

            return type;
        }

        /// <summary>
        /// The index is over the full inputDefines, including "enter", so it is one higher than the
        /// UI list index.
        /// </summary>
        private bool isLastInput(int index)
        {
            return index == _actionDefine.inputDefines.Count() - 1;
        }

        /// <summary>
        /// Any type other than Function or Event shows as "动作". The chosen word is translated
        /// through _p with an empty context.
        /// </summary>
        private string getDefineTypeName(NodeDefineType type)
        {
            string typeName = "动作";
            switch (type)
            {
                case NodeDefineType.Function:
                    typeName = "函数";
                    break;
                case NodeDefineType.Event:
                    typeName = "事件";
                    break;
            }
            return game.lang._p("", typeName);
        }
        #endregion

        /// <summary>
        /// Read from game.editor on each access, so it follows the editor's current pool rather
        /// than the pool that was active when the page opened.
        /// </summary>
        private long curCardPoolId { get { return game.editor.currentCardPoolId; } }
    }
}
