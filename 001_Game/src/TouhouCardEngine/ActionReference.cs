/*
 * A reference to an action define by card pool id and define id, compared by value. MessagePack
 * serializes it with keys 0 and 1, and the BSON constructor lets MongoDB build it from those two
 * fields.
 */
using System;
using MessagePack;
using MongoDB.Bson.Serialization.Attributes;

namespace TouhouCardEngine
{
    /// <summary>
    /// 指向某个卡池中的动作定义，卡池ID为0的是内置动作。
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class ActionReference : IEquatable<ActionReference>
    {
        [Key(0)]
        public long cardPoolId { get; set; }
        [Key(1)]
        public int defineId { get; set; }

        public ActionReference()
        {
        }
        /// <summary>
        /// Both MessagePack and the MongoDB BSON serializer use this constructor, matching its
        /// parameters to the keyed properties.
        /// </summary>
        [SerializationConstructor, BsonConstructor]
        public ActionReference(long cardPoolId, int defineId)
        {
            this.cardPoolId = cardPoolId;
            this.defineId = defineId;
        }

        public bool Equals(ActionReference other)
        {
            return other is not null && cardPoolId == other.cardPoolId && defineId == other.defineId;
        }
        public override bool Equals(object obj) => Equals(obj as ActionReference);
        /// <summary>
        /// The hash uses the same two fields as Equals, so equal references are treated as the same
        /// key in a dictionary or set.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(cardPoolId, defineId);
        public static bool operator ==(ActionReference lhs, ActionReference rhs)
        {
            // Two nulls are equal, and a null is never equal to an instance. This keeps == from
            // throwing on a null left side: null == new ActionReference(0, 1) is false.
            return lhs is null ? rhs is null : lhs.Equals(rhs);
        }
        public static bool operator !=(ActionReference lhs, ActionReference rhs) => !(lhs == rhs);
        /// <summary>
        /// Prints as the two ids in braces, for example {0,112004}.
        /// </summary>
        public override string ToString() => $"{{{cardPoolId},{defineId}}}";
    }
}
