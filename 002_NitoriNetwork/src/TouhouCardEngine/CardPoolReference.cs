/*
 * Names one version of a card pool by id and version, and can be serialized both with MessagePack
 * and with MongoDB BSON. Equality and hashing use exactly these two fields.
 */
using System;
using TouhouCardEngine.Shared;

namespace TouhouCardEngine
{
    /// <summary>
    /// 指向卡池的某个版本，两个引用的卡池ID与版本相同即相等
    /// </summary>
    [Serializable, MessagePack.MessagePackObject]
    public class CardPoolReference : ICardPoolReference, IEquatable<CardPoolReference>
    {
        [MessagePack.Key(0)]
        public long cardPoolId;
        [MessagePack.Key(1)]
        public int version;

        /// <summary>
        /// There is no parameterless constructor, so both MessagePack and the MongoDB driver build
        /// instances through this one.
        /// </summary>
        [MessagePack.SerializationConstructor, MongoDB.Bson.Serialization.Attributes.BsonConstructor]
        public CardPoolReference(long cardPoolId, int version)
        {
            this.cardPoolId = cardPoolId;
            this.version = version;
        }
        /// <summary>
        /// Copies id and version from any other reference, such as a CardPoolInfoPack, and drops
        /// everything else it carries.
        /// </summary>
        public CardPoolReference(ICardPoolReference origin) : this(origin.CardPoolID, origin.CardPoolVersion)
        {
        }

        /// <summary>
        /// 卡池作为资源传输或缓存时的ID，格式为“卡池ID_版本”
        /// </summary>
        public static string GetResourceID(long cardPoolId, int version) => $"{cardPoolId}_{version}";

        [MessagePack.IgnoreMember]
        long ICardPoolReference.CardPoolID => cardPoolId;
        [MessagePack.IgnoreMember]
        int ICardPoolReference.CardPoolVersion => version;

        public bool Equals(CardPoolReference other)
        {
            return other is not null && cardPoolId == other.cardPoolId && version == other.version;
        }
        public override bool Equals(object obj) => Equals(obj as CardPoolReference);
        public override int GetHashCode() => HashCode.Combine(cardPoolId, version);
        /// <summary>
        /// Example: id 3 and version 2 print as {3,2}. CardPoolInfoPack.ToString uses this form for
        /// each dependency.
        /// </summary>
        public override string ToString() => $"{{{cardPoolId},{version}}}";
    }
}
