/*
 * Runs the editing page for one generated rule logic. display binds the rule to the panel and to
 * the action node graph. Name and graph edits mark the page unsaved, which rebuilds the title.
 * Saving swaps the pool's stored rule with the same id for the edited instance and marks the card
 * pool unsaved. Deleting removes the rule from the pool and closes with forceSave. Awake must run
 * before display, since it finds the panel and wires every callback.
 */
using TouhouHeartstone;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using MukioI18n;

namespace Controllers
{
    internal class RuleEditorCtrl : UI.CardPoolEditor
    {
        private UI.RuleEditorPanel _ui;
        [UnityEngine.SerializeField] private ActionNodeGraphCtrl _actionNodeGraphCtrl;

        [TranslateMsg("动作编辑器/标题")]
        public const string RULE_EDITOR_TITLE = "规则编辑器";

        [TranslateMsg("编辑器中当玩家删除一个自定义规则的时候发出的警告")]
        public const string EDITOR_WARNING_DELETE_RULE = "是否要删除该自定义规则？";

        [TranslateMsg("尝试退出自定义规则的编辑页面，但没有保存情况下的警告")]
        public const string RULE_WARNING_UNSAVED_CHANGES = "是否将更改保存到该自定义规则中？";

        private GeneratedRuleLogic _ruleLogic;

        /// <summary>
        /// _ruleLogic is assigned before the graph is awaited, so the delete, save and rename
        /// handlers act on this rule from then on.
        /// </summary>
        public async Task display(GeneratedRuleLogic ruleLogic)
        {
            gameObject.SetActive(true);
            _ui.reset();
            _ui.setName(ruleLogic.name);
            _ruleLogic = ruleLogic;
            await _actionNodeGraphCtrl.display(ruleLogic);
            _graphEditor.display();
        }

        public override async Task display(UI.CardPoolDisplayPage info)
        {
            // A null page changes nothing. A page without a rule logic still becomes displayInfo
            // but displays nothing.
            if (info == null) return;
            displayInfo = info;
            GeneratedRuleLogic ruleLogic = info?.displayObj?.ruleLogic;
            if (ruleLogic != null)
            {
                await display(ruleLogic);
                // The page's stored flag is applied after display, so it decides the final unsaved
                // state and title.
                if (info.unsaved) markUnsaved();
                else clearUnsaved();
            }
        }

        private long curCardPoolId => game.editor.currentCardPoolId;

        public override void markUnsaved()
        {
            base.markUnsaved();
            // Runs after the base call so the title reads the updated hasUnsavedChanges.
            _ui.setTitleText(scene.editor.getTitleText(hasUnsavedChanges, game.lang._(RULE_EDITOR_TITLE)));
        }

        public override void clearUnsaved()
        {
            base.clearUnsaved();
            _ui.setTitleText(scene.editor.getTitleText(hasUnsavedChanges, game.lang._(RULE_EDITOR_TITLE)));
        }

        protected override void Awake()
        {
            base.Awake();
            if (_ui == null) _ui = GetComponentInChildren<UI.RuleEditorPanel>();
            _ui.onClickDeleteButton += onClickDeleteRuleButtonCallback;
            _ui.onClickSaveButton += onClickSaveButton;
            _ui.onClickCloseButton += onClickCloseButton;
            _ui.onNameChanged += onNameChangedCallback;
            _actionNodeGraphCtrl.OnGraphEdited += onGraphEdited;
        }

        private void onGraphEdited()
        {
            markUnsaved();
        }

        private void onClickDeleteRuleButtonCallback()
        {
            game.ui.dialog.ShowQuestion(game.langManager.getString("警告"), game.langManager.getString(EDITOR_WARNING_DELETE_RULE), async () =>
            {
                // Every rule sharing the edited id is removed from the pool resolved from
                // curCardPoolId, not only the first match.
                game.card.getCardPool(game.card.getLocalCardPoolInfo(curCardPoolId)).ruleLogicList.RemoveAll(r => r.id == _ruleLogic.id);
                scene.editor.markCardPoolUnsaved(curCardPoolId);
                scene.editor.removeDisplayPageOfObject(_ruleLogic);
                // forceSave true is passed because the pool was just marked unsaved.
                await exit(true);
            }, null);
        }

        private void onClickSaveButton()
        {
            saveLogic();
        }

        private async void onClickCloseButton()
        {
            if (hasUnsavedChanges)
            {
                string title = game.lang._("警告");
                string content = game.lang._(RULE_WARNING_UNSAVED_CHANGES);

                string saveBtn = game.lang._("保存");
                string dismissBtn = game.lang._("不保存");
                string cancelBtn = game.lang._("取消");

                var options = new string[] { saveBtn, dismissBtn, cancelBtn };
                // Index 0 saves, then exits. Index 1 drops the display page, discarding edits,
                // then exits. Cancel or any other index leaves the editor open with changes
                // pending.
                game.ui.dialog.ShowOptions(title, content, options, async (index) =>
                {
                    if (index == 0)
                    {
                        saveLogic();
                        await exit();
                    }
                    else if (index == 1)
                    {
                        scene.editor.removeDisplayPageOfObject(_ruleLogic);
                        await exit();
                    }
                });
            }
            else
            {
                await exit();
            }
        }

        private void onNameChangedCallback(string name)
        {
            markUnsaved();
            // The name is written straight onto the rule object, so it persists in memory even if
            // the page is closed without saving.
            _ruleLogic.name = name;
            _ui.setName(name);
        }

        protected override void setUIEffects(string[] names, int activeIndex)
        {
        }


        private async Task exit(bool forceSave = false)
        {
            // Unsaved state is cleared before closing, so closeEditor sees no pending edits on
            // this page.
            clearUnsaved();
            await scene.editor.closeEditor(forceSave);
        }

        private void saveLogic()
        {
            ICardPoolReference cardPoolRef = getCurrentCardPoolRef();
            var oldRuleLogic = game.card.getRuleLogic(cardPoolRef, _ruleLogic.id);
            // The old entry with the same id is removed first so the add below does not duplicate
            // it. When no stored rule has that id, the edited rule is simply added.
            if (oldRuleLogic != null)
            {
                game.card.getCardPool(cardPoolRef).ruleLogicList.Remove(oldRuleLogic);
            }
            game.card.addRuleLogic(curCardPoolId, _ruleLogic);
            scene.editor.markCardPoolUnsaved(curCardPoolId);
            clearUnsaved();
        }
    }
}
