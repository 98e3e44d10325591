/*
 * Keeps the catalogue of events used by the card effect editor. Built-in event defines are found
 * by reflection over every loaded assembly, cached and sorted by name, while events for
 * effect-type generated action defines are built on demand with their child events taken from the
 * action's graph. Child-event lookups recurse through action graphs, event child lists and the
 * table of built-in action ids bound to events through EventNodeAttribute, and use the output list
 * itself to skip repeats and stop cycles. Editor labels go through game.lang, with a fixed name
 * table for built-in events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BJSYGameCore;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UnityEngine;

namespace Game
{
    public class EventManager : Manager
    {
        /// <summary>
        /// Backed by the serialized _game field, which no code in this class assigns; every member
        /// that reads game needs it set.
        /// </summary>
        public MainManager game => _game;

        /// <summary>
        /// Loads on first call if onAwake has not run yet. With includeHidden false, defines whose
        /// eventName is in _hiddenEvents are dropped. A new array is returned each time, so callers
        /// can change it without touching the cached list.
        /// </summary>
        public EventDefine[] getOrLoadBuiltinEventDefines(bool includeHidden = true)
        {
            if (_builtinEventDefineList == null)
            {
                loadBuiltinEvents();
            }
            var eventDefines = _builtinEventDefineList
                            .Where(e => includeHidden || !isEventHidden(e));
            return eventDefines.ToArray();
        }

        /// <summary>
        /// Label shown for the any-event choice, translated under the event-name context.
        /// </summary>
        public string getAnyEventDefineNameForEditor()
        {
            return game.lang._p("事件名称", "任意事件");
        }

        /// <summary>
        /// Names found in _eventNameTranslations are swapped for their display text before going to
        /// lang._p with an empty context; other names pass through unchanged as the text to
        /// translate.
        /// </summary>
        public string translateBuiltinEventNameForEditor(string eventName)
        {
            if (_eventNameTranslations.TryGetValue(eventName, out string name))
            {
                return game.lang._p("", name);
            }
            return game.lang._p("", eventName);
        }

        /// <summary>
        /// Checks run in order: null gives the unknown-event label, a cardPoolId of 0 is treated as
        /// built-in and uses the name table, a GeneratedEventDefine shows the editorName of the
        /// action it was made from, and anything else has its raw eventName translated.
        /// </summary>
        public string translateEventDefineNameForEditor(EventDefine define)
        {
            if (define == null)
            {
                return game.lang._p("事件名称", "未知事件");
            }
            if (define.cardPoolId == 0L)
            {
                return translateBuiltinEventNameForEditor(define.eventName);
            }
            if (define is GeneratedEventDefine generatedEventDefine)
            {
                return game.card.getLocalActionDefine(generatedEventDefine.actionReference).editorName;
            }
            return game.lang._p("事件名称", define.eventName);
        }

        /// <summary>
        /// A null reference gets the unknown-event label here; if the define lookup returns null,
        /// translateEventDefineNameForEditor gives the same label.
        /// </summary>
        public string translateEventReferenceNameForEditor(EventReference eventRef)
        {
            if (eventRef == null)
            {
                return game.lang._p("事件名称", "未知事件");
            }
            var eventDefine = game.card.getLocalEventDefine(eventRef, true);
            return translateEventDefineNameForEditor(eventDefine);
        }

        /// <summary>
        /// Wraps the event label in the before or after format string; a type that is neither
        /// leaves the bare label.
        /// </summary>
        public string translateEventTriggerTimeNameForEditor(EventTriggerTime time)
        {
            var lang = game.lang;
            var eventRefText = translateEventReferenceNameForEditor(time.defineRef);
            if (time.type == EventTriggerTimeType.before)
            {
                return lang._p("事件名称", "{0}时", eventRefText);
            }
            else if (time.type == EventTriggerTimeType.after)
            {
                return lang._p("事件名称", "{0}后", eventRefText);
            }
            return eventRefText;
        }

        /// <summary>
        /// Action defines of any other type are skipped; the rest give one event define each, in
        /// input order.
        /// </summary>
        public EventDefine[] generateEventDefines(IEnumerable<GeneratedActionDefine> actionDefines)
        {
            // 只有行动类型的节点能够转换为事件
            var effectDefines = actionDefines.Where(a => a.type == NodeDefineType.effect);
            var list = new List<EventDefine>();
            foreach (var actionDefine in effectDefines)
            {
                var eventDefine = generateEventDefineForActionDefine(actionDefine);
                list.Add(eventDefine);
            }
            return list.ToArray();
        }

        /// <summary>
        /// The new define keeps the action's reference and card pool id, takes its name from the
        /// action, lists the effect actions and bound built-in events found in the action's graph
        /// as children, and copies the argument variable infos for both trigger times.
        /// </summary>
        public EventDefine generateEventDefineForActionDefine(GeneratedActionDefine actionDefine)
        {
            var eventName = actionDefine.getEventName();
            var actionRef = actionDefine.getReference();
            var children = new List<EventReference>();
            getActionChildrenEventsNonAlloc(actionDefine, children);
            var eventDefine = (EventDefine)new GeneratedEventDefine(actionRef);
            eventDefine.cardPoolId = actionDefine.cardPoolId;
            eventDefine.eventName = eventName;
            eventDefine.childrenEvents = children.ToArray();
            eventDefine.beforeVariableInfos = actionDefine.getBeforeEventArgVarInfos();
            eventDefine.afterVariableInfos = actionDefine.getAfterEventArgVarInfos();
            return eventDefine;
        }

        /// <summary>
        /// Only the current eventName is matched against _hiddenEvents, exactly and
        /// case-sensitively.
        /// </summary>
        public bool isEventHidden(EventDefine define)
        {
            return _hiddenEvents.Contains(define.eventName);
        }

        /// <summary>
        /// Depth-first: each child not yet in list is added and then expanded, so a child already
        /// present, whether from an earlier call or a cycle, is neither repeated nor walked again.
        /// A missing define or one without children leaves list unchanged. The pool is resolved
        /// from eventRef.cardPoolId within poolSet.
        /// </summary>
        public void getEventReferenceChildrenNonAlloc(EventReference eventRef, IEnumerable<ICardPoolReference> poolSet, List<EventReference> list)
        {
            var poolRef = game.card.getCardPoolReferenceInEnv(eventRef.cardPoolId, poolSet);
            var define = game.card.getEventDefine(poolRef, eventRef.eventName, true);
            if (define?.childrenEvents == null)
            {
                return;
            }
            foreach (var child in define.childrenEvents)
            {
                if (!list.Contains(child))
                {
                    list.Add(child);
                    getEventReferenceChildrenNonAlloc(child, poolSet, list);
                }
            }
        }

        /// <summary>
        /// Fills the built-in cache at startup so later getOrLoadBuiltinEventDefines calls do not
        /// pay for the reflection scan.
        /// </summary>
        protected override void onAwake()
        {
            base.onAwake();
            loadBuiltinEvents();
        }

        /// <summary>
        /// Replaces the cache with a fresh list built from every concrete EventDefine subclass in
        /// every loaded assembly. A type whose parameterless construction throws is logged and
        /// skipped. Children come from EventChildrenAttribute as references with card pool id 0, or
        /// an empty array when the attribute is missing.
        /// </summary>
        private void loadBuiltinEvents()
        {
            _builtinEventDefineList = new List<EventDefine>();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                var types = assembly.GetTypes();
                foreach (var type in types)
                {
                    if (type.IsSubclassOf(typeof(EventDefine)) && !type.IsAbstract)
                    {
                        EventDefine defineInstance;
                        try
                        {
                            defineInstance = Activator.CreateInstance(type) as EventDefine;
                        }
                        catch (Exception ex)
                        {
                            Debug.LogWarning($"无法加载事件类型{type.FullName}：{ex}");
                            continue;
                        }
                        var eventName = EventHelper.getName(defineInstance);
                        EventReference[] children;
                        var childrenAttr = type.getAttribute<EventChildrenAttribute>(true);
                        if (childrenAttr != null)
                        {
                            children = childrenAttr.childrenTypes
                                .Select(t => new EventReference(0L, EventHelper.getName(t)))
                                .ToArray();
                        }
                        else
                        {
                            children = new EventReference[] { };
                        }
                        defineInstance.eventName = eventName;
                        defineInstance.childrenEvents = children;
                        _builtinEventDefineList.Add(defineInstance);
                    }
                }
            }
            // string.CompareTo uses the current culture, so the order of names can differ between
            // locales.
            _builtinEventDefineList.Sort((a, b) => a.eventName.CompareTo(b.eventName));
        }




        /// <summary>
        /// Looks up the built-in action id in the lazily loaded binding table; every result has
        /// card pool id 0, and an id with no binding gives an empty array, never null.
        /// </summary>
        public EventReference[] getBuiltinActionBindedEvents(int defineId)
        {
            if (getOrLoadNodeBindingDic().TryGetValue(defineId, out var eventNames))
            {
                return eventNames.Select(n => new EventReference(0L, n)).ToArray();
            }
            else
            {
                return Array.Empty<EventReference>();
            }
        }

        /// <summary>
        /// Each bound event is added followed by all its descendants, resolved in the built-in card
        /// pool only. With a node bound to events A and B where A has child B, the result is A then
        /// B, with B listed once.
        /// </summary>
        public EventReference[] getBuiltinActionBindedEventsRecursive(int defineId)
        {
            var events = getBuiltinActionBindedEvents(defineId);
            if (events == null || events.Length < 1)
            {
                return events;
            }
            var result = new List<EventReference>();
            foreach (var e in events)
            {
                if (!result.Contains(e))
                {
                    // 包括自身
                    result.Add(e);
                    // 递归添加子事件
                    getEventReferenceChildrenNonAlloc(e, new ICardPoolReference[] { CardManager.builtinCardPoolReference }, result);
                }
            }
            return result.ToArray();
        }

        public EventReference[] getActionChildrenEvents(GeneratedActionDefine actionDefine)
        {
            var list = new List<EventReference>();
            getActionChildrenEventsNonAlloc(actionDefine, list);
            return list.ToArray();
        }

        /// <summary>
        /// Walks every ActionNode in the action's graph. A node pointing to a generated effect-type
        /// action contributes that action's event and, only when the event is new to list, the
        /// events inside that action's own graph, which keeps mutually referring actions from
        /// looping. Any other node whose action is in a built-in pool contributes its bound events
        /// and their descendants. Nodes of other kinds are ignored.
        /// </summary>
        public void getActionChildrenEventsNonAlloc(GeneratedActionDefine generatedActionDefine, List<EventReference> list)
        {
            foreach (var node in generatedActionDefine.graph.nodes)
            {
                if (node is ActionNode actionNode)
                {
                    var subActionRef = actionNode.defineRef;
                    if (game.card.getLocalActionDefine(subActionRef) is GeneratedActionDefine subGeneratedActionDefine && subGeneratedActionDefine.type == NodeDefineType.effect)
                    {
                        // 找到子节点
                        var eventRef = CardManager.getEventReferenceOfAction(subGeneratedActionDefine);
                        if (!list.Contains(eventRef))
                        {
                            list.Add(eventRef);
                            getActionChildrenEventsNonAlloc(subGeneratedActionDefine, list);
                        }
                    }
                    else if (game.card.isBuiltinCardPool(subActionRef.cardPoolId))
                    {
                        // 内置节点的字段绑定的事件
                        var eventNames = getBuiltinActionBindedEventsRecursive(subActionRef.defineId);
                        foreach (var eventName in eventNames)
                        {
                            if (!list.Contains(eventName))
                            {
                                list.Add(eventName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first entry of eventNodeDefaultBindingDic, in dictionary enumeration order,
        /// whose key isBuiltinReference matches the node's action; non-action nodes and unmatched
        /// ones give null.
        /// </summary>
        [Obsolete]
        public EventReference getDefaultNodeEvent(Node node)
        {
            if (!(node is ActionNode actionNode))
            {
                return null;
            }
            foreach (var kv in eventNodeDefaultBindingDic)
            {
                if (ActionReferenceHelper.isBuiltinReference(actionNode.defineRef, kv.Key))
                {
                    return new EventReference(0L, EventHelper.getName(kv.Value));
                }
            }
            return null;
        }

        /// <summary>
        /// Only the assembly holding EffectEditorLibrary is scanned, once; the table is cached for
        /// later calls.
        /// </summary>
        private Dictionary<int, string[]> getOrLoadNodeBindingDic()
        {
            if (eventNodeBindingDic == null)
            {
                var assemblies = new Assembly[] { typeof(EffectEditorLibrary).Assembly};
                eventNodeBindingDic = loadNodeBindingDic(assemblies);
            }
            return eventNodeBindingDic;
        }

        /// <summary>
        /// Considers public and non-public static methods of each type; a method counts only when
        /// it carries both EventNodeAttribute and ActionNodeMethodAttribute. Dictionary.Add throws
        /// if two methods share a defineId.
        /// </summary>
        private Dictionary<int, string[]> loadNodeBindingDic(Assembly[] assemblies)
        {
            var dic = new Dictionary<int, string[]>();
            var methods = assemblies.SelectMany(a => a.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)));
            foreach (var method in methods)
            {
                var nodeAttr = method.GetCustomAttribute<EventNodeAttribute>();
                if (nodeAttr != null)
                {
                    var methodAttribute = method.GetCustomAttribute<ActionNodeMethodAttribute>();
                    if (methodAttribute != null)
                    {
                        dic.Add(methodAttribute.defineId, nodeAttr.types.Select(t => EventHelper.getName(t)).ToArray());
                    }
                }
            }
            return dic;
        }
        /// <summary>
        /// Null until loadBuiltinEvents runs; getOrLoadBuiltinEventDefines checks for that.
        /// </summary>
        private List<EventDefine> _builtinEventDefineList;
        [SerializeField]
        private MainManager _game;
        /// <summary>
        /// Maps built-in action define ids to the event names of the types in their
        /// EventNodeAttribute; null until the first lookup.
        /// </summary>
        private Dictionary<int, string[]> eventNodeBindingDic;
        /// <summary>
        /// Event names left out of getOrLoadBuiltinEventDefines when includeHidden is false;
        /// compared to eventName exactly.
        /// </summary>
        private static string[] _hiddenEvents = new string[] {
            "SecretTriggerEvent",
            "MissionCompleteEvent",
            "RebornEvent",
            "RevealEvent",
            "SelectCardEvent",
            "SelectCardDefineEvent",
            "BeChargedEvent",
            "TestEvent",
            "SetCardPropEvent",
            "ElementMixEvent",
            "UpdateDeathEvent",
            "GeneratedEvent",
            "SetEventVarEvent",
            "AutocastEvent",
            "MassAddBuffEvent",
            "MassDamageEvent",
            "MassDiscardEvent",
            "MassEnterFieldEvent",
            "MassHealEvent",
            "MassMoveCardEvent",
            "MassMoveToHeadEvent",
            "MassReturnHandEvent",
            "MassSealEvent",
            "MassSetCardDefineEvent",
            "MassShuffleToDeckEvent",
            "SplitDamageEvent",
            "ChangeCardVisibilityEvent",
            "ChangeCardPropVisibilityEvent",
            "ChangeBuffPropVisibilityEvent",
            "RevealCardDefineEvent",
            "EffectActivationEvent",
        };
        /// <summary>
        /// Keys are event names, values the display text passed to lang._p; names not listed fall
        /// back to the raw event name.
        /// </summary>
        private static Dictionary<string, string> _eventNameTranslations = new Dictionary<string, string>()
        {
            { "AddBuffEvent", "添加增益"},
            { "RemoveBuffEvent", "移除增益"},
            { "MoveCardEvent", "卡牌移动" },
            { "CardPropChangeEvent","卡牌属性变动" },
            { "BuffPropertyChangeEvent","增益属性变动" },
            { "SetCardPropEvent", "修改卡牌属性"},
            { "TurnStartEvent", "回合开始"},
            { "UseEvent", "使用卡牌"},
            { "SetArmorEvent", "护甲改变"},
            { "TurnEndEvent", "回合结束"},
            { "SilenceEvent", "封印"},
            { "AttackEvent", "攻击"},
            { "DamageEvent", "伤害"},
            { "HealEvent", "治疗"},
            { "DeathEvent", "死亡/摧毀"},
            { "SecretTriggerEvent", "陷阱触发"},
            { "MissionCompleteEvent", "任务完成"},
            { "ComeOnStageEvent", "宣言"},
            { "InitEvent", "初始化"},
            { "StartEvent", "对战开始"},
            { "GameEndEvent", "游戏结束"},
            { "InitReplaceEvent", "初始手牌替换"},
            { "SetMaxGemEvent", "设置最大灵力"},
            { "BurnEvent", "爆牌"},
            { "EnterFieldEvent", "入场"},
            { "SelectCardDefineEvent", "选择卡牌定义"},
            { "RebornEvent", "复活"},
            { "RevealEvent", "揭示"},
            { "RevealDuelEvent", "信仰对决"},
            { "SetGemEvent", "设置灵力"},
            { "DrawEvent", "抽卡"},
            { "FatigueEvent", "疲劳"},
            { "SelectCardEvent", "选择卡牌"},
            { "DiscardEvent", "弃牌"},
            { "SetCardDefineEvent", "变形"},
            { "ShackleEvent", "禁锢"},
            { "EquipItemEvent", "装备道具"},
            { "BeChargedEvent", "蓄力"},
            { "ElementMixEvent", "元素融合"},
            { "SetEventVarEvent", "设置事件变量"},
            { "AutocastEvent", "自动施放"},
            { "MassAddBuffEvent", "群体添加增益"},
            { "MassDamageEvent", "群体伤害"},
            { "MassDiscardEvent", "群体弃牌"},
            { "MassEnterFieldEvent", "群体入场"},
            { "MassHealEvent", "群体治疗"},
            { "MassMoveCardEvent", "群体移动卡牌"},
            { "MassMoveToHeadEvent", "群体移动至延迟区"},
            { "MassReturnHandEvent", "群体移回手牌"},
            { "MassSealEvent", "群体封印"},
            { "MassSetCardDefineEvent", "群体变形"},
            { "MassShuffleToDeckEvent", "群体洗入牌库"},
            { "SplitDamageEvent", "分配伤害"},
            { "ChangeCardVisibilityEvent", "卡牌可见性变动"},
            { "ChangeCardPropVisibilityEvent", "卡牌属性可见性变动"},
            { "ChangeBuffPropVisibilityEvent", "增益属性可见性变动"},
            { "RevealCardDefineEvent", "展示卡牌定义"},
            { "LifestealEvent", "吸血"},
            { "EffectTriggerEvent", "效果发动"},
            
        };

        /// <summary>
        /// Keys are built-in action define ids, matched with
        /// ActionReferenceHelper.isBuiltinReference in getDefaultNodeEvent; values are event define
        /// types whose names become the default event.
        /// </summary>
        [Obsolete]
        private static Dictionary<int, Type> eventNodeDefaultBindingDic = new Dictionary<int, Type>()
        {
            //回合开始时，设置灵力值
            { 201001, typeof(SetGemEventDefine) },
            //抽牌节点添加抽卡事件
            { 201003, typeof(DrawEventDefine) },
            //设置灵力节点添加设置灵力事件
            { 201008, typeof(SetGemEventDefine) },
            //设置灵力上限节点添加设置灵力上限事件
            { 201009, typeof(SetMaxGemEventDefine) },
            //设置/添加灵力上限节点添加设置灵力上限事件
            { 201010, typeof(SetMaxGemEventDefine) },
            //陷阱节点添加揭示事件
            { 201011, typeof(TouhouHeartstone.RevealDuelEventDefine) },
            //CNMD的游戏王日本字段 给你来个揭示事件
            { 201012, typeof(TouhouHeartstone.RevealDuelEventDefine) },

            // 伤害节点添加伤害事件
            { 202001, typeof(DamageEventDefine) }, 
            //弃牌节点添加弃牌事件
            { 202038, typeof(DiscardEventDefine) }, 
            //入场节点添加入场事件
            { 202003, typeof(EnterFieldEventDefine) }, 
            //任意移动节点添加卡牌移动事件
            { 202004, typeof(MoveCardEventDefine) },
            //删除节点添加移动事件
            { 202005, typeof(MoveCardEventDefine) },
            //装备道具节点添加装备道具事件 
            { 202006, typeof(EquipItemEventDefine) }, 
            // 卡牌属性修改/临时增加节点添加卡牌属性修改事件
            { 202037, typeof(TouhouCardEngine.CardPropChangeEventDefine) }, 

            //普通伤害节点添加伤害事件
            { 202041, typeof(DamageEventDefine) }, 
            //分配伤害节点添加伤害事件
            { 202042, typeof(DamageEventDefine) }, 
            //遍历列表伤害节点添加伤害事件
            { 202043, typeof(DamageEventDefine) }, 
            //伤害玩家节点添加伤害事件
            { 202011, typeof(DamageEventDefine) },
            { 202012, typeof(DamageEventDefine) },
            //治疗节点添加治疗事件
            { 202047, typeof(HealEventDefine) }, 
            //禁锢节点添加禁锢事件
            { 202014, typeof(ShackleEventDefine) }, 
            //封印节点添加封印事件
            { 202040, typeof(SilenceEventDefine) }, 
            //改变属性节点添加攻防血变动事件
            { 202016, typeof(TouhouCardEngine.CardPropChangeEventDefine) }, 
            //设置护甲节点添加设置护甲事件
            { 202018, typeof(SetArmorEventDefine) }, 
            //增加护甲节点添加设置护甲事件
            { 202019, typeof(SetArmorEventDefine) }, 
            //减少护甲节点添加设置护甲事件
            { 202020, typeof(SetArmorEventDefine) }, 
            //攻击节点添加攻击事件
            { 202025, typeof(AttackEventDefine) },
            //增加回合内属性节点添加卡牌属性变动事件
            { 202026, typeof(TouhouCardEngine.CardPropChangeEventDefine) }, 
            //新增的揭示节点添加揭示事件 时崎狂三日本字段
            { 202027, typeof(RevealEventDefine) },
            //变形节点添加卡牌定义变动事件 
            { 202029, typeof(TouhouCardEngine.SetCardDefineEventDefine) }, 
            //添加增益节点添加添加增益事件
            { 206001, typeof(TouhouCardEngine.AddBuffEventDefine) }, 
            //移除增益节点添加移除增益事件
            { 206002, typeof(TouhouCardEngine.RemoveBuffEventDefine) }, 
            //增益属性修改
            { 206003, typeof(TouhouCardEngine.BuffPropertyChangeEventDefine) }, 
            //抽牌节点添加抽卡事件
            { 210001, typeof(DrawEventDefine) }, 
            //入场到随机位置节点添加入场事件
            { 210002, typeof(EnterFieldEventDefine) }, 
            { 210003, typeof(MoveCardEventDefine) }, 
            { 210004, typeof(MoveCardEventDefine) }, 
            { 210005, typeof(MoveCardEventDefine) }, 
            { 210006, typeof(MoveCardEventDefine) }, 
            { 210007, typeof(MoveCardEventDefine) }, 
            { 210008, typeof(MoveCardEventDefine) }, 
        };
    }

    /// <summary>
    /// Placed on static node methods together with ActionNodeMethodAttribute to list the event
    /// types that node is bound to; loadNodeBindingDic stores their names under the method's define
    /// id.
    /// </summary>
    public class EventNodeAttribute : Attribute
    {
        public Type[] types;

        public EventNodeAttribute(params Type[] types)
        {
            this.types = types;
        }
    }
}
