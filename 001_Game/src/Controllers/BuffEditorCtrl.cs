/*
 * Drives the buff editor panel. display loads a buff define and its skins into the panel, and
 * Awake wires each panel event to a handler that edits the data in place, calls markUnsaved and
 * refreshes the affected part of the panel. Name, description, image and animation edits go to
 * _curSkin, the entry of _skins that the panel shows; modifiers, exist limits, custom properties
 * and effects go to _buffDefine. Nothing reaches the card pool until saveBuff replaces the pool's
 * define and skins. Closing with unsaved changes asks whether to save, discard or cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Game;
using MukioI18n;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UI;

namespace Controllers
{
    /// <summary>
    /// 增益编辑器Controller（BuffEditorPanel）：增益的皮肤、名称、描述、图片、持续特效、属性修改器、
    /// 存在时限、自定义属性与效果。
    /// </summary>
    internal class BuffEditorCtrl : CardPoolEditor
    {
        /// <summary>
        /// Each constant's text is passed through game.lang._ where it is shown.
        /// </summary>
        [TranslateMsg("增益编辑器/标题")]
        public const string BUFF_EDITOR_TITLE = "增益编辑器";
        [TranslateMsg("尝试删除增益的警告")]
        public const string EDITOR_WARNING_DELETE_BUFF = "确认要删除这个增益吗？";
        [TranslateMsg("尝试退出一个增益的编辑页面，但没有保存情况下的警告")]
        public const string BUFF_WARNING_UNSAVED_CHANGES = "是否将更改保存到该增益中？";

        /// <summary>
        /// 修改器可以修改的属性，与它们的修改方式：整数属性为增加或变为，集合属性为增加、减少或变为。
        /// </summary>
        private static readonly (string name, Type type, bool isCollection)[] modifierProperties =
        {
            (StringTable.CARD_PROP_NAME_ATTACK, typeof(AttackModifier), false),
            (StringTable.CARD_PROP_NAME_LIFE, typeof(LifeModifier), false),
            (StringTable.CARD_PROP_NAME_COST, typeof(CostModifier), false),
            (StringTable.CARD_PROP_NAME_SPELL_DAMAGE, typeof(SpellDamageModifier), false),
            (StringTable.CARD_PROP_NAME_DAMAGE_REDUCE, typeof(DamageReduceModifier), false),
            (StringTable.CARD_PROP_NAME_KEYWORDS, typeof(KeywordsModifier), true),
            (StringTable.CARD_PROP_NAME_CARD_TAG, typeof(TagModifier), true),
            (StringTable.CARD_PROP_NAME_CUSTOM_PROPERTY, typeof(CustomPropertyModifier), false),
        };
        /// <summary>
        /// A modifier type's position in modifierProperties is its property index in the panel and
        /// in replaceModifier's switch (0 attack through 7 custom property), so the two must stay
        /// in the same order. In intModifyTypes, index 0 is add and index 1 is set, matching isSet.
        /// </summary>
        private static readonly string[] intModifyTypes = { StringTable.GAME_CARD_PROP_MODIFY_ADD, StringTable.GAME_CARD_PROP_MODIFY_SETTO };
        private static readonly string[] collectionModifyTypes = { StringTable.GAME_CARD_PROP_MODIFY_ADD, StringTable.GAME_CARD_PROP_MODIFY_SUB, StringTable.GAME_CARD_PROP_MODIFY_SETTO };

        /// <summary>
        /// If this is not assigned in the inspector, Awake looks it up among the children.
        /// </summary>
        [SerializeField]
        private BuffEditorPanel _ui;
        private GeneratedBuffDefine _buffDefine;
        private List<BuffSkin> _skins = new List<BuffSkin>();
        /// <summary>
        /// Handlers expect _curSkin to be an element of _skins and find its panel index with
        /// IndexOf.
        /// </summary>
        private BuffSkin _curSkin;
        /// <summary>
        /// These are the language codes the name and description fields edit. display resets both
        /// to "SOURCE", and the panel's language selectors change them independently of the game's
        /// UI language.
        /// </summary>
        private string _curNameLang;
        private string _curDescLang;
        private long curCardPoolId => game.editor.currentCardPoolId;

        public async Task display(GeneratedBuffDefine buffDefine, BuffSkin[] skins)
        {
            _curNameLang = "SOURCE";
            _curDescLang = "SOURCE";
            _buffDefine = buffDefine;
            _skins.Clear();
            _skins.AddRange(skins);
            // A buff with no skins gets a new one here, so _skins[0] below exists.
            if (_skins.Count == 0)
                _skins.Add(game.card.createBuffSkin(curCardPoolId, buffDefine.id));
            gameObject.SetActive(true);

            _ui.reset();
            _ui.setId(buffDefine.id);
            // This is the same getLanguagesWithSource sequence that onInputFieldLanguageChanged
            // indexes, so dropdown index i maps back to the same language.
            _ui.initLanguages(game.lang.getLanguagesWithSource().Select(l => game.lang.getLanguageShortCode(l)).ToArray());
            // Property names are listed in modifierProperties order, so the panel's property index
            // equals the index from getPropertyIndex and the one used by replaceModifier.
            _ui.initModifierPropertyTypes(modifierProperties.Select(p => game.lang._p(StringTable.CONTEXT_CARD_PROPERTY, p.name)).ToArray());
            _ui.initValueFields(game.editor.getBuffInputProperties());
            _ui.initEventTriggerTimeNames(scene.editor.eventTriggerTimeEditorNames);
            _ui.setCustomPropertyTypes(EditorManager.getCustomPropTypes(), game.editor.getCustomPropNames());
            _ui.setEffectTypes(game.card.getEffectNames());
            // This is set before updateSkinNames because that method selects the current skin in
            // the dropdown by IndexOf.
            _curSkin = _skins[0];
            updateSkinNames();
            await setSkin(0);
            updateModifiers();
            updateExistLimits();
            await updateCustomProperties();

            var effects = buffDefine.effectList.ToArray();
            // The graph is hidden first so that an effect from a previously shown buff does not
            // stay open when this buff has no effects. Otherwise the first effect is shown.
            _effectEditorCtrl.hideActionGraph();
            if (effects.Length > 0)
                await _effectEditorCtrl.display(effects[0]);
            _effectEditorCtrl.updateEventTriggerTimes();
            updateEffectList(effects);
            _graphEditor.display();
        }

        public override async Task display(CardPoolDisplayPage info)
        {
            if (info?.displayObj?.buffDefine == null)
                return;
            displayInfo = info;
            // Skins that are not a BuffSkin array are treated as none, which makes display create
            // a fresh skin.
            await display(info.displayObj.buffDefine, info.skins as BuffSkin[] ?? Array.Empty<BuffSkin>());
            // The page's stored unsaved state is restored after display, replacing whatever state
            // the controller kept from the page shown before.
            if (info.unsaved)
                markUnsaved();
            else
                clearUnsaved();
        }

        public override void markUnsaved()
        {
            base.markUnsaved();
            // The title is rebuilt after base.markUnsaved so that it reflects the updated
            // hasUnsavedChanges.
            _ui.setTitleText(scene.editor.getTitleText(hasUnsavedChanges, game.lang._(BUFF_EDITOR_TITLE)));
        }

        public override void clearUnsaved()
        {
            base.clearUnsaved();
            _ui.setTitleText(scene.editor.getTitleText(hasUnsavedChanges, game.lang._(BUFF_EDITOR_TITLE)));
        }

        protected override void Awake()
        {
            base.Awake();
            if (_ui == null) _ui = GetComponentInChildren<BuffEditorPanel>();
            _ui.onChangeSkin += async index =>
            {
                markUnsaved();
                // 最后一项是新建皮肤
                if (index == _skins.Count)
                {
                    _skins.Add(game.card.createBuffSkin(curCardPoolId, _buffDefine.id));
                    updateSkinNames();
                }
                await setSkin(index);
            };
            // 皮肤以它的增益名称列出，改名即改这个名称
            _ui.onChangeSkinName += async name =>
            {
                // An empty name is ignored. The name is written in the game's current language,
                // the one updateSkinNames lists skins by, and setSkin then reloads the name field
                // in case it shows that language.
                if (string.IsNullOrEmpty(name))
                    return;
                markUnsaved();
                game.card.setBuffName(getCurrentCardPoolRef(), _curSkin, game.lang.getLanguage(), name);
                updateSkinNames();
                await setSkin(_skins.IndexOf(_curSkin));
            };
            _ui.onClickDeleteSkinButton += async () =>
            {
                // 增益至少保留一个皮肤
                if (_skins.Count <= 1)
                    return;
                markUnsaved();
                // The current skin is removed and the first remaining skin is selected.
                _skins.Remove(_curSkin);
                updateSkinNames();
                await setSkin(0);
            };
            _ui.onChangeName += name =>
            {
                markUnsaved();
                // This uses the language chosen for the name field, not the UI language, so only
                // that language's text changes. The skin list is refreshed because it shows names.
                game.card.setBuffName(getCurrentCardPoolRef(), _curSkin, _curNameLang, name);
                updateSkinNames();
            };
            _ui.onChangeDesc += desc =>
            {
                markUnsaved();
                game.card.setBuffDesc(getCurrentCardPoolRef(), _curSkin, _curDescLang, desc);
            };
            _ui.onNeedSelectImage += () => game.card.selectExternalImage(512, 512);
            _ui.onChangeBuffImage += sprite =>
            {
                markUnsaved();
                // The image path is stored under "SOURCE" whatever the language selectors show.
                game.card.setBuffImagePath(getCurrentCardPoolRef(), _curSkin, "SOURCE", game.card.getResourcePath(sprite));
                _ui.setImage(sprite);
            };
            _ui.onInputFieldLanguageChanged += async (index, field) =>
            {
                // index refers to the list given to initLanguages in display. setSkin reloads the
                // name and description in the newly chosen language.
                var lang = game.lang.getLanguagesWithSource()[index];
                if (field == BuffEditorPanel.BuffInputField.Name)
                    _curNameLang = lang;
                else
                    _curDescLang = lang;
                await setSkin(_skins.IndexOf(_curSkin));
            };
            _ui.onEditPersistentAnimClick += onEditPersistentAnimClick;

            _ui.onAddModifier += () =>
            {
                // A new modifier starts as attack, add 0. onModifiersChanged marks the buff
                // unsaved and rebuilds the rows.
                _buffDefine.propModifierList.Add(new AttackModifier(0));
                onModifiersChanged();
            };
            _ui.OnRemoveModifier += index =>
            {
                _buffDefine.propModifierList.RemoveAt(index);
                onModifiersChanged();
            };
            // Changing the property resets the modifier to add with a null value, which gives 0 or
            // an empty collection for the built-in properties.
            _ui.OnChangeModifierProperty += (index, property) => replaceModifier(index, property, 0, null);
            // Changing the operator keeps the property and value. For example, an attack modifier
            // adding 3 that is switched to index 1 becomes new AttackModifier(3, true).
            _ui.OnChangeModifierOperator += (index, op) => replaceModifier(index, getPropertyIndex(_buffDefine.propModifierList[index]), op, getModifierValue(_buffDefine.propModifierList[index]));
            _ui.OnChangeModifierValue += (index, value) =>
            {
                var modifier = _buffDefine.propModifierList[index];
                // Changing the value keeps the property and operator and rebuilds the modifier
                // with the new value.
                replaceModifier(index, getPropertyIndex(modifier), getModifyTypeIndex(modifier), value);
            };
            _ui.OnChangeModifierCustomPropName += (index, name) =>
            {
                var modifier = _buffDefine.propModifierList[index] as CustomPropertyModifier;
                // Only the name is replaced. The default value and set flag are kept, and the rows
                // are not rebuilt.
                _buffDefine.propModifierList[index] = new CustomPropertyModifier(name, modifier.defaultValue, modifier.isSet);
                markUnsaved();
            };

            _ui.onAddExistLimit += () =>
            {
                // A new limit uses the first trigger time in the editor's list and a count of 1.
                _buffDefine.existLimitList.Add(new BuffExistLimitDefine { triggerTime = scene.editor.eventTriggerTimes[0], count = 1 });
                markUnsaved();
                updateExistLimits();
            };
            _ui.onRemoveExistLimit += index =>
            {
                _buffDefine.existLimitList.RemoveAt(index);
                markUnsaved();
                updateExistLimits();
            };
            _ui.onChangeExistLimitEvent += (index, eventIndex) =>
            {
                // eventIndex indexes scene.editor.eventTriggerTimes, the list whose editor names
                // display gives to the panel.
                _buffDefine.existLimitList[index].triggerTime = scene.editor.eventTriggerTimes[eventIndex];
                markUnsaved();
            };
            _ui.onChangeExistLimitCount += (index, count) =>
            {
                _buffDefine.existLimitList[index].count = count;
                markUnsaved();
            };

            _ui.onAddCustomProperty += () => _ui.setCustomPropertyDialogVisible(true);
            _ui.onConfirmCreateCustomProperty += async item =>
            {
                // An empty or already used name keeps the dialog open and shows an error, so
                // propDict keys stay unique.
                if (string.IsNullOrEmpty(item.propertyName))
                {
                    _ui.showCustomPropertyDialogError(game.lang._("请输入名称！"));
                    return;
                }
                if (_buffDefine.propDict.ContainsKey(item.propertyName))
                {
                    _ui.showCustomPropertyDialogError(game.lang._("该名称已被使用！"));
                    return;
                }
                // A null value falls back to the default for the chosen type before it is stored.
                setCustomProperty(item.propertyName, item.value ?? NodeValueTypeHelper.getDefaultValue(item.type));
                _ui.setCustomPropertyDialogVisible(false);
                await updateCustomProperties();
            };
            _ui.onCustomPropertyChanged += async (name, value) =>
            {
                // Only the changed property's field is refreshed, not the whole list.
                setCustomProperty(name, value);
                await updateCustomProperty(name);
            };
            _ui.onRemoveCustomProperty += async name =>
            {
                // Removing a property rebuilds the whole list, because field positions shift.
                _buffDefine.propDict.Remove(name);
                markUnsaved();
                await updateCustomProperties();
            };
            _ui.onClickCustomPropertyButton += onClickCustomPropertyButton;

            // The effect editor creates the effect and reports it through onCreateEffect, which
            // attaches it to this buff.
            _ui.onClickAddEffectMenu += index => _effectEditorCtrl.createEffectByIndex(index);
            _ui.onClickEditEffectButton += async index =>
            {
                var effect = _buffDefine.effectList[index];
                // Clicking the effect that is already shown opens its rename field instead of
                // reloading it. A null name shows as empty text.
                if (ReferenceEquals(_effectEditorCtrl.getCurrentEffect(), effect))
                {
                    _ui.showEffectListItemInputField(index, effect.name ?? string.Empty);
                    return;
                }
                await _effectEditorCtrl.display(effect);
                updateEffectList(_buffDefine.effectList.ToArray());
                _graphEditor.updateUndoRedoButton();
            };
            _ui.onClickRemoveEffectButton += index =>
            {
                markUnsaved();
                var effect = _buffDefine.effectList[index];
                _buffDefine.effectList.RemoveAt(index);
                // If the removed effect is the one in the graph, the graph is hidden so it no
                // longer shows an effect that is gone from the list.
                if (ReferenceEquals(_effectEditorCtrl.getCurrentEffect(), effect))
                    _effectEditorCtrl.hideActionGraph();
                updateEffectList(_buffDefine.effectList.ToArray());
            };
            _ui.onEffectListItemInputFieldEndEdit += (index, value) =>
            {
                // With an empty name the rename field stays open and the old name is kept.
                if (string.IsNullOrEmpty(value))
                    return;
                markUnsaved();
                _buffDefine.effectList[index].name = value;
                _ui.hideEffectListItemInputField(index);
                updateEffectList(_buffDefine.effectList.ToArray());
            };
            _effectEditorCtrl.onCreateEffect += onCreateEffect;
            // Graph edits flag the buff as unsaved because the effects belong to _buffDefine.
            _effectEditorCtrl.OnGraphEdited += markUnsaved;
            _graphEditor.onOpenNodeAnimationDialog += node =>
            {
                // Node animation choices add references to the current skin. The getter lambda
                // reads _curSkin when it is used, and updateAnimationRefs refreshes this panel's
                // list.
                var source = new CardEditorCtrl.VFXSelectSourceNode(this, node, () => _curSkin, updateAnimationRefs);
                _graphEditor.displayAnimationDialog(source);
                _graphEditor.initNodeAnimationDialogEvents(game.anims.getNodeVisualEffectEventEditorNames(node));
                _graphEditor.updateAnimationDialog(source.getAnimationViewData());
                _graphEditor.updateAnimationDialogColors(source.getColorViewDatas());
            };
            // 皮肤的特效引用（也由节点的特效对话框添加）
            _ui.onAddAnimationRefButtonClicked += () =>
            {
                // Tries the keys AnimRef0, AnimRef1 and so on, up to the number of existing
                // references. With n references there are n + 1 candidates, so at least one is
                // free. For example, with AnimRef0 and AnimRef2 present it picks AnimRef1.
                var key = Enumerable.Range(0, _curSkin.getAllAnimRefs().Length + 1).Select(i => "AnimRef" + i).First(k => _curSkin.getAnimRef(k) == null);
                _curSkin.addAnimRef(new SkinAnimationRef(key, new DefineReference(0, 0)));
                markUnsaved();
                updateAnimationRefs();
            };
            _ui.onAnimationRefAnimationChanged += (index, anim) => changeAnimRef(index, r =>
            {
                var defines = game.anims.getAnimationDefinesForNode();
                // Index 0 of the panel's list is none and maps to a null reference. Index n maps
                // to defines[n - 1], the inverse of the + 1 in updateAnimationRefs.
                r.animRef = anim > 0 ? new DefineReference(defines[anim - 1].cardPoolId, defines[anim - 1].id) : null;
            });
            _ui.onAnimationRefSourcePositionChanged += (index, position) => changeAnimRef(index, r => r.sourcePosition = position);
            _ui.onAnimationRefTargetPositionChanged += (index, position) => changeAnimRef(index, r => r.targetPosition = position);
            _ui.onRemoveAnimationRefButtonClicked += index =>
            {
                // References are addressed by their position in getAllAnimRefs, the order in which
                // updateAnimationRefs listed them.
                _curSkin.removeAnimRef(_curSkin.getAllAnimRefs()[index].key);
                markUnsaved();
                updateAnimationRefs();
            };

            _ui.onClickSaveButton += saveBuff;
            _ui.onClickCloseButton += onClickCloseButton;
            // The confirm callback removes the buff and all its skins from the pool, refreshes the
            // editor's buff list, flags the pool unsaved and drops the page before closing.
            _ui.onClickDeleteButton += () => game.ui.dialog.ShowQuestion(game.lang._("警告"), game.lang._(EDITOR_WARNING_DELETE_BUFF), async () =>
            {
                game.card.removeBuffDefine(curCardPoolId, _buffDefine.id);
                game.card.removeAllBuffSkins(curCardPoolId, _buffDefine.id);
                game.editor.updateBuffDefines();
                scene.editor.markCardPoolUnsaved(curCardPoolId);
                scene.editor.removeDisplayPageOfObject(_buffDefine);
                await exit(true);
            });
        }

        private async void onCreateEffect(GeneratedEffect effect)
        {
            markUnsaved();
            // The card reference is cleared and this buff's reference is set, so the effect points
            // at this buff alone.
            effect.cardDefineRef = null;
            effect.buffDefineRef = _buffDefine.getDefineRef();
            // The default name uses the effect's 1-based position: with two effects already
            // present, the new one is numbered 3.
            effect.name = getEffectDefaultName(effect, _buffDefine.effectList.Count + 1);
            _buffDefine.effectList.Add(effect);
            await _effectEditorCtrl.display(effect);
            _graphEditor.updateUndoRedoButton();
            updateEffectList(_buffDefine.effectList.ToArray());
            // This is set after updateEffectList so that it applies to the rebuilt list.
            _ui.setEffectScrollValue(1f);
        }

        private void onClickCloseButton()
        {
            // With nothing unsaved the page closes at once. The task is discarded because this
            // handler is synchronous.
            if (!hasUnsavedChanges)
            {
                _ = exit();
                return;
            }
            var options = new[] { game.lang._("保存"), game.lang._("不保存"), game.lang._("取消") };
            game.ui.dialog.ShowOptions(game.lang._("警告"), game.lang._(BUFF_WARNING_UNSAVED_CHANGES), options, async index =>
            {
                // Option 0 saves, then closes. Option 1 drops the page so its edits are not kept,
                // then closes. Option 2 (cancel) does nothing, and the editor stays open.
                if (index == 0)
                {
                    saveBuff();
                    await exit();
                }
                else if (index == 1)
                {
                    scene.editor.removeDisplayPageOfObject(_buffDefine);
                    await exit();
                }
            });
        }

        /// <summary>
        /// 保存到卡池（内存中）：替换同ID的增益与它的所有皮肤。
        /// </summary>
        private void saveBuff()
        {
            // Removing first turns saving into a replace, so skins deleted in the editor do not
            // remain in the pool.
            game.card.removeBuffDefine(curCardPoolId, _buffDefine.id);
            game.card.removeAllBuffSkins(curCardPoolId, _buffDefine.id);
            game.card.addBuffDefine(curCardPoolId, _buffDefine);
            foreach (var skin in _skins)
                game.card.addBuffSkin(curCardPoolId, skin);
            game.editor.updateBuffDefines();
            // Only the in-memory pool changes here, so the pool is flagged unsaved for a later
            // write.
            scene.editor.markCardPoolUnsaved(curCardPoolId);
            clearUnsaved();
        }

        private async Task exit(bool forceSave = false)
        {
            // Every exit path, including discard and delete, clears the unsaved state before the
            // editor is closed.
            clearUnsaved();
            await scene.editor.closeEditor(forceSave);
        }

        protected override void setUIEffects(string[] names, int activeIndex)
        {
            _ui.setEffects(names, activeIndex);
        }

        #region 皮肤
        private void updateSkinNames()
        {
            var poolRef = getCurrentCardPoolRef();
            // Skins are listed by their buff name in the game's UI language, not in the name
            // field's language.
            _ui.setSkinNames(_skins.Select(s => game.card.getLocalizedBuffName(poolRef, s, game.lang.getLanguage())).ToArray());
            _ui.setSkin(_skins.IndexOf(_curSkin));
        }

        private async Task setSkin(int index)
        {
            _curSkin = _skins[index];
            _ui.setSkin(index);
            var poolRef = getCurrentCardPoolRef();
            // The name and description are read in the languages chosen by the field selectors.
            _ui.setName(game.card.getLocalizedBuffName(poolRef, _curSkin, _curNameLang));
            _ui.setDesc(game.card.getLocalizedBuffDesc(poolRef, _curSkin, _curDescLang));
            _ui.setPersistentAnim(getPersistentAnimName());
            updateAnimationRefs();
            // The image loads last and asynchronously, after the text fields are already filled.
            _ui.setImage(await game.card.loadBuffImage(poolRef, _curSkin));
        }

        private void updateAnimationRefs()
        {
            var defines = game.anims.getAnimationDefinesForNode();
            // animationIndex is the define's position plus one. 0 means no reference or no
            // matching define, because FindIndex returns -1. For example, a match at defines[2]
            // shows as 3.
            _ui.updateAnimationRefs(_curSkin.getAllAnimRefs().Select(r => new AnimationRefViewData
            {
                key = r.key,
                animationIndex = Array.FindIndex(defines, d => r.animRef != null && d.cardPoolId == r.animRef.cardPoolId && d.id == r.animRef.defineId) + 1,
                sourcePosition = r.sourcePosition,
                targetPosition = r.targetPosition,
            }).ToArray(), game.anims.getAnimationEditorNamesForNode(),
                UI.GraphEditorPanelCtrl.visualEffectPositionNames.Select(p => game.lang._p(UI.GraphEditorPanelCtrl.CONTEXT_VISUAL_EFFECT, p)).ToArray());
        }

        private void changeAnimRef(int index, Action<SkinAnimationRef> change)
        {
            // The reference object is changed in place, and then the list is rebuilt from the
            // skin.
            change(_curSkin.getAllAnimRefs()[index]);
            markUnsaved();
            updateAnimationRefs();
        }

        private string getPersistentAnimName()
        {
            // With no persistent reference, or one that matches no define, the label shows the
            // translation of "无".
            var define = game.anims.findAnimationDefineForBuff(_curSkin.persistentAnimRef?.animRef);
            return define != null ? game.lang._(define.name) : game.lang._("无");
        }

        private void onEditPersistentAnimClick()
        {
            // The dialog edits the current skin's persistent animation through this source object.
            // Unlike node dialogs, it gets no event names.
            var source = new VFXSelectSourcePersistent(this);
            _graphEditor.displayAnimationDialog(source);
            _graphEditor.updateAnimationDialog(source.getAnimationViewData());
            _graphEditor.updateAnimationDialogColors(source.getColorViewDatas());
        }
        #endregion

        #region 属性修改器
        private void onModifiersChanged()
        {
            markUnsaved();
            updateModifiers();
        }

        private void updateModifiers()
        {
            _ui.updateModifiers(_buffDefine.propModifierList.Select(m =>
            {
                var property = getPropertyIndex(m);
                // Collection properties get the add, subtract and set list; the others get add or
                // set. A null value is shown as an integer field.
                var value = getModifierValue(m);
                return new BuffModifierInfo
                {
                    propertyTypeIndex = property,
                    isCustomProperty = m is CustomPropertyModifier,
                    customPropertyName = m is CustomPropertyModifier ? m.propertyName : string.Empty,
                    modifyTypes = (modifierProperties[property].isCollection ? collectionModifyTypes : intModifyTypes).Select(t => game.lang._(t)).ToArray(),
                    modifyTypeIndex = getModifyTypeIndex(m),
                    valueType = value == null ? ActionNodeValueType.integer : NodeValueTypeHelper.getNodeValueType(value.GetType()).type,
                    value = value,
                };
            }).ToArray());
        }

        private static int getPropertyIndex(PropModifier modifier)
        {
            // Matching is on the exact runtime type, so a subclass of a listed modifier type is
            // not found.
            return Array.FindIndex(modifierProperties, p => p.type == modifier.GetType());
        }

        private static int getModifyTypeIndex(PropModifier modifier)
        {
            switch (modifier)
            {
                // Keyword and tag modifiers give their enum value as the index into
                // collectionModifyTypes. Integer and custom modifiers give 1 for set and 0 for
                // add, matching intModifyTypes.
                case KeywordsModifier keywords:
                    return (int)keywords.modifyType;
                case TagModifier tags:
                    return (int)tags.modifyType;
                case IntPropModifier intModifier:
                    return intModifier.isSet ? 1 : 0;
                case CustomPropertyModifier custom:
                    return custom.isSet ? 1 : 0;
            }
            // Any other modifier type reads as index 0.
            return 0;
        }

        /// <summary>
        /// 修改器的值，关键词和标签以编辑器的集合类型给出。
        /// </summary>
        private static object getModifierValue(PropModifier modifier)
        {
            switch (modifier)
            {
                // Keyword and tag arrays are added to new editor collections, with null read as
                // empty, so the panel does not get the modifier's own array.
                case KeywordsModifier keywords:
                    var keywordCollection = new KeywordCollection();
                    keywordCollection.AddRange(keywords.defaultValue ?? Array.Empty<string>());
                    return keywordCollection;
                case TagModifier tags:
                    var tagCollection = new CardTagCollection();
                    tagCollection.AddRange(tags.defaultValue ?? Array.Empty<string>());
                    return tagCollection;
                case IntPropModifier intModifier:
                    return intModifier.defaultValue;
                case CustomPropertyModifier custom:
                    return custom.defaultValue;
            }
            // Unknown modifier types give null, which updateModifiers shows as an integer field.
            return null;
        }

        /// <summary>
        /// 按属性、修改方式与值重建第index个修改器；值不合新属性时用默认值。
        /// </summary>
        private void replaceModifier(int index, int property, int modifyType, object value)
        {
            var old = _buffDefine.propModifierList[index];
            // value is read two ways: as strings for collection properties (anything else gives an
            // empty array) and as an int for numeric ones (anything else gives 0).
            var strings = (value as IEnumerable<string>)?.ToArray() ?? Array.Empty<string>();
            var number = value is int i ? i : 0;
            // For integer and custom properties, operator index 1 means set. Collection properties
            // instead cast modifyType to their ModifyType enum.
            bool isSet = modifyType == 1;
            PropModifier modifier;
            // The cases follow modifierProperties order, and any index past 6 builds a custom
            // property modifier.
            switch (property)
            {
                case 0: modifier = new AttackModifier(number, isSet); break;
                case 1: modifier = new LifeModifier(number, isSet); break;
                case 2: modifier = new CostModifier(number, isSet); break;
                case 3: modifier = new SpellDamageModifier(number, isSet); break;
                case 4: modifier = new DamageReduceModifier(number, isSet); break;
                case 5: modifier = new KeywordsModifier((KeywordsModifier.ModifyType)modifyType, strings); break;
                case 6: modifier = new TagModifier((TagModifier.ModifyType)modifyType, strings); break;
                default:
                    // The old property name is kept only when the old modifier was already custom.
                    // The value passes through cloneValue, null becomes 0, and the result is
                    // validated with updateEditorBuffs as the callback.
                    modifier = new CustomPropertyModifier(old is CustomPropertyModifier c ? c.propertyName : string.Empty,
                        game.editor.validatePropertyValue(ListValueHelper.cloneValue(value) ?? 0, updateEditorBuffs), isSet);
                    break;
            }
            // relatedPropName survives every rebuild, whatever the property change.
            modifier.relatedPropName = old.relatedPropName;
            _buffDefine.propModifierList[index] = modifier;
            onModifiersChanged();
        }

        private void updateEditorBuffs()
        {
            game.editor.updateBuffDefines();
            // The buff defines and the panel's value fields are refreshed together because the
            // input fields are built from buff properties.
            _ui.initValueFields(game.editor.getBuffInputProperties());
        }
        #endregion

        #region 存在时限
        private void updateExistLimits()
        {
            // header is the 1-based position. eventIndex is -1 when the stored trigger time is not
            // in the editor's list.
            _ui.updateExistLimits(_buffDefine.existLimitList.Select((l, i) => new BuffExistLimitInfo
            {
                header = (i + 1).ToString(),
                eventIndex = Array.IndexOf(scene.editor.eventTriggerTimes, l.triggerTime),
                count = l.count,
            }).ToArray());
        }
        #endregion

        #region 自定义属性
        /// <summary>
        /// 设置自定义属性的值（复制一份）。
        /// </summary>
        private void setCustomProperty(string name, object value)
        {
            // Every write goes through validatePropertyValue, with updateEditorBuffs passed to
            // refresh buff data and input fields.
            _buffDefine.propDict[name] = game.editor.validatePropertyValue(ListValueHelper.cloneValue(value), updateEditorBuffs);
            markUnsaved();
        }

        /// <summary>
        /// 把自定义属性列表值中indexes处的元素换成element。
        /// </summary>
        private async Task setCustomPropertyElement(string name, int[] indexes, object element)
        {
            // propDict changes only when the replacement succeeds, but the field is refreshed
            // either way so that it shows the stored value.
            if (ListValueHelper.replaceListElementByIndexes(_buffDefine.propDict[name], indexes, element, out var newValue))
                setCustomProperty(name, newValue);
            await updateCustomProperty(name);
        }

        private PropertyItemInfo getCustomPropertyItem(string name)
        {
            var value = _buffDefine.propDict[name];
            // The field type comes from the stored value's runtime type.
            return new PropertyItemInfo(name, NodeValueTypeHelper.getNodeValueType(value.GetType())) { value = value };
        }

        private async Task updateCustomProperties()
        {
            var items = _buffDefine.propDict.Keys.Select(getCustomPropertyItem).ToArray();
            _ui.updateCustomProperties(items);
            var fields = _ui.getCustomPropertyItemFields();
            // Fields are matched to items by position, so this relies on the panel creating its
            // fields in propDict key order.
            for (int i = 0; i < items.Length; i++)
                await fields[i].valueInputField.setInputFieldByValue(items[i].value, getCardPoolReferenceEnv(), game);
        }

        private async Task updateCustomProperty(string name)
        {
            var field = _ui.getCustomPropertyItemField(name);
            var item = getCustomPropertyItem(name);
            field.updateItem(item);
            await field.valueInputField.setInputFieldByValue(item.value, getCardPoolReferenceEnv(), game);
        }

        private async void onClickCustomPropertyButton(string name, int[] indexes, ValueInputFieldButton button)
        {
            var value = _buffDefine.propDict[name];
            switch (button)
            {
                case ValueInputFieldButton.CardButton:
                    // 选择卡牌时打开已引用卡牌所在的卡池
                    var cardPoolId = ListValueHelper.tryGetListElementByIndexes(value, indexes, out DefineReference cardRef) && cardRef.defineId != 0 ?
                        cardRef.cardPoolId : curCardPoolId;
                    // The card picker opens the pool of the card already referenced. It uses the
                    // current pool when the element is not a reference or its defineId is 0. Any
                    // card can be chosen, and the choice comes back through onCardSelected.
                    await displayCardSelectPanel(new CardSelectSourceCustomProperty { propName = name, propIndexes = indexes }, new[] { cardPoolId }, null, c => true);
                    break;
                case ValueInputFieldButton.CardEditButton:
                    if (ListValueHelper.tryGetListElementByIndexes(value, indexes, out DefineReference editRef))
                        await scene.editor.openReferedCard(editRef, async card => await setCustomPropertyElement(name, indexes, card.getDefineRef()));
                    break;
                // Opens another buff editor for the buff that the element refers to, looked up in
                // the current pool.
                case ValueInputFieldButton.BuffEditButton:
                    if (ListValueHelper.tryGetListElementByIndexes(value, indexes, out object buffValue) &&
                        game.editor.tryGetBuffDefine(curCardPoolId, buffValue, out var buffDefine))
                        await scene.editor.openBuffEditor(buffDefine);
                    break;
                case ValueInputFieldButton.CardPoolButton:
                    // The chosen pool is stored in the element as a CardPoolIDProxy of its id.
                    await scene.displayCardPoolSingleSelectPanel(new CardPoolSelectSourceCustomProperty(getCardPoolReferenceEnv(),
                        async poolRef => await setCustomPropertyElement(name, indexes, new CardPoolIDProxy(poolRef.cardPoolId))) { title = game.lang._("选择卡池") });
                    break;
            }
        }

        protected override async void onCardSelected(ICardSelectSource source, CardDefine cardDefine)
        {
            // Only selections made from a custom property button are handled here; all other
            // sources go only to the base class.
            base.onCardSelected(source, cardDefine);
            if (source is CardSelectSourceCustomProperty property)
                await setCustomPropertyElement(property.propName, property.propIndexes, cardDefine.getDefineRef());
        }

        /// <summary>
        /// 为自定义属性选择卡池
        /// </summary>
        private class CardPoolSelectSourceCustomProperty : CardPoolSelectSource
        {
            private readonly Action<CardPoolReference> _onConfirm;
            public CardPoolSelectSourceCustomProperty(IEnumerable<ICardPoolReference> cardPools, Action<CardPoolReference> onConfirm) : base(cardPools)
            {
                _onConfirm = onConfirm;
            }
            public override bool Confirm()
            {
                // Only the first selected pool is passed on, or null when none is selected. The
                // method returns true in every case.
                _onConfirm(_selectedCardPools.FirstOrDefault()?.ToReference());
                return true;
            }
        }
        #endregion

        /// <summary>
        /// 在特效对话框中编辑当前皮肤的持续特效。
        /// </summary>
        private class VFXSelectSourcePersistent : VFXSelectSource
        {
            private readonly BuffEditorCtrl _editor;
            public VFXSelectSourcePersistent(BuffEditorCtrl editor)
            {
                _editor = editor;
            }
            private MainManager game => _editor.game;
            /// <summary>
            /// Reading animRef creates an empty persistent reference on the current skin when it
            /// has none, so merely opening the dialog can add one.
            /// </summary>
            private PersistentAnimationRef animRef => _editor._curSkin.persistentAnimRef ??= new PersistentAnimationRef();
            private Game.Animations.AnimationDefine[] defines => game.anims.getAnimationDefinesForBuff();

            public override void changeProp(VisualEffectDialogInfo info)
            {
                // 第0项为无; the dialog already subtracts it, so it arrives as -1.
                var define = info.animIndex >= 0 ? defines[info.animIndex] : null;
                // No animation is stored as DefineReference(0, 0) rather than null. After that,
                // the label and the unsaved flag update.
                animRef.animRef = define != null ? new DefineReference(define.cardPoolId, define.id) : new DefineReference(0, 0);
                _editor._ui.setPersistentAnim(_editor.getPersistentAnimName());
                _editor.markUnsaved();
            }
            public override string[] getAnimationNames() => game.anims.getAnimationEditorNamesForBuff();
            public override VisualEffectDialogViewData getAnimationViewData()
            {
                // The dialog index is the define's position in the buff list plus one, or 0 for
                // none. The event, position and block-same-time controls are hidden.
                var define = game.anims.findAnimationDefineForBuff(animRef.animRef);
                return new VisualEffectDialogViewData
                {
                    animIndex = define == null ? 0 : Array.IndexOf(defines, define) + 1,
                    hideFlags = VFXDialogHideFlags.Event | VFXDialogHideFlags.SourcePosition | VFXDialogHideFlags.TargetPosition |
                        VFXDialogHideFlags.SourcePositionVarName | VFXDialogHideFlags.TargetPositionVarName | VFXDialogHideFlags.BlockSameTime,
                };
            }
            public override ColorModifyViewData[] getColorViewDatas() => game.anims.getAnimationColorViewDataForNode(animRef);
            public override void resetColors()
            {
                // Color edits change the skin's reference directly and mark the buff unsaved.
                game.anims.resetAnimColor(animRef);
                _editor.markUnsaved();
            }
            public override Color getAnimationColor(int index) => game.anims.getAnimationColorForNode(animRef, index);
            public override void setAnimationColor(int index, Color color)
            {
                game.anims.setAnimationColor(animRef, index, color);
                _editor.markUnsaved();
            }
            public override VFXPreviewData getPreviewData()
            {
                return new VFXPreviewData
                {
                    animDefine = game.anims.findAnimationDefineForBuff(animRef.animRef),
                    colorModifies = animRef.getColorModifies(),
                };
            }
        }
    }
}
