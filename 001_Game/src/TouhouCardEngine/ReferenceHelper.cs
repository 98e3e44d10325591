using System;
using TouhouCardEngine.Shared;

namespace TouhouCardEngine
{
    /// <summary>
    /// 处理各种引用（定义、增益、动作、事件引用）的卡池ID。
    /// </summary>
    public static class ReferenceHelper
    {
        /// <summary>
        /// What replace gives for a value that matches, else the value, whose list items are
        /// replaced the same way.
        /// </summary>
        internal static object replaceValue(object value, Func<object, bool> match, Func<object, object> replace)
        {
            if (value != null && match(value))
                return replace(value);
            if (value is System.Collections.IList list && !list.IsReadOnly)
            {
                for (int i = 0; i < list.Count; i++)
                    list[i] = replaceValue(list[i], match, replace);
            }
            return value;
        }
        /// <summary>
        /// Whether value is a reference into the card pool.
        /// </summary>
        public static bool IsReferenceFrom(object value, ICardPoolReference cardPoolRef)
        {
            if (cardPoolRef == null)
                return false;
            switch (value)
            {
                case DefineReference defRef:
                    return defRef.cardPoolId == cardPoolRef.CardPoolID;
                case ActionReference actRef:
                    return actRef.cardPoolId == cardPoolRef.CardPoolID;
                case EventReference eventRef:
                    return eventRef.cardPoolId == cardPoolRef.CardPoolID;
                default:
                    return false;
            }
        }
        /// <summary>
        /// A new reference of the same kind to the same define in the card pool; any other value
        /// is returned as it is.
        /// </summary>
        public static object ReplaceCardPoolId(object value, ICardPoolReference cardPoolRef)
        {
            long cardPoolId = cardPoolRef.CardPoolID;
            switch (value)
            {
                case BuffReference buffRef:
                    return new BuffReference(cardPoolId, buffRef.defineId);
                case DefineReference defRef:
                    return new DefineReference(cardPoolId, defRef.defineId);
                case ActionReference actRef:
                    return new ActionReference(cardPoolId, actRef.defineId);
                case EventReference eventRef:
                    return new EventReference(cardPoolId, eventRef.eventName);
                default:
                    return value;
            }
        }
    }
}
