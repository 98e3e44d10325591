/*
 * Static node functions for effect graphs, tagged with numeric ids and category labels, that test
 * and cast event types, change or cancel events, query the recorded event history, walk event
 * nesting, report turn counts and build key-value maps. Most of them check for null input and
 * return null, false, -1, 0 or an empty array instead of dereferencing it. History queries all
 * start from game.triggers, whose recorded events are filtered to EventArg before returning. The
 * turn of an event is derived by counting turn-start events in that record. Map nodes change the
 * GraphMap they are given and return that same instance, so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;

namespace Game
{
    public static partial class EffectEditorLibrary
    {
        /// <summary>
        /// Works as a filter: the same event comes back when its define matches the reference, and
        /// null comes back when it does not. A null or ANY reference lets every event through
        /// unchanged.
        /// </summary>
        [THHActionMethod(108003, "事件", "转换事件类型")]
        [return: ActionNodeParam("事件")]
        public static EventArg castEventType(
            [ActionNodeParam("事件")]EventArg eventArg,
            [ActionNodeParam("事件类型")]EventReference eventReference
            ) {
            if (eventArg == null) return null;
            
            if(eventReference == null || eventReference == EventReference.ANY) return eventArg;

            var def1 = eventArg.define;
            var def2 = eventReference;
            // Both the card pool id and the event name must match. An event with the same name
            // from another card pool yields null.
            if (def1.cardPoolId != def2.cardPoolId ||
                def1.eventName != def2.eventName) return null;
            return eventArg;
        }

        #region 阻止、更改事件
        //过时
        [ObsoletedKeyMethod(208001, "事件", "设置变量", "SetVariable")]
        [EventNode(typeof(SetEventVarEventDefine))]
        public static void setVariable(
            CardEngine game,
            [ActionNodeParam("事件")]EventArg eventArg,
            [ActionNodeParam("变量名")] EventVarName varName,
            [ActionNodeParam("值")]object value
            ) {
            if (eventArg == null || varName == null) return;
            // The write is handed to THHEvent.changeEventVar together with the game instance,
            // rather than being set on the event directly.
            THHEvent.changeEventVar(eventArg, game, varName, value);
        }
        [ObsoletedKeyMethod(208002, "事件", "阻止事件")]
        public static void stopEvent(
            [ActionNodeParam("事件")]EventArg eventArg
            ) {
            if (eventArg == null) return;
            // Cancelling only sets the flag on the event; nothing else is done here.
            eventArg.isCanceled = true;
        }
        [Obsolete]
        [ObsoletedKeyMethod(208003, "事件", "更改攻击目标")]
        public static void changeAttackTarget(
            CardEngine game,
            [ActionNodeParam("事件")] EventArg eventArg,
            [ActionNodeParam("目标卡牌")] Card target
            ) {
            // Only attack events are changed; any other define is left as it is, with no error.
            // The variable key is a string and must match the event's own variable name exactly.
            if (eventArg.define is AttackEventDefine) {
                THHEvent.changeEventVar(eventArg, game, "目标卡牌", target);
            }
        }
        [Obsolete]
        [ObsoletedKeyMethod(208004, "事件", "更改使用目标")]
        public static void changeUseTargets(
            CardEngine game,
            [ActionNodeParam("事件")] EventArg eventArg,
            [ActionNodeParam("集合")] Card[] target
            ) {
            // The targets are replaced only when the event already holds a non-empty target array;
            // if that array is empty, the call does nothing.
            if (eventArg.getVar<Card[]>("目标").Length != 0) {
                THHEvent.changeEventVar(eventArg, game, "目标", target);
            }
        }
        [Obsolete]
        [ObsoletedKeyMethod(208005, "事件", "伤害/更改受伤卡牌")]
        public static void damageEvent_changeTarget(
            CardEngine game,
            [ActionNodeParam("事件")] EventArg eventArg,
            [ActionNodeParam("卡牌")]Card target
            ) {
            // Damage events keep the damaged card under the key "卡牌"; other event types are
            // ignored.
            if (eventArg.define is DamageEventDefine) {
                THHEvent.changeEventVar(eventArg, game, "卡牌", target);
            }
        }
        [Obsolete]
        [ObsoletedKeyMethod(208006, "事件", "伤害/更改伤害源")]
        public static void damageEvent_changeSource(
            CardEngine game,
            [ActionNodeParam("事件")] EventArg eventArg,
            [ActionNodeParam("卡牌")]Card source
            ) {
            if (eventArg.define is DamageEventDefine) {
                // The damage source is stored under "伤害来源", a different key from the damaged card.
                THHEvent.changeEventVar(eventArg, game, "伤害来源", source);
            }
        }
        [Obsolete]
        [ObsoletedKeyMethod(208007, "事件", "伤害/更改伤害值")]
        public static void damageEvent_changeValue(
            CardEngine game,
            [ActionNodeParam("事件")] EventArg eventArg,
            [ActionNodeParam("值")]int value
            ) {
            if (eventArg.define is DamageEventDefine) {
                // The new amount replaces the old one as given; it is not clamped or added to the
                // current value.
                THHEvent.changeEventVar(eventArg, game, "伤害值", value);
            }
        }
        [Obsolete]
        [ObsoletedKeyMethod(208008, "事件", "治疗/更改治疗值")]
        public static void healEvent_changeValue(
            CardEngine game,
            [ActionNodeParam("事件")] EventArg eventArg,
            [ActionNodeParam("值")]int value
            ) {
            if (eventArg.define is HealEventDefine) {
                // Heal events use the plain key "值" for their amount, unlike the damage key "伤害值".
                THHEvent.changeEventVar(eventArg, game, "值", value);
            }
        }
        #endregion

        #region 获取事件
        /// <summary>
        /// Same matching rule as castEventType, but it returns a bool. A null event gives false; a
        /// null or ANY reference gives true for any non-null event.
        /// </summary>
        [THHActionMethod(108004, "事件", "事件类型判断")]
        [return: ActionNodeParam("真值")]
        public static bool checkEventType(
            [ActionNodeParam("事件")]EventArg eventArg,
            [ActionNodeParam("事件类型")]EventReference argRef
            ) {
            if (eventArg == null) return false;
            if (argRef == null || argRef == EventReference.ANY) return true;

            var def1 = eventArg.define;
            var def2 = argRef;
            if(def1.cardPoolId == def2.cardPoolId && def1.eventName == def2.eventName) return true;
            return false;
        }
        [THHActionMethod(108005, "事件", "获取本局游戏事件")]
        [return: ActionNodeParam("事件集合")]
        public static EventArg[] getEventsThisGame(
            CardEngine game,
            [ActionNodeParam("事件类型")]EventReference eventRef) {
            // With no type given, the whole record is returned; otherwise only the events of that
            // define. OfType drops recorded entries that are not EventArg.
            if (eventRef == null || eventRef == EventReference.ANY) return game.triggers.getRecordedEvents(false, false).OfType<EventArg>().ToArray();
            else return game.triggers.getRecordedEventsOfDefine(eventRef, false, false).OfType<EventArg>().ToArray();
        }
        [THHActionMethod(108006, "事件", "获取本回合事件")]
        [return: ActionNodeParam("事件集合")]
        public static EventArg[] getEventsThisTurn(
            CardEngine game) {
            // The turn boundaries are worked out by TriggerManagerHelper from the trigger record.
            return TriggerManagerHelper.getEventsThisTurn(game.triggers);
        }
        [THHActionMethod(108007, "事件", "获取前X-Y回合内的事件")]
        [return: ActionNodeParam("事件集合")]
        public static EventArg[] getEventsInTurnsBefore(
            CardEngine game,
            [ActionNodeParam("前X回合开始")]int farther,
            [ActionNodeParam("前Y回合结束")]int nearer) {
            // farther and nearer are passed on unchanged, with no ordering or range check here.
            return TriggerManagerHelper.getEventsInTurnsBefore(game.triggers, farther, nearer);        
        }
        [THHActionMethod(108008, "事件", "获取卡牌在某事件前的快照")]
        [return: ActionNodeParam("卡牌快照")]
        public static CardSnapshot getSnapshotOfCardBeforeEvent(
            CardEngine game,
            [ActionNodeParam("卡牌")] Card card,
            [ActionNodeParam("事件")] EventArg eventArg) {
            if (card == null || eventArg == null) return null;
            // Both card and event must be non-null; otherwise null is returned without asking the
            // game.
            return game.getCardSnapshotBeforeEvent(card, eventArg);
        }
        [THHActionMethod(108009, "事件", "获取卡牌在某事件后的快照")]
        [return: ActionNodeParam("卡牌快照")]
        public static CardSnapshot getSnapshotOfCardAfterEvent(
            CardEngine game,
            [ActionNodeParam("卡牌")] Card card,
            [ActionNodeParam("事件")] EventArg eventArg) {
            if (card == null || eventArg == null) return null;
            return game.getCardSnapshotAfterEvent(card, eventArg);
        }
        /// <summary>
        /// Returns the event's repeat count, or 0 for a null event. It shares its name with the
        /// two-argument overload below, and the call is resolved by parameter count.
        /// </summary>
        [THHActionMethod(108010, "事件", "获取事件重复次数")]
        [return: ActionNodeParam("重复次数")]
        public static int setEventRepeatTime(
            [ActionNodeParam("事件")] EventArg eventArg) {
            if (eventArg == null) return 0;
            return eventArg.repeatTime;
        }
        #endregion

        #region 设置事件
        [THHActionMethod(208009, "事件", "设置事件重复次数")]
        public static void setEventRepeatTime(
            [ActionNodeParam("事件")] EventArg eventArg,
            [ActionNodeParam("重复次数")]int times) {
            if(eventArg == null) return;
            // The count is stored as given; zero or negative values are not clamped here.
            eventArg.repeatTime = times;
        }
        #endregion

        #region 事件嵌套
        [THHActionMethod(108011, "事件", "获取事件发生的回合")]
        [return: ActionNodeParam("回合数")]
        public static int getTurnOfEvent(
            CardEngine game,
            [ActionNodeParam("事件")] EventArg eventArg) {
            // -1 means either no event was given or the event is not in the recorded history.
            if (eventArg == null) return -1;

            var events = game.triggers.getRecordedEvents(false, false);
            // IndexOf searches the full record returned by the same getRecordedEvents call used
            // for the history queries.
            int index = Array.IndexOf<IEventArg>(events, eventArg);
            if (index < 0) return -1;
            // The turn number is the count of turn-start events up to and including this one. For
            // example, with the record [TurnStart, Draw, TurnStart, Attack], Attack is at index 3,
            // so Take(4) holds two turn starts and the result is 2. An event recorded before the
            // first turn start gives 0.
            return events.Take(index + 1).Where(e => e.define is TurnStartEventDefine).Count();
        }

        [THHActionMethod(108012, "事件", "获取事件的父事件")]
        [return: ActionNodeParam("父事件")]
        public static EventArg getParentOfEvent(
            CardEngine game,
            [ActionNodeParam("事件")] EventArg eventArg) {
            if (eventArg == null) return null;
            // A parent that is not an EventArg comes back as null, just like having no parent.
            var parent = eventArg.parent as EventArg;
            return parent == null ? null : parent;
        }
        [THHActionMethod(108013, "事件", "获取事件的子事件")]
        [return: ActionNodeParam("子事件")]
        public static EventArg[] getChildrenOfEvent(
            CardEngine game,
            [ActionNodeParam("事件")] EventArg eventArg) {
            if (eventArg == null) return Array.Empty<EventArg>();
            // The result holds only the children that are EventArg.
            return eventArg.getAllChildEvents().OfType<EventArg>().ToArray();
        }
        [THHActionMethod(108014, "事件", "获取事件发生的事件链")]
        [return: ActionNodeParam("事件链")]
        public static EventArg[] getChainOfEvent(
            CardEngine game,
            [ActionNodeParam("事件")] EventArg eventArg) {
            if (eventArg == null) return Array.Empty<EventArg>();
            // The chain starts at the direct parent and goes up to the root, nearest first; the
            // event itself is not included. For a nesting A → B → C, the chain of C is [B, A].
            var r = new List<EventArg>();
            var e = eventArg.parent;
            while(e != null) {
                // Ancestors that are not EventArg are left out of the result, but the walk still
                // goes through them to their own parents.
                if (e is EventArg eventArg2) {
                    r.Add(eventArg2);
                }
                e = e.parent;
            }
            return r.ToArray();
        }
        [THHActionMethod(108015, "事件", "获取事件发生时引发的事件")]
        [return: ActionNodeParam("子事件")]
        public static EventArg[] getChildrenOfEventBefore(
            CardEngine game,
            [ActionNodeParam("事件")] EventArg eventArg) {
            if (eventArg == null) return Array.Empty<EventArg>();

            // Reads only the children raised before the event, held apart from the after list.
            return eventArg.beforeChildrenEvents.OfType<EventArg>().ToArray();
        }
        [THHActionMethod(108016, "事件", "获取事件发生后引发的事件")]
        [return: ActionNodeParam("子事件")]
        public static EventArg[] getChildrenOfEventAfter(
            CardEngine game,
            [ActionNodeParam("事件")] EventArg eventArg) {
            if (eventArg == null) return Array.Empty<EventArg>();

            // The counterpart of the before list above, built the same way from
            // afterChildrenEvents.
            return eventArg.afterChildrenEvents.OfType<EventArg>().ToArray();
        }
        #endregion

        #region 游戏环境
        //获取当前回合数为非负，也就是从0开始。
        [Obsolete]
        [ObsoletedKeyMethod(109001, "事件", "获取当前回合数（过时）")]
        [return: ActionNodeParam("回合数")]
        public static int getTurnCountObsolete(CardEngine game) {
            // The old node counts turns from zero, so it is one less than the current node. If
            // THHGame.getTurnCount returns 3, this returns 2.
            return THHGame.getTurnCount(game) - 1;
        }
        [THHActionMethod(109008, "事件", "获取当前回合数")]
        [return: ActionNodeParam("回合数")]
        public static int getTurnCount(CardEngine game) {
            return THHGame.getTurnCount(game);
        }
        #endregion

        #region 映射
        [THHActionMethod(113001, "映射", "创建映射集合")]
        [return: ActionNodeParam("映射集合")]
        public static GraphMap createMap(
            CardEngine game,
            [ActionNodeParam("元素" ,isDynamicPorts:true)] Pair[] elements
            ) {
            GraphMap r = new GraphMap();
            foreach (var e in elements) {
                object key;
                // References are turned into their defines before they are stored, so the map
                // holds defines rather than references. BuffReference is tested first, so a key
                // that is both is looked up as a buff define.
                if (e.key is BuffReference buffRef) key = game.getBuffDefine(buffRef);
                else if (e.key is DefineReference defRef) key = game.getDefine(defRef);
                else key = e.key;

                object value;
                // Values are resolved with the same rules as keys.
                if (e.value is BuffReference buffRef2) value = game.getBuffDefine(buffRef2);
                else if (e.value is DefineReference defRef2) value = game.getDefine(defRef2);
                else value = e.value;

                // Pairs are applied through SetMap in array order.
                r.SetMap(key, value);
            }
            return r;
        }
        [THHActionMethod(213001, "映射", "设置映射")]
        [return: ActionNodeParam("映射集合")]
        public static GraphMap setMap(
            [ActionNodeParam("映射集合")] GraphMap map,
            [ActionNodeParam("键")] object key,
            [ActionNodeParam("值")] object value) {
            if (map == null) return null;
            // A null key leaves the map unchanged and returns it, so the chain of map nodes
            // carries on.
            if (key == null) return map;
            map.SetMap(key, value);
            return map;
        }
        [THHActionMethod(213002, "映射", "移除映射")]
        [return: ActionNodeParam("映射集合")]
        public static GraphMap removeMap(
            [ActionNodeParam("映射集合")] GraphMap map,
            [ActionNodeParam("键")] object key
            ) {
            if (map == null) return null;
            if (key == null) return map;
            // Removal goes through RemoveMap on the same instance, which is then returned.
            map.RemoveMap(key);
            return map;
        }
        [THHActionMethod(113002, "映射", "是否存在映射")]
        [return: ActionNodeParam("真值")]
        public static bool hasMap(
            [ActionNodeParam("映射集合")] GraphMap map,
            [ActionNodeParam("键")] object key
            ) {
            if (map == null) return false;
            if (key == null) return false;
            // A null map or a null key gives false, without calling HasMap.
            return map.HasMap(key);
        }
        [THHActionMethod(113003, "映射", "获取映射值")]
        [return: ActionNodeParam("值")]
        public static object getMapValue(
            [ActionNodeParam("映射集合")] GraphMap map,
            [ActionNodeParam("键")] object key) {
            if (map == null) return null;
            if (key == null) return null;
            // A null map or key gives null, the same result a caller would see for a missing key
            // if GetMapValue returns null for it.
            return map.GetMapValue(key);
        }
        [THHActionMethod(113004, "映射", "获取映射的所有键")]
        [return: ActionNodeParam("键")]
        public static object[] getMapKeys(
            [ActionNodeParam("映射集合")] GraphMap map
            ) {
            // A null map gives null here, not the empty array that the event-list nodes return for
            // a null event.
            if (map == null) return null;
            return map.GetMapKeys();
        }
        [THHActionMethod(113005, "映射", "获取映射的所有值")]
        [return: ActionNodeParam("值")]
        public static object[] getMapValues(
            [ActionNodeParam("映射集合")] GraphMap map) {
            if (map == null) return null;
            return map.GetMapValues();
        }
        #endregion

        /// <summary>
        /// Table from numeric node ids to string names. The field is readonly, but the dictionary's
        /// entries can still be changed.
        /// </summary>
        [Obsolete]
        public static readonly Dictionary<int, string> obsoleteConstNodeDict = new Dictionary<int, string> {
            { 112001,"value" },
            { 112003,"value" },
            { 112006,"value" },
            { 103002,"cardRef" },
            { 106002,"buffDefine"},
        }; 
    }
}
