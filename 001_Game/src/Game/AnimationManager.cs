/*
 * Resolves visual-effect definitions for card pools, nodes and buffs. Builtin effects come from a
 * serialized list and become definitions keyed by list position once loadBuiltinAnimations runs.
 * The editor lists come from getAllAnimationDefines, split by isPersistent into buff (true) and
 * node (false) lists. Node editing reads a node's per-skin animation ref into dialog view data and
 * writes dialog results back. Editor name lists carry a leading "无" entry, so position 0 means no
 * effect. Color helpers layer per-target overrides on each define's default colors, and a static
 * cleaner drops skin animation refs whose node key no generated effect uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using BJSYGameCore;
using Game.Animations;
using MukioI18n;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using UI;
using UnityEngine;

namespace Game
{
    public class AnimationManager : Manager
    {
        /// <summary>
        /// Serialized source of the builtin effects; each entry's position in the array decides its
        /// define id, and null slots are skipped.
        /// </summary>
        [SerializeField]
        private BuiltinEffect[]        builtinEffectList;
        /// <summary>
        /// Builtin defines keyed by id (array index + 1); only loadBuiltinAnimations fills it, so
        /// it stays empty until that runs.
        /// </summary>
        private Dictionary<int, AnimationDefine> builtinAnimationDic { get; set; } = new Dictionary<int, AnimationDefine>();

        /// <summary>
        /// Marked with TranslateMsg so the default effect name is collected for translation.
        /// </summary>
        [TranslateMsg("默认的特效名称")]
        public const string VFX_DEFAULT_NAME = "特效";
        
        #region 动态特效

        /// <summary>
        /// 加载内置特效,只能生成一次
        /// </summary>
        public void loadBuiltinAnimations()
        {
            for (int i = 0; i < builtinEffectList.Length; i++)
            {
                var effect = builtinEffectList[i];
                if (effect == null) continue;

                var define = effect.toAnimationDefine();
                // Ids are index + 1, so a list [A, null, B] yields ids 1 and 3: null slots leave
                // gaps rather than shifting later ids.
                define.id = (i + 1);
                // Dictionary.Add throws on an id already present, which is why a second call fails
                // instead of reloading.
                builtinAnimationDic.Add(define.id, define);
            }
        }
        
        /// <summary>
        /// 根据cardpoolid和特效定义的id获取特效
        /// </summary>
        public AnimationDefine getAnimationDefine(ICardPoolReference poolRef, int id)
        {
            // A null pool reference yields null before any lookup.
            if (poolRef == null) return null;
            
            // The builtin dictionary is tried only for the builtin pool; if the id is absent
            // there, the lookup falls through to that pool's own animationDefineList.
            if (main.card.isBuiltinCardPool(poolRef) &&
                builtinAnimationDic.TryGetValue(id, out var define))
                return define;

            if (main.card.tryGetCardPool(poolRef, out var pool))
                return pool.animationDefineList.FirstOrDefault(a => a.id == id);
            return null;
        }
        
        /// <summary>
        /// 获取内置特效的名称
        /// </summary>
        public IEnumerable<string> getBuiltinEffectNames()
        {
            // Names follow serialized order with null slots dropped; the translator component uses
            // this list as its keys.
            return builtinEffectList.Where(e => e != null).Select(e => e.defineName).ToArray();
        }

        /// <summary>
        /// 获取全部内置特效定义
        /// </summary>
        public AnimationDefine[] getBuiltinAnimationDefines()
        {
            return builtinAnimationDic.Values.ToArray();
        }

        /// <summary>
        /// 获取全部(同时有内置和自定义)的特效定义
        /// </summary>
        public AnimationDefine[] getAllAnimationDefines()
        {
            // The result is the builtin dictionary's values, so every filter below works on those
            // defines.
            return getBuiltinAnimationDefines();
        }

        /// <summary>
        /// 根据条件筛选全部(同时有内置和自定义)的特效定义
        /// </summary>
        public AnimationDefine[] getAllAnimationDefines(bool isPersistent)
        {
            // isPersistent splits the set: true gives the buff list, false the node list.
            return getAllAnimationDefines().Where(d => d.isPersistent == isPersistent).ToArray();
        }

        /// <summary>
        /// 动作是否可以绑定特效
        /// </summary>
        public bool canActionAddEffect(ActionReference actionRef)
        {
            // An action can take an effect only when at least one local event is bound to it; a
            // null or empty result both give false.
            var evtRefs = main.card.getLocalActionBindedEventsRecursive(actionRef);
            return evtRefs != null && evtRefs.Length > 0;
        }
        
        #endregion
        
        public MainManager main
        {
            get
            {
                // Resolved through getManager on every access rather than stored.
                return getManager<MainManager>();
            }
        }
        
        #region 特效

        /// <summary>
        /// 获取用于编辑Buff特效的特效定义
        /// </summary>
        public AnimationDefine[] getAnimationDefinesForBuff()
        {
            return getAllAnimationDefines(true);
        }
        /// <summary>
        /// 获取用于编辑Buff特效的特效名
        /// </summary>
        public string[] getAnimationEditorNamesForBuff()
        {
            // The translated "无" entry is prepended, so editor index 0 means no effect and index k
            // maps to defines[k - 1]; e.g. defines [X, Y] give names [无, X, Y].
            return getAnimationDefinesForBuff().Select(d => main.lang._(d.name)).Prepend(main.lang._("无")).ToArray();
        }

        /// <summary>
        /// 获取用于编辑节点特效的特效定义
        /// </summary>
        public AnimationDefine[] getAnimationDefinesForNode()
        {
            return getAllAnimationDefines(false);
        }
        
        /// <summary>
        /// 获取用于编辑节点特效的特效名
        /// </summary>
        public string[] getAnimationEditorNamesForNode()
        {
            return getAnimationDefinesForNode().Select(d => main.lang._(d.name)).Prepend(main.lang._("无")).ToArray();
        }

        /// <summary>
        /// Matches both cardPoolId and defineId against the non-persistent list only, so a buff
        /// define with the same ids is not found here; a null reference yields null.
        /// </summary>
        public AnimationDefine findAnimationDefineForNode(DefineReference defRef)
        {
            if (defRef == null) return null;
            
            var array = getAnimationDefinesForNode();
            return array.FirstOrDefault(d => d.cardPoolId == defRef.cardPoolId && d.id == defRef.defineId);
        }
        
        /// <summary>
        /// Same lookup as the node version, but over the persistent defines.
        /// </summary>
        public AnimationDefine findAnimationDefineForBuff(DefineReference defRef)
        {
            if (defRef == null) return null;
            
            var array = getAnimationDefinesForBuff();
            return array.FirstOrDefault(d => d.cardPoolId == defRef.cardPoolId && d.id == defRef.defineId);
        }
        
        /// <summary>
        /// 获取特效编辑器数据
        /// </summary>
        public UI.VisualEffectDialogViewData getNodeAnimationViewData(Node node, ISkin skin)
        {
            var array = getAnimationDefinesForNode();
            // If no ref comes back, the dialog falls back to event index 0, no effect, position 0
            // and empty variable names.
            var info  = Animations.SkinAnimationHelper.getOrInitNodeAnimationRef(node, skin);

            var localEvtRefs = getLocalNodeVisualEffectEventRefs(node);

            int eventIndex                  = 0;
            int animIndex                   = -1;
            int sourcePosition              = 0;
            int targetPosition              = 0;
            string sourcePositionVarName    = string.Empty;
            string targetPositionVarName    = string.Empty;
            float blockSameTime             = 0;
            VFXDialogHideFlags hideFlags;
            if (info != null)
            {
                var eventRef = info.eventReference;
                // With no stored event, the node's default event stands in so the dialog still
                // shows a selection.
                if (eventRef == null) eventRef = main.eventManager.getDefaultNodeEvent(node);
                if (localEvtRefs != null && eventRef != null)
                {
                    // Array.IndexOf compares with Equals; an event missing from the local list
                    // falls back to index 0 rather than -1.
                    eventIndex = Array.IndexOf(localEvtRefs, eventRef);
                    if(eventIndex < 0) eventIndex = 0;
                }
                var animDefRef = info.animRef;
                if (animDefRef != null)
                {
                    var define = array.FirstOrDefault(d => d.cardPoolId == animDefRef.cardPoolId && d.id == animDefRef.defineId);
                    // animIndex stays -1 when no animation reference is stored; define is null
                    // when no node define matches the stored reference.
                    animIndex = Array.IndexOf(array, define);
                }

                sourcePosition          = info.sourcePosition;
                targetPosition          = info.targetPosition;
                sourcePositionVarName   = info.sourcePositionVarName;
                targetPositionVarName   = info.targetPositionVarName;
                blockSameTime           = info.blockSameTime;
            }

            hideFlags = VFXDialogHideFlags.None;
            // The event selector is hidden when the node has no bindable local events, e.g. when
            // it isn't an ActionNode.
            hideFlags |= (localEvtRefs == null ? VFXDialogHideFlags.Event : 0);
            // The variable-name fields show only for position values 4 or 5; any other value hides
            // them.
            hideFlags |= (sourcePosition is 4 or 5 ? 0 : VFXDialogHideFlags.SourcePositionVarName);
            hideFlags |= (targetPosition is 4 or 5 ? 0 : VFXDialogHideFlags.TargetPositionVarName);
            
            // animIndex is shifted by one to line up with getAnimationEditorNamesForNode, so -1
            // (no effect) becomes 0, the "无" entry.
            return new UI.VisualEffectDialogViewData()
            {
                eventIndex                 = eventIndex,
                animIndex                  = animIndex + 1,
                sourcePosition             = sourcePosition,
                targetPosition             = targetPosition,
                sourcePositionVarName      = sourcePositionVarName,
                targetPositionVarName      = targetPositionVarName,
                hideFlags                  = hideFlags,
                blockSameTime              = blockSameTime
            };
        }

        /// <summary>
        /// 根据编辑器数据更新特效
        /// </summary>
        public void updateNodeAnimRef(Node node, ISkin skin, UI.VisualEffectDialogInfo info)
        {
            var info2  = Animations.SkinAnimationHelper.getOrInitNodeAnimationRef(node, skin);
            var array = getAnimationDefinesForNode();
            var localEvtRefs = getLocalNodeVisualEffectEventRefs(node);

            // animIndex here indexes the node defines directly, with no prepended entry: a
            // negative value stores the empty DefineReference(0, 0), and any other value must be
            // below the array length or indexing throws.
            int animIndex = info.animIndex;
            if (animIndex < 0)
                info2.animRef = new DefineReference(0, 0);
            else
            {
                var define = array[animIndex];
                info2.animRef = new DefineReference(define.cardPoolId, define.id);
            }

            // eventIndex indexes the local event list directly; a negative index, or a node with
            // no local events, clears the stored event.
            info2.eventReference = localEvtRefs == null || info.eventIndex < 0 ? null : localEvtRefs[info.eventIndex];
            info2.sourcePosition        = info.sourcePosition;
            info2.targetPosition        = info.targetPosition;
            info2.sourcePositionVarName = info.sourcePositionVarName;
            info2.targetPositionVarName = info.targetPositionVarName;
            info2.blockSameTime         = info.blockSameTime;
        }

        /// <summary>
        /// 获取某个节点可以绑定的本地特效事件,需要指定card pool set
        /// </summary>
        public EventReference[] getNodeVisualEffectEventRefs(Node node, IEnumerable<ICardPoolReference> cardPoolset)
        {
            // Only ActionNode instances have bindable events, found recursively from their action
            // define across the given pools; every other node type yields null.
            var actionNode = node as ActionNode;
            if (actionNode != null)
            {
                var actionRef = actionNode.defineRef;
                return main.card.getActionBindedEventsRecursive(actionRef, cardPoolset);
            }

            return null;
        }

        /// <summary>
        /// 获取某个节点可以绑定的本地特效事件,使用本地card pool set
        /// </summary>
        public EventReference[] getLocalNodeVisualEffectEventRefs(Node node)
        {
            // Uses the local card pool references as the pool set.
            return getNodeVisualEffectEventRefs(node, main.card.getLocalCardPoolReferences());
        }

        /// <summary>
        /// 获取某个节点可以绑定的本地特效事件名字数组
        /// </summary>
        public string[] getNodeVisualEffectEventEditorNames(Node node)
        {
            var localEvtRefs = getLocalNodeVisualEffectEventRefs(node);

            //列表为空的话，隐藏界面的选项事件部分
            if (localEvtRefs == null) return null;

            return localEvtRefs.Select(r =>
            {
                // Each event define is fetched with the flag set to true and its name translated
                // for the editor, keeping the order of the references.
                var def = main.card.getLocalEventDefine(r, true);
                return main.eventManager.translateEventDefineNameForEditor(def);
            }).ToArray();
        }

        #endregion

        #region Color

        /// <summary>
        /// 获取某个特效的颜色数据
        /// </summary>
        public ColorModifyViewData[] getAnimationColorViewData(AnimationDefine define, IEnumerable<ColorModifyData> colorModifies)
        {
            // A null define gives an empty array, not null.
            if (define == null) return Array.Empty<ColorModifyViewData>();

            var animDefRef = define.getDefineRef();
            var targetGroups = define.getColorTargetGroups();
            // One entry per color target group, in group order; e.g. a define with three groups
            // yields three entries.
            var viewDatas = new ColorModifyViewData[targetGroups.Length];
            for (int i = 0; i < viewDatas.Length; i++)
            {
                var      colorTarget = targetGroups[i];
                // An override matches when it names this define's reference and this group's
                // index; a null override list leaves every entry at the group's default color.
                var modify = colorModifies?.FirstOrDefault(m => m.animationRef == animDefRef && m.targetIndex == i);
                Color color = colorTarget.color;
                if (modify != null)
                    color = modify.getColor();

                viewDatas[i] = new ColorModifyViewData()
                {
                    color = color
                };
            }

            return viewDatas;
        }
        
        /// <summary>
        /// 获取某个节点的动画的颜色数据
        /// </summary>
        public ColorModifyViewData[] getAnimationColorViewDataForNode(Node node, ISkin skin)
        {
            var info  = Animations.SkinAnimationHelper.getOrInitNodeAnimationRef(node, skin);
            return getAnimationColorViewDataForNode((IAnimationRef)info);
        }

        /// <summary>
        /// 获取某个节点的动画的颜色数据
        /// </summary>
        public ColorModifyViewData[] getAnimationColorViewDataForNode(IAnimationRef animRef)
        {
            // A missing ref or missing animation reference gives an empty array; an unmatched
            // reference reaches getAnimationColorViewData as a null define, with the same result.
            if (animRef == null) return Array.Empty<ColorModifyViewData>();

            var animDefRef = animRef.animRef;
            if (animDefRef == null) return Array.Empty<ColorModifyViewData>();

            var array = getAnimationDefinesForNode();
            var define = array.FirstOrDefault(d => d.cardPoolId == animDefRef.cardPoolId && d.id == animDefRef.defineId);

            return getAnimationColorViewData(define, animRef.getColorModifies());
        }

        /// <summary>
        /// 获取节点动画的颜色
        /// </summary>
        public Color getAnimationColorForNode(Node node, ISkin skin, int index)
        {
            var info = Animations.SkinAnimationHelper.getOrInitNodeAnimationRef(node, skin);
            return getAnimationColorForNode((IAnimationRef)info, index);
        }

        /// <summary>
        /// 获取节点动画的颜色
        /// </summary>
        public Color getAnimationColorForNode(IAnimationRef animRef, int index)
        {
            // Color.red is returned when there is no ref, no stored animation reference, or no
            // matching define.
            if (animRef == null) return Color.red;

            var animDefRef = animRef.animRef;
            if (animDefRef == null) return Color.red;

            var array = getAnimationDefinesForNode();
            var define = array.FirstOrDefault(d => d.cardPoolId == animDefRef.cardPoolId && d.id == animDefRef.defineId);

            return getAnimationColor(define, animRef.getColorModifies(), index);
        }

        public Color getAnimationColor(AnimationDefine define, IEnumerable<ColorModifyData> modifies, int index)
        {
            if (define == null) return Color.red;

            var animDefRef = define.getDefineRef();
            var targetGroups = define.getColorTargetGroups();
            // index must be a valid color target group index for this define, or the array access
            // throws; a matching override takes precedence over the group's default color.
            var colorTarget = targetGroups[index];
            var modify = modifies?.FirstOrDefault(m => m.animationRef == animDefRef && m.targetIndex == index);
            if (modify == null)
                return colorTarget.color;

            return modify.getColor();
        }

        /// <summary>
        /// 重置节点动画的颜色数据
        /// </summary>
        public void resetNodeAnimColor(Node node, ISkin skin)
        {
            var info  = Animations.SkinAnimationHelper.getOrInitNodeAnimationRef(node, skin);
            resetAnimColor(info);
        }
        
        /// <summary>
        /// 重置动画的颜色数据
        /// </summary>
        public void resetAnimColor(IAnimationRef animRef)
        {
            if (animRef == null) return;

            // Clears only the overrides tied to the currently selected animation reference.
            animRef.clearColorModify(animRef.animRef);
        }

        /// <summary>
        /// 改变节点动画的颜色
        /// </summary>
        public void setNodeAnimColor(Node node, ISkin skin, int index, Color color)
        {
            var info  = Animations.SkinAnimationHelper.getOrInitNodeAnimationRef(node, skin);
            setAnimationColor(info, index, color);
        }

        /// <summary>
        /// 改变动画的颜色
        /// </summary>
        public void setAnimationColor(IAnimationRef animRef, int index, Color color)
        {
            if (animRef == null) return;

            // Reuses an override already keyed by the current animation reference and target
            // index, creating and adding one only when none exists, so repeated calls for the same
            // pair edit one entry.
            var modify = Array.Find(animRef.getColorModifies(), m => m.animationRef == animRef.animRef && m.targetIndex == index);
            if (modify == null)
            {
                modify = new ColorModifyData()
                {
                    animationRef = animRef.animRef,
                    targetIndex  = index,
                };
                animRef.addColorModify(modify);
            }

            // Only r, g and b are copied; the override's alpha is left as it was.
            modify.r = color.r;
            modify.g = color.g;
            modify.b = color.b;
        }

        #endregion

        #region 特效 - 清理

        /// <summary>
        /// 清理未被引用的视觉特效
        /// </summary>
        public static void cleanUnusedVisualEffects(ISkin skin, IEnumerable<GeneratedEffect> effects)
        {
            // Each animation ref whose key matches no node key in the non-null generated effects'
            // graphs is removed from the skin.
            foreach (var animRef in skin.getAllAnimRefs())
            {
                var key = animRef.key;
                //只考虑节点使用的key
                var inUseKeys = effects.Where(e => e != null)
                                       .SelectMany(e => e.graph.nodes)
                                       .Select(n => SkinAnimationRef.getNodeKey(n));
                //检查key对应的影响节点是否在生成节点中
                if (inUseKeys?.Contains(key) != true)
                {
                    //移除
                    skin.removeAnimRef(key);
                }
            }
        }

        #endregion
    }
}
