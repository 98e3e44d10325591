/*
 * Names the moment a trigger fires: before or after one event define. A time's name is the event
 * name with the "Before" or "After" prefix from EventHelper, and fromName strips those prefixes to
 * rebuild the reference in a given card pool. Equality and hashing use the trigger type and the
 * value of the event reference, so separately parsed times for the same event match.
 */
using System;
using MessagePack;
using MongoDB.Bson.Serialization.Attributes;

namespace TouhouCardEngine
{
    /// <summary>
    /// 事件的发生时机。
    /// </summary>
    public enum EventTriggerTimeType
    {
        before,
        after
    }
    /// <summary>
    /// 触发时机：某个事件发生前或发生后。事件引用与时机相同即相等。
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class EventTriggerTime : IEquatable<EventTriggerTime>
    {
        [SerializationConstructor, BsonConstructor]
        public EventTriggerTime(EventReference defineRef, EventTriggerTimeType type)
        {
            this.defineRef = defineRef;
            this.type = type;
        }
        /// <summary>
        /// A null define leaves defineRef null.
        /// </summary>
        public EventTriggerTime(EventDefine define, EventTriggerTimeType type) : this(define?.getReference(), type)
        {
        }
        /// <summary>
        /// Parses a trigger time name (the event's name before or after, as getTimeName gives it)
        /// of an event in the card pool.
        /// </summary>
        public static EventTriggerTime fromName(long cardPoolId, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            // With an empty name the helpers return only their prefixes, so this parser uses
            // exactly the prefixes getTimeName adds.
            var before = EventHelper.getNameBefore(string.Empty);
            var after = EventHelper.getNameAfter(string.Empty);
            // "Before" is checked first; e.g. "BeforeDamageEvent" in pool 3 gives {3,DamageEvent}
            // at the before time.
            if (name.StartsWith(before))
                return new EventTriggerTime(new EventReference(cardPoolId, name.Substring(before.Length)), EventTriggerTimeType.before);
            if (name.StartsWith(after))
                return new EventTriggerTime(new EventReference(cardPoolId, name.Substring(after.Length)), EventTriggerTimeType.after);
            // A name with neither prefix, e.g. "DamageEvent", is read as the after time of that
            // event.
            return new EventTriggerTime(new EventReference(cardPoolId, name), EventTriggerTimeType.after);
        }
        /// <summary>
        /// The event's name before or after, e.g. the name of the time before a damage event.
        /// </summary>
        public string getTimeName()
        {
            // With a null defineRef the name is only the prefix, because string concatenation
            // treats null as empty.
            return type == EventTriggerTimeType.before ?
                EventHelper.getNameBefore(defineRef?.eventName) :
                EventHelper.getNameAfter(defineRef?.eventName);
        }

        public bool Equals(EventTriggerTime other)
        {
            // Uses EventReference's ==, so two null references are equal and distinct references
            // with the same pool id and name match.
            return other is not null && type == other.type && defineRef == other.defineRef;
        }
        public override bool Equals(object obj) => Equals(obj as EventTriggerTime);
        /// <summary>
        /// Hashes defineRef by its value, matching the value comparison in Equals.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(defineRef, type);
        public static bool operator ==(EventTriggerTime lhs, EventTriggerTime rhs)
        {
            return lhs is null ? rhs is null : lhs.Equals(rhs);
        }
        public static bool operator !=(EventTriggerTime lhs, EventTriggerTime rhs) => !(lhs == rhs);
        public override string ToString() => $"{type} {defineRef}";

        [Key(0)]
        public EventReference defineRef { get; set; }
        [Key(1)]
        public EventTriggerTimeType type { get; set; }
    }
}
