/*
 * Exposes collection, effect, event and event-record operations as static methods that effect
 * graphs call as action nodes. The attributes supply each node's id, group, label and port names.
 * Methods that take a condition or selector share one pattern: for each array element they enter a
 * new scope on the Flow, write the element to the node's "element" output port, evaluate the
 * connected input, and exit the scope. A null input returns an empty array, false, -1 or null
 * rather than throwing. Effect triggering is asynchronous and returns its event through
 * setOutParam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Histories;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using UnityEngine;

namespace Game;

public static partial class EffectEditorLibrary
{
    [THHActionMethod(111022, "集合运算", "是否所有元素都满足条件")]
    [return: ActionNodeParam("真值")]
    public static bool all(Flow flow, ActionNode node, [ActionNodeParam("集合")] object[] array, [ActionNodeParam("条件")] NodeValueRef<bool> condition, [ActionNodeParam("元素", false, false, true)] object element)
    {
        // A null array or an unconnected condition gives false. An empty array that is not null
        // gives true, because Enumerable.All is true when there is nothing to test.
        if (array == null || condition?.outputPort == null)
        {
            return false;
        }

        var elementPort = node.getOutputPort<ValueOutput>("element");
        // Each element gets its own scope, so the value on the element port applies only while the
        // condition reads it and is removed by ExitScope before the next element.
        bool isAllConditionValid(object obj)
        {
            flow.EnterScope();
            flow.setValue(elementPort, obj);
            var value = condition.getValue(flow);
            flow.ExitScope();
            return value.Result;
        }
        return array.All(isAllConditionValid);
    }

    [THHActionMethod(111023, "集合运算", "是否有任意元素满足条件")]
    [return: ActionNodeParam("真值")]
    public static bool any(Flow flow, ActionNode node, [ActionNodeParam("集合")] object[] array, [ActionNodeParam("条件")] NodeValueRef<bool> condition, [ActionNodeParam("元素", false, false, true)] object element)
    {
        // Missing input gives false. Enumerable.Any stops at the first element whose condition is
        // true, so later elements are never evaluated.
        if (array == null || condition?.outputPort == null)
        {
            return false;
        }

        var elementPort = node.getOutputPort<ValueOutput>("element");
        bool isAnyConditionValid(object obj)
        {
            flow.EnterScope();
            flow.setValue(elementPort, obj);
            var value = condition.getValue(flow);
            flow.ExitScope();
            return value.Result;
        }
        return array.Any(isAnyConditionValid);
    }

    [THHActionMethod(111024, "集合运算", "获取第一个元素")]
    [return: ActionNodeParam("元素")]
    public static object first([ActionNodeParam("集合")] object[] array)
    {
        if (array == null)
        {
            return null;
        }

        // FirstOrDefault on an object array returns null when the array is empty, so an empty
        // array and a null array both produce null.
        return array.FirstOrDefault();
    }

    [THHActionMethod(111025, "集合运算", "获取最后一个元素")]
    [return: ActionNodeParam("元素")]
    public static object last([ActionNodeParam("集合")] object[] array)
    {
        if (array == null)
        {
            return null;
        }

        // Like first, an empty array gives null. A null element in the last position also gives
        // null, so the two cases cannot be told apart.
        return array.LastOrDefault();
    }

    [THHActionMethod(111026, "集合运算", "获取集合内前X个元素")]
    [return: ActionNodeParam("集合")]
    public static Array take([ActionNodeParam("集合")] object[] array, [ActionNodeParam("数量X")] int count)
    {
        if (array == null)
        {
            return Array.Empty<object>();
        }

        // A count of zero or less gives an empty array, and a count above the length gives every
        // element. For example, take on [a,b,c,d,e] with 2 gives [a,b].
        return array.Take(count).ToArray();
    }

    [THHActionMethod(111027, "集合运算", "获取集合内前X个元素之外的元素")]
    [return: ActionNodeParam("集合")]
    public static Array skip([ActionNodeParam("集合")] object[] array, [ActionNodeParam("数量X")] int count)
    {
        if (array == null)
        {
            return Array.Empty<object>();
        }

        // Complements take with the same count: skip on [a,b,c,d,e] with 2 gives [c,d,e]. A count
        // of zero or less returns a copy of the whole array.
        return array.Skip(count).ToArray();
    }

    [THHActionMethod(111029, "集合运算", "获取集合内元素直到条件不成立")]
    [return: ActionNodeParam("集合")]
    public static Array takeWhile(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("集合")] object[] array, [ActionNodeParam("条件")] NodeValueRef<bool> condition, [ActionNodeParam("元素", false, false, true)] object element)
    {
        if (array == null)
        {
            return Array.Empty<object>();
        }
        if (condition?.outputPort == null)
        {
            // With no condition connected, the input array itself is returned rather than a copy.
            // Every other path returns a new array.
            return array;
        }

        var elementPort = node.getOutputPort<ValueOutput>("element");
        bool isCondition(object obj)
        {
            flow.EnterScope();
            flow.setValue(elementPort, obj);
            var value = condition.getValue(flow);
            flow.ExitScope();
            return value.Result;
        }
        // Stops at the first false element. For [1,2,5,1] with the condition "below 3", the result
        // is [1,2], and the trailing 1 is not included.
        return array.TakeWhile(isCondition).ToArray();
    }

    [THHActionMethod(111030, "集合运算", "条件不成立后获取剩余元素")]
    [return: ActionNodeParam("集合")]
    public static Array skipWhile(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("集合")] object[] array, [ActionNodeParam("条件")] NodeValueRef<bool> condition, [ActionNodeParam("元素", false, false, true)] object element)
    {
        if (array == null)
        {
            return Array.Empty<object>();
        }
        if (condition?.outputPort == null)
        {
            // The input array itself is returned when no condition is connected, so the result
            // shares its instance with the caller's array.
            return array;
        }

        var elementPort = node.getOutputPort<ValueOutput>("element");
        bool isCondition(object obj)
        {
            flow.EnterScope();
            flow.setValue(elementPort, obj);
            var value = condition.getValue(flow);
            flow.ExitScope();
            return value.Result;
        }
        // Drops the leading elements that pass and keeps everything after the first failure,
        // including later elements that pass. For [1,2,5,1] with "below 3", the result is [5,1].
        return array.SkipWhile(isCondition).ToArray();
    }

    [THHActionMethod(111028, "集合运算", "获取集合内的随机X个元素")]
    [return: ActionNodeParam("集合")]
    public static Array randomTake(CardEngine game, [ActionNodeParam("集合")] object[] array, [ActionNodeParam("数量X")] int count)
    {
        if (array == null)
        {
            return Array.Empty<object>();
        }

        // The selection is delegated to the randomTake extension, which receives the game
        // instance. The result is then copied to a new array.
        var result = array.randomTake(game, count);
        return result.ToArray();
    }

    [THHActionMethod(111031, "集合运算", "获取集合内所有元素的某项属性")]
    [return: ActionNodeParam("集合")]
    public static Array select(Flow flow, ActionNode node, [ActionNodeParam("集合")] object[] array, [ActionNodeParam("选择的属性")] NodeValueRef<object> selector, [ActionNodeParam("元素", false, false, true)] object element)
    {
        // A missing selector gives an empty array, not the input array, unlike takeWhile and
        // skipWhile.
        if (array == null || selector?.outputPort == null)
        {
            return Array.Empty<object>();
        }

        var elementPort = node.getOutputPort<ValueOutput>("element");
        object selectValue(object obj)
        {
            flow.EnterScope();
            flow.setValue(elementPort, obj);
            var value = selector.getValue(flow);
            flow.ExitScope();
            return value.Result;
        }
        // One selector result per element, in input order, so the output always has the same
        // length as the input.
        return array.Select(selectValue).ToArray();
    }

    [THHActionMethod(111032, "集合运算", "打乱集合内元素顺序")]
    [return: ActionNodeParam("集合")]
    public static Array randomize(CardEngine game, [ActionNodeParam("集合")] object[] array)
    {
        if (array == null)
        {
            return Array.Empty<object>();
        }

        // The shuffle extension receives the game instance, and its result is copied to a new
        // array.
        var result = array.shuffle(game);
        return result.ToArray();
    }

    [THHActionMethod(111033, "集合运算", "集合内容是否相同")]
    [return: ActionNodeParam("真值")]
    public static bool contentEquals(CardEngine game, [ActionNodeParam("忽略顺序")] bool ignoreOrder, [ActionNodeParam("集合A")] object[] arrayA, [ActionNodeParam("集合B")] object[] arrayB)
    {
        // Two null arrays count as equal. Exactly one null array counts as unequal.
        if (arrayA == null && arrayB == null)
        {
            return true;
        }
        if (arrayA == null || arrayB == null)
        {
            return false;
        }

        if (!ignoreOrder)
        {
            // The ordered comparison uses each element's Equals. For example, [a,b] against [b,a]
            // is false unless ignoreOrder is set.
            return arrayA.SequenceEqual(arrayB);
        }

        // The counts are compared before the subset test, so a proper subset such as [a] against
        // [a,b] is rejected early.
        if (arrayA.Count() != arrayB.Count())
        {
            return false;
        }
        return arrayA.isSubset(arrayB);
    }

    [THHActionMethod(111034, "集合运算", "获取元素在集合中的位置")]
    [return: ActionNodeParam("元素位置")]
    public static int indexOf(Flow flow, ActionNode node, [ActionNodeParam("集合")] Array array, [ActionNodeParam("元素")] object element)
    {
        // A null element is rejected before searching, so a null stored inside the array can never
        // be found here.
        if (array == null || element == null)
        {
            return -1;
        }

        // Array.IndexOf compares with Equals and returns the first match. For a zero-based array,
        // a miss gives -1.
        return Array.IndexOf(array, element);
    }

    [THHActionMethod(111035, "集合运算", "合并多个集合")]
    [return: ActionNodeParam("合并的集合")]
    public static object[] merge([ActionNodeParam("多个集合")] Array[] collections)
    {
        // A null outer array gives null rather than an empty array. Callers must handle both
        // results.
        if (collections == null)
        {
            return null;
        }

        List<object> result = new List<object>();
        // Flattens the collections in the given order. For example, [[a,b],[c]] becomes [a,b,c],
        // and duplicates are kept.
        foreach (Array collection in collections)
        {
            foreach (var v in collection)
            {
                result.Add(v);
            }
        }
        return result.ToArray();
    }

    [THHActionMethod(111036, "集合运算", "转换集合类型")]
    [return: ActionNodeParam("特定类型的集合")]
    public static Array castCollectionType([ActionNodeParam("集合")] Array array, [ActionNodeParam("类型", true)] TypeName typeName)
    {
        if (array == null || typeName == null)
        {
            return null;
        }

        // The type name is resolved through GraphTypes. An unknown name gives null rather than an
        // untyped array.
        Type type = GraphTypes.getTypeByName(typeName);
        if (type == null)
        {
            return null;
        }

        // The result is a strongly typed array of the same length. Positions whose value is not
        // copied keep the element type's default: null for reference types, zero for value types.
        Array result = Array.CreateInstance(type, array.Length);
        for (int i = 0; i < array.Length; i++)
        {
            var value = array.GetValue(i);
            if (value != null)
            {
                Type valueType = value.GetType();
                // Values that are not assignable are dropped without an error. For example,
                // casting [card, 3, null] to a card type gives [card, null, null].
                if (type.IsAssignableFrom(valueType))
                {
                    result.SetValue(value, i);
                }
            }
        }
        return result;
    }

    [ObsoletedKeyMethod(107001, "效果", "该效果")]
    [return: ActionNodeParam("效果")]
    public static Effect thisEffect(Effect effect)
    {
        // Passes the bound effect through unchanged, so graphs can read the current effect as a
        // node output.
        return effect;
    }

    [ObsoletedKeyMethod(107002, "效果", "效果具有标签")]
    public static bool effectHasTag([ActionNodeParam("效果")] Effect effect, [ActionNodeParam("效果标签")] EffectTag tag)
    {
        if (tag == null)
        {
            return false;
        }

        // Only GeneratedEffect carries tags. Any other Effect subtype, and a null effect, give
        // false.
        return effect is GeneratedEffect genEffect && genEffect.hasTag(tag);
    }

    [ObsoletedKeyMethod(107003, "效果", "获取效果属性")]
    public static object getEffectProp([ActionNodeParam("效果")] Effect effect, [ActionNodeParam("属性名称")] string propName)
    {
        if (effect is GeneratedEffect genEffect)
        {
            return genEffect.getProp(propName);
        }
        // Non-generated effects have no properties here, so they always give null.
        return null;
    }

    [ObsoletedKeyMethod(107004, "效果", "获取卡牌的所有效果")]
    [return: ActionNodeParam("效果集合")]
    public static Effect[] getAllCardEffects(CardEngine game, [ActionNodeParam("卡牌")] Card card)
    {
        if (card == null)
        {
            return Array.Empty<Effect>();
        }

        List<Effect> results = new List<Effect>();
        // Silencing removes only the effects from the card's definition. Buff effects are still
        // collected below.
        var silenced = card.isSilenced(game);
        if (!silenced)
        {
            // The definition's effects come first, followed by each buff's effects in the order
            // getBuffs returns them.
            results.AddRange(card.define.getEffects());
        }
        foreach (var buff in card.getBuffs())
        {
            results.AddRange(buff.getEffects());
        }
        return results.ToArray();
    }

    [ObsoletedKeyMethod(107005, "效果", "获取增益的所有效果")]
    [return: ActionNodeParam("效果集合")]
    public static Effect[] getAllBuffEffects([ActionNodeParam("增益")] Buff buff)
    {
        if (buff == null)
        {
            return Array.Empty<Effect>();
        }

        return buff.getEffects().ToArray();
    }

    [ObsoletedKeyMethod(107006, "效果", "获取卡牌定义的所有效果")]
    [return: ActionNodeParam("效果集合")]
    public static Effect[] getAllCardDefineEffects([ActionNodeParam("卡牌定义")] CardDefine cardDefine)
    {
        if (cardDefine == null)
        {
            return Array.Empty<Effect>();
        }

        return cardDefine.getEffects().ToArray();
    }

    [THHActionMethod(107007, "效果", "获取效果的合法使用目标")]
    [return: ActionNodeParam("合法目标集合")]
    public static Card[] getAllLegalEffectTargets(CardEngine game, [ActionNodeParam("效果")] Effect effect, [ActionNodeParam("源卡牌")] Card source, [ActionNodeParam("增益")] Buff buff, [ActionNodeParam("已选卡牌")] Card[] selectedTargets)
    {
        if (effect == null || source == null)
        {
            return Array.Empty<Card>();
        }

        // The selected targets are passed on so that the target query can take earlier choices
        // into account.
        return EffectHelper.getAvaliableTargets(effect, game, source, buff, selectedTargets);
    }

    [THHActionMethod(107008, "效果", "效果类型判断")]
    [return: ActionNodeParam("真值")]
    public static bool checkEffectType([ActionNodeParam("效果")] Effect effect, [ActionNodeParam("效果类型", true)] EffectType type)
    {
        if (effect == null)
        {
            return false;
        }

        // The type checks run in this order, and the first matching subtype decides the result. An
        // effect of any other class never matches any EffectType.
        if (effect is GeneratedAura)
        {
            return type == EffectType.Aura;
        }
        if (effect is GeneratedEventEffect)
        {
            return type == EffectType.Event;
        }
        if (effect is GeneratedActiveEffect)
        {
            return type == EffectType.Active;
        }
        if (effect is GeneratedPassiveEffect)
        {
            return type == EffectType.Passive;
        }
        return false;
    }

    [THHActionMethod(107009, "效果", "获取效果所属卡牌定义或增益定义")]
    public static void getEffectCardDefineOrBuffDefine(CardEngine game, [ActionNodeParam("效果")] Effect effect, [ActionNodeParam("卡牌定义")] out CardDefine cardDefine, [ActionNodeParam("增益定义")] out BuffDefine buffDefine, [ActionNodeParam("属于卡牌定义")] out bool isCardDefine)
    {
        if (effect == null)
        {
            cardDefine = null;
            buffDefine = null;
            isCardDefine = false;
            return;
        }

        // If an effect has both references, the card definition wins and buffDefineRef is not
        // examined.
        if (effect.cardDefineRef != null)
        {
            cardDefine = game.getDefine(effect.cardDefineRef);
            buffDefine = null;
            isCardDefine = true;
            return;
        }
        else if (effect.buffDefineRef != null)
        {
            cardDefine = null;
            buffDefine = game.getBuffDefine(effect.buffDefineRef);
            isCardDefine = false;
            return;
        }
        // Every path assigns all three out parameters, as C# requires. An effect with neither
        // reference reports no definition.
        cardDefine = null;
        buffDefine = null;
        isCardDefine = false;
        return;
    }

    [THHActionMethod(107010, "效果", "事件效果类型判断")]
    [return: ActionNodeParam("真值")]
    public static bool checkEventEffectType([ActionNodeParam("效果")] Effect effect, [ActionNodeParam("事件类型", true)] EventTriggerTime triggerTime)
    {
        if (effect == null || triggerTime == null)
        {
            return false;
        }

        // Only event effects have a trigger time, so every other effect kind fails the check.
        if (effect is not GeneratedEventEffect evtEffect)
        {
            return false;
        }

        if (evtEffect.eventEntry == null)
        {
            return false;
        }

        // The trigger times are compared with ==, so the result depends on how EventTriggerTime
        // defines equality.
        return evtEffect.eventEntry.triggerTime == triggerTime;
    }

    [THHActionMethod(207001, "效果", "发动效果")]
    public static async Task triggerEffect(Flow flow, ActionNode node, CardEngine game, [ActionNodeParam("卡牌")] Card card, [ActionNodeParam("增益")] Buff buff, [ActionNodeParam("效果")] Effect effect, [ActionNodeParam("事件")] EventArg eventArg, [ActionNodeParam("目标卡牌集合")] Card[] targets, [ActionNodeParam("忽略触发条件")] bool ignoreTriggerCondition, [ActionNodeParam("发动效果事件", false, false, true), NodeParamEventType(typeof(EffectTriggerEventDefine))] EventArg outEvent)
    {
        if (effect == null)
        {
            // The output port is still written with null, so downstream nodes reading the event do
            // not see a value left over from an earlier run.
            setOutParam(flow, node, "outEvent", null);
            return;
        }

        // Setting ignoreTriggerCondition skips the validity check in doEventIfValid and always
        // runs the effect event.
        if (ignoreTriggerCondition)
        {
            outEvent = await EffectTriggerEventDefine.doEvent(game, card, buff, effect, eventArg, targets);
        }
        else
        {
            outEvent = await EffectTriggerEventDefine.doEventIfValid(game, card, buff, effect, eventArg, targets);
        }
        // outEvent is an ordinary parameter that an async method cannot return through, so the
        // result reaches the graph only through setOutParam.
        setOutParam(flow, node, "outEvent", outEvent);
    }

    [Obsolete]
    [ObsoletedKeyMethod(109002, "事件记录", "获取事件记录变量")]
    [return: ActionNodeParam("值")]
    public static object getRecordVariable(CardEngine game, [ActionNodeParam("事件记录")] EventRecord record, [ActionNodeParam("变量名")] EventVarName varName)
    {
        if (record == null)
        {
            return null;
        }

        object value = record.getVar(varName);

        // 卡牌状态转快照
        if (value is CardState cardState)
        {
            // The snapshot is taken from the card's current state and then rolled back to the
            // stored stateIndex, so the graph receives the card as it was when the record was
            // made.
            var snapshot = game.snapshotCard(cardState.card);
            game.triggers.revertChanges(snapshot, cardState.stateIndex);
            return snapshot;
        }

        return value;
    }

    [Obsolete]
    [THHActionMethod(109009, "事件记录", "转换事件记录类型")]
    [return: ActionNodeParam("事件记录")]
    public static EventRecord castEventRecordType([ActionNodeParam("事件记录")] EventRecord eventRecord, [ActionNodeParam("事件类型", true)] EventReference eventReference)
    {
        if (eventRecord == null || eventReference == null)
        {
            return null;
        }

        EventDefine define = eventRecord.eventArg.define;
        // A record matches when both the card pool id and the event name agree, and the same
        // instance is returned on a match.
        bool isType = define.cardPoolId == eventReference.cardPoolId && define.eventName == eventReference.eventName;
        if (!isType)
        {
            return null;
        }

        return eventRecord;
    }

    [Obsolete]
    [ObsoletedKeyMethod(109003, "事件记录", "事件记录类型判断")]
    [return: ActionNodeParam("真值")]
    public static bool checkEventRecordType(CardEngine game, [ActionNodeParam("事件记录")] EventRecord evt, [ActionNodeParam("事件类型", true)] EventReference argRef)
    {
        if (evt == null || argRef == null)
        {
            return false;
        }

        EventDefine define = evt.eventArg.define;
        // Uses the same card pool id and event name test as castEventRecordType, but returns a
        // boolean instead of the record.
        bool isType = define.cardPoolId == argRef.cardPoolId && define.eventName == argRef.eventName;
        if (isType)
        {
            return true;
        }
        return false;
    }

    [Obsolete]
    [ObsoletedKeyMethod(109004, "事件记录", "获取本局游戏事件记录")]
    [return: ActionNodeParam("事件记录集合")]
    public static EventRecord[] getEventRecordsThisGame(CardEngine game)
    {
        // Returns every stored record in the order that getEventRecords provides.
        return game.triggers.getEventRecords().ToArray();
    }

    [Obsolete]
    [ObsoletedKeyMethod(109005, "事件记录", "获取本回合事件记录")]
    [return: ActionNodeParam("事件记录集合")]
    public static EventRecord[] getEventRecordsThisTurn(CardEngine game)
    {
        // With both bounds at 0, the result holds the current turn's records plus the turn-start
        // record that opened that turn.
        return getEventRecordsInTurnsBefore(game, 0, 0);
    }

    [Obsolete]
    [ObsoletedKeyMethod(109006, "事件记录", "获取前X-Y回合内的事件记录")]
    [return: ActionNodeParam("事件记录集合")]
    public static EventRecord[] getEventRecordsInTurnsBefore(CardEngine game, [ActionNodeParam("前X回合开始")] int farther, [ActionNodeParam("前Y回合结束")] int nearer)
    {
        EventRecord[] records = game.triggers.getEventRecords();
        List<EventRecord> results = new List<EventRecord>();
        int turnsPassed = 0;
        // The records are walked newest first, and turnsPassed counts the turn-start records
        // already passed. Insert(0) keeps the result in chronological order.
        for (int i = records.Length - 1; i >= 0; i--)
        {
            var evt = records[i];
            // Trace with farther 2 and nearer 1: records after the latest turn start, including
            // that turn start, are skipped because turnsPassed is still 0. The two earlier turns
            // are kept. If farther is less than nearer, nothing is ever added.
            if (turnsPassed >= nearer && turnsPassed <= farther)
            {
                results.Insert(0, evt);
            }
            // The turn-start record that closes turn "farther" is kept, and the loop stops on the
            // next record, which is not.
            if (turnsPassed > farther)
            {
                break;
            }

            // The counter is increased after the current record has been tested, so a turn-start
            // record belongs to the turn that it opens.
            if (evt.eventArg.define is TurnStartEventDefine)
            {
                turnsPassed++;
            }
        }
        return results.ToArray();
    }

    [Obsolete]
    [ObsoletedKeyMethod(109007, "事件记录", "获取卡牌在某事件时的快照")]
    [return: ActionNodeParam("卡牌快照")]
    public static CardSnapshot getSnapshotOfCardAfterEvent(CardEngine game, [ActionNodeParam("卡牌")] Card card, [ActionNodeParam("事件记录")] EventRecord record)
    {
        if (card == null || record == null)
        {
            return null;
        }

        // The snapshot is taken from the game's state at the record's event argument, not from the
        // card's current state.
        return game.getCardSnapshotAfterEvent(card, record.eventArg);
    }

    [ObsoletedKeyMethod(108001, "事件", "当前事件")]
    [return: ActionNodeParam("事件")]
    public static EventArg thisEvent(EventArg eventArg)
    {
        // Passes the current event through unchanged, so graphs can read it as a node output.
        return eventArg;
    }

    [ObsoletedKeyMethod(108002, "事件", "获取变量", ["GetVariable"])]
    [return: ActionNodeParam("值")]
    public static object getVariable([ActionNodeParam("事件")] EventArg eventArg, [ActionNodeParam("变量名")] EventVarName varName)
    {
        // A missing event or variable name gives null, the same result as an absent variable.
        if (eventArg == null || varName == null)
        {
            return null;
        }

        return eventArg.getVar(varName);
    }
}
