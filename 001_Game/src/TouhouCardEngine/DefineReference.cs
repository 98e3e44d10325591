/*
 * A serializable reference to a define in a card pool by pool ID and define ID, with value
 * equality that also requires the same runtime type, so subclass references only ever equal
 * references of their own type.
 */
using System;
using MessagePack;
using MongoDB.Bson.Serialization.Attributes;

namespace TouhouCardEngine
{
    /// <summary>
    /// 指向某个卡池中的定义（卡牌或增益），卡池ID与定义ID相同且类型相同即相等。
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class DefineReference : IEquatable<DefineReference>
    {
        [Key(0)]
        public long cardPoolId { get; set; }
        [Key(1)]
        public int defineId { get; set; }

        public DefineReference()
        {
        }
        [SerializationConstructor, BsonConstructor]
        public DefineReference(long cardPoolId, int defineId)
        {
            this.cardPoolId = cardPoolId;
            this.defineId = defineId;
        }

        /// <summary>
        /// 空引用，卡池ID与定义ID都为0。
        /// </summary>
        public static DefineReference Empty => new DefineReference(0, 0);

        /// <summary>
        /// A reference of the same kind (a BuffReference stays one) to the same define.
        /// </summary>
        public DefineReference Clone()
        {
            // MemberwiseClone keeps the runtime type and both IDs; the cast only narrows the
            // static type to the base class.
            return (DefineReference)MemberwiseClone();
        }
        /// <summary>
        /// A BuffReference never equals a DefineReference with the same ids.
        /// </summary>
        public bool Equals(DefineReference other)
        {
            return other is not null && other.GetType() == GetType() && cardPoolId == other.cardPoolId && defineId == other.defineId;
        }
        public override bool Equals(object obj) => Equals(obj as DefineReference);
        /// <summary>
        /// The runtime type is hashed too, so equal references hash alike and a different type with
        /// the same IDs usually lands elsewhere.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(GetType(), cardPoolId, defineId);
        public static bool operator ==(DefineReference lhs, DefineReference rhs)
        {
            // Two nulls are equal and a null left side equals nothing else; otherwise Equals
            // decides, so the operator never dereferences null.
            return lhs is null ? rhs is null : lhs.Equals(rhs);
        }
        public static bool operator !=(DefineReference lhs, DefineReference rhs) => !(lhs == rhs);
        public override string ToString() => $"{{{cardPoolId},{defineId}}}";
    }
}
