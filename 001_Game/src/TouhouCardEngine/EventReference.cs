/*
 * Identifies an event define by its card pool id and event name, and compares references by those
 * two values rather than by instance. Equals, GetHashCode and the == and != operators all use both
 * fields, so two separately built references to the same event match as dictionary keys. Sorting
 * puts the card pool id first and the name second. MessagePack stores the two fields under keys 0
 * and 1.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using MongoDB.Bson.Serialization.Attributes;

namespace TouhouCardEngine
{
    /// <summary>
    /// 指向某个卡池中的事件定义，卡池ID为0的是内置事件。卡池ID与事件名相同即相等。
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class EventReference : IEquatable<EventReference>, IComparable<EventReference>
    {
        [Key(0)]
        public long cardPoolId { get; set; }
        [Key(1)]
        public string eventName { get; set; }

        public EventReference()
        {
        }
        /// <summary>
        /// MessagePack and Bson both build instances through this constructor, with its arguments
        /// in key order.
        /// </summary>
        [SerializationConstructor, BsonConstructor]
        public EventReference(long cardPoolId, string eventName)
        {
            this.cardPoolId = cardPoolId;
            this.eventName = eventName;
        }

        /// <summary>
        /// 任意事件。
        /// </summary>
        public static EventReference ANY => new EventReference(0, "AnyEvent");

        public EventReference Clone()
        {
            return new EventReference(cardPoolId, eventName);
        }
        public bool Equals(EventReference other)
        {
            // The names are compared ordinally with string ==, so two null names are equal, e.g.
            // {0,null} equals {0,null}.
            return other is not null && cardPoolId == other.cardPoolId && eventName == other.eventName;
        }
        public override bool Equals(object obj) => Equals(obj as EventReference);
        /// <summary>
        /// Hashes the same two fields Equals compares, so equal references always hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(cardPoolId, eventName);
        public static bool operator ==(EventReference lhs, EventReference rhs)
        {
            // Two nulls are equal, and a null left side equals only a null right side; otherwise
            // Equals handles a null right side.
            return lhs is null ? rhs is null : lhs.Equals(rhs);
        }
        public static bool operator !=(EventReference lhs, EventReference rhs) => !(lhs == rhs);

        /// <summary>
        /// Orders by card pool id, then by event name; null sorts first.
        /// </summary>
        public int CompareTo(EventReference other)
        {
            return CompareTo(other, StringComparer.Ordinal);
        }
        public int CompareTo(EventReference other, StringComparer comparer)
        {
            // A null other sorts before any reference.
            if (other is null)
                return 1;
            var c = cardPoolId.CompareTo(other.cardPoolId);
            if (c != 0)
                return c;
            // Runs only when the pool ids tie, and a null comparer falls back to ordinal; e.g.
            // {1,"B"} and {1,"a"} compare ordinally as 'B' (66) before 'a' (97).
            return (comparer ?? StringComparer.Ordinal).Compare(eventName, other.eventName);
        }
        public override string ToString() => $"{{{cardPoolId},{eventName}}}";
    }
}
