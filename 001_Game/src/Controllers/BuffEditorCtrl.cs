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
    /// 增益编辑器Controller（BuffEditorPanel）：增益的皮肤、名称、描述、图片、持续特效、属性修改器与效果。
    /// </summary>
    internal class BuffEditorCtrl : CardPoolEditor
    {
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
        private static readonly string[] intModifyTypes = { StringTable.GAME_CARD_PROP_MODIFY_ADD, StringTable.GAME_CARD_PROP_MODIFY_SETTO };
        private static readonly string[] collectionModifyTypes = { StringTable.GAME_CARD_PROP_MODIFY_ADD, StringTable.GAME_CARD_PROP_MODIFY_SUB, StringTable.GAME_CARD_PROP_MODIFY_SETTO };

        [SerializeField]
        private BuffEditorPanel _ui;
        private GeneratedBuffDefine _buffDefine;
        private List<BuffSkin> _skins = new List<BuffSkin>();
        private BuffSkin _curSkin;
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
            if (_skins.Count == 0)
                _skins.Add(game.card.createBuffSkin(curCardPoolId, buffDefine.id));
            gameObject.SetActive(true);

            _ui.reset();
            _ui.setId(buffDefine.id);
            _ui.initLanguages(game.lang.getLanguagesWithSource().Select(l => game.lang.getLanguageShortCode(l)).ToArray());
            _ui.initModifierPropertyTypes(modifierProperties.Select(p => game.lang._p(StringTable.CONTEXT_CARD_PROPERTY, p.name)).ToArray());
            _ui.initValueFields(game.editor.getBuffInputProperties());
            _ui.setEffectTypes(game.card.getEffectNames());
            _curSkin = _skins[0];
            updateSkinNames();
            await setSkin(0);
            updateModifiers();

            var effects = buffDefine.effectList.ToArray();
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
            await display(info.displayObj.buffDefine, info.skins as BuffSkin[] ?? Array.Empty<BuffSkin>());
            if (info.unsaved)
                markUnsaved();
            else
                clearUnsaved();
        }

        public override void markUnsaved()
        {
            base.markUnsaved();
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
            _ui.onClickDeleteSkinButton += async () =>
            {
                // 增益至少保留一个皮肤
                if (_skins.Count <= 1)
                    return;
                markUnsaved();
                _skins.Remove(_curSkin);
                updateSkinNames();
                await setSkin(0);
            };
            _ui.onChangeName += name =>
            {
                markUnsaved();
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
                game.card.setBuffImagePath(getCurrentCardPoolRef(), _curSkin, "SOURCE", game.card.getResourcePath(sprite));
                _ui.setImage(sprite);
            };
            _ui.onInputFieldLanguageChanged += async (index, field) =>
            {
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
                _buffDefine.propModifierList.Add(new AttackModifier(0));
                onModifiersChanged();
            };
            _ui.OnRemoveModifier += index =>
            {
                _buffDefine.propModifierList.RemoveAt(index);
                onModifiersChanged();
            };
            _ui.OnChangeModifierProperty += (index, property) => replaceModifier(index, property, 0, null);
            _ui.OnChangeModifierOperator += (index, op) => replaceModifier(index, getPropertyIndex(_buffDefine.propModifierList[index]), op, getModifierValue(_buffDefine.propModifierList[index]));
            _ui.OnChangeModifierValue += (index, value) =>
            {
                var modifier = _buffDefine.propModifierList[index];
                replaceModifier(index, getPropertyIndex(modifier), getModifyTypeIndex(modifier), value);
            };
            _ui.OnChangeModifierCustomPropName += (index, name) =>
            {
                var modifier = _buffDefine.propModifierList[index] as CustomPropertyModifier;
                _buffDefine.propModifierList[index] = new CustomPropertyModifier(name, modifier.defaultValue, modifier.isSet);
                markUnsaved();
            };

            _ui.onClickAddEffectMenu += index => _effectEditorCtrl.createEffectByIndex(index);
            _ui.onClickEditEffectButton += async index =>
            {
                var effect = _buffDefine.effectList[index];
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
                if (ReferenceEquals(_effectEditorCtrl.getCurrentEffect(), effect))
                    _effectEditorCtrl.hideActionGraph();
                updateEffectList(_buffDefine.effectList.ToArray());
            };
            _ui.onEffectListItemInputFieldEndEdit += (index, value) =>
            {
                if (string.IsNullOrEmpty(value))
                    return;
                markUnsaved();
                _buffDefine.effectList[index].name = value;
                _ui.hideEffectListItemInputField(index);
                updateEffectList(_buffDefine.effectList.ToArray());
            };
            _effectEditorCtrl.onCreateEffect += onCreateEffect;
            _effectEditorCtrl.OnGraphEdited += markUnsaved;
            _graphEditor.onOpenNodeAnimationDialog += node =>
            {
                var source = new VFXSelectSourceNode(this, node);
                _graphEditor.displayAnimationDialog(source);
                _graphEditor.initNodeAnimationDialogEvents(game.anims.getNodeVisualEffectEventEditorNames(node));
                _graphEditor.updateAnimationDialog(source.getAnimationViewData());
                _graphEditor.updateAnimationDialogColors(source.getColorViewDatas());
            };
            // 皮肤的特效引用（由节点的特效对话框添加）
            _ui.onAnimationRefAnimationChanged += (index, anim) => changeAnimRef(index, r =>
            {
                var defines = game.anims.getAnimationDefinesForNode();
                r.animRef = anim > 0 ? new DefineReference(defines[anim - 1].cardPoolId, defines[anim - 1].id) : null;
            });
            _ui.onAnimationRefSourcePositionChanged += (index, position) => changeAnimRef(index, r => r.sourcePosition = position);
            _ui.onAnimationRefTargetPositionChanged += (index, position) => changeAnimRef(index, r => r.targetPosition = position);
            _ui.onRemoveAnimationRefButtonClicked += index =>
            {
                _curSkin.removeAnimRef(_curSkin.getAllAnimRefs()[index].key);
                markUnsaved();
                updateAnimationRefs();
            };

            _ui.onClickSaveButton += saveBuff;
            _ui.onClickCloseButton += onClickCloseButton;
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
            effect.cardDefineRef = null;
            effect.buffDefineRef = _buffDefine.getDefineRef();
            effect.name = getEffectDefaultName(effect, _buffDefine.effectList.Count + 1);
            _buffDefine.effectList.Add(effect);
            await _effectEditorCtrl.display(effect);
            _graphEditor.updateUndoRedoButton();
            updateEffectList(_buffDefine.effectList.ToArray());
            _ui.setEffectScrollValue(1f);
        }

        private void onClickCloseButton()
        {
            if (!hasUnsavedChanges)
            {
                _ = exit();
                return;
            }
            var options = new[] { game.lang._("保存"), game.lang._("不保存"), game.lang._("取消") };
            game.ui.dialog.ShowOptions(game.lang._("警告"), game.lang._(BUFF_WARNING_UNSAVED_CHANGES), options, async index =>
            {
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
            game.card.removeBuffDefine(curCardPoolId, _buffDefine.id);
            game.card.removeAllBuffSkins(curCardPoolId, _buffDefine.id);
            game.card.addBuffDefine(curCardPoolId, _buffDefine);
            foreach (var skin in _skins)
                game.card.addBuffSkin(curCardPoolId, skin);
            game.editor.updateBuffDefines();
            scene.editor.markCardPoolUnsaved(curCardPoolId);
            clearUnsaved();
        }

        private async Task exit(bool forceSave = false)
        {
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
            _ui.setSkinNames(_skins.Select(s => game.card.getLocalizedBuffName(poolRef, s, game.lang.getLanguage())).ToArray());
            _ui.setSkin(_skins.IndexOf(_curSkin));
        }

        private async Task setSkin(int index)
        {
            _curSkin = _skins[index];
            _ui.setSkin(index);
            var poolRef = getCurrentCardPoolRef();
            _ui.setName(game.card.getLocalizedBuffName(poolRef, _curSkin, _curNameLang));
            _ui.setDesc(game.card.getLocalizedBuffDesc(poolRef, _curSkin, _curDescLang));
            _ui.setPersistentAnim(getPersistentAnimName());
            updateAnimationRefs();
            _ui.setImage(await game.card.loadBuffImage(poolRef, _curSkin));
        }

        private void updateAnimationRefs()
        {
            var defines = game.anims.getAnimationDefinesForNode();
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
            change(_curSkin.getAllAnimRefs()[index]);
            markUnsaved();
            updateAnimationRefs();
        }

        private string getPersistentAnimName()
        {
            var define = game.anims.findAnimationDefineForBuff(_curSkin.persistentAnimRef?.animRef);
            return define != null ? game.lang._(define.name) : game.lang._("无");
        }

        private void onEditPersistentAnimClick()
        {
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
            return Array.FindIndex(modifierProperties, p => p.type == modifier.GetType());
        }

        private static int getModifyTypeIndex(PropModifier modifier)
        {
            switch (modifier)
            {
                case KeywordsModifier keywords:
                    return (int)keywords.modifyType;
                case TagModifier tags:
                    return (int)tags.modifyType;
                case IntPropModifier intModifier:
                    return intModifier.isSet ? 1 : 0;
                case CustomPropertyModifier custom:
                    return custom.isSet ? 1 : 0;
            }
            return 0;
        }

        /// <summary>
        /// 修改器的值，关键词和标签以编辑器的集合类型给出。
        /// </summary>
        private static object getModifierValue(PropModifier modifier)
        {
            switch (modifier)
            {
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
            return null;
        }

        /// <summary>
        /// 按属性、修改方式与值重建第index个修改器；值不合新属性时用默认值。
        /// </summary>
        private void replaceModifier(int index, int property, int modifyType, object value)
        {
            var old = _buffDefine.propModifierList[index];
            var strings = (value as IEnumerable<string>)?.ToArray() ?? Array.Empty<string>();
            var number = value is int i ? i : 0;
            bool isSet = modifyType == 1;
            PropModifier modifier;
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
                    modifier = new CustomPropertyModifier(old is CustomPropertyModifier c ? c.propertyName : string.Empty,
                        game.editor.validatePropertyValue(ListValueHelper.cloneValue(value) ?? 0, updateEditorBuffs), isSet);
                    break;
            }
            modifier.relatedPropName = old.relatedPropName;
            _buffDefine.propModifierList[index] = modifier;
            onModifiersChanged();
        }

        private void updateEditorBuffs()
        {
            game.editor.updateBuffDefines();
            _ui.initValueFields(game.editor.getBuffInputProperties());
        }
        #endregion

        /// <summary>
        /// 在特效对话框中编辑效果图中一个节点在当前皮肤中的特效。
        /// </summary>
        private class VFXSelectSourceNode : VFXSelectSource
        {
            private readonly BuffEditorCtrl _editor;
            private readonly Node _node;
            public VFXSelectSourceNode(BuffEditorCtrl editor, Node node)
            {
                _editor = editor;
                _node = node;
            }
            private MainManager game => _editor.game;
            private BuffSkin skin => _editor._curSkin;

            public override void changeProp(VisualEffectDialogInfo info)
            {
                game.anims.updateNodeAnimRef(_node, skin, info);
                _editor.markUnsaved();
                _editor.updateAnimationRefs();
            }
            public override string[] getAnimationNames() => game.anims.getAnimationEditorNamesForNode();
            public override VisualEffectDialogViewData getAnimationViewData() => game.anims.getNodeAnimationViewData(_node, skin);
            public override ColorModifyViewData[] getColorViewDatas() => game.anims.getAnimationColorViewDataForNode(_node, skin);
            public override void resetColors()
            {
                game.anims.resetNodeAnimColor(_node, skin);
                _editor.markUnsaved();
            }
            public override Color getAnimationColor(int index) => game.anims.getAnimationColorForNode(_node, skin, index);
            public override void setAnimationColor(int index, Color color)
            {
                game.anims.setNodeAnimColor(_node, skin, index, color);
                _editor.markUnsaved();
            }
            public override VFXPreviewData getPreviewData()
            {
                if (Game.Animations.SkinAnimationHelper.getNodeAnimationRef(_node, skin) is not { } refe)
                    return default;
                return new VFXPreviewData
                {
                    animDefine = game.anims.findAnimationDefineForNode(refe.animRef),
                    colorModifies = refe.getColorModifies(),
                    sourcePosition = refe.sourcePosition,
                    targetPosition = refe.targetPosition,
                };
            }
        }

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
            private PersistentAnimationRef animRef => _editor._curSkin.persistentAnimRef ??= new PersistentAnimationRef();
            private Game.Animations.AnimationDefine[] defines => game.anims.getAnimationDefinesForBuff();

            public override void changeProp(VisualEffectDialogInfo info)
            {
                // 第0项为无
                var define = info.animIndex > 0 ? defines[info.animIndex - 1] : null;
                animRef.animRef = define != null ? new DefineReference(define.cardPoolId, define.id) : new DefineReference(0, 0);
                _editor._ui.setPersistentAnim(_editor.getPersistentAnimName());
                _editor.markUnsaved();
            }
            public override string[] getAnimationNames() => game.anims.getAnimationEditorNamesForBuff();
            public override VisualEffectDialogViewData getAnimationViewData()
            {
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
