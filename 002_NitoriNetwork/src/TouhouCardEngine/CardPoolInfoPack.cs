/*
 * Carries a card pool's id, name, version and dependency list between room members through
 * MessagePack. Comparison and hashing use only id and version, so two packs that differ only in
 * name or dependencies count as equal.
 */
using System;
using System.Linq;
using TouhouCardEngine.Shared;

namespace TouhouCardEngine
{
    /// <summary>
    /// 房间中传递的卡池信息：卡池ID、名称、版本与依赖。卡池ID与版本相同即相等
    /// </summary>
    [Serializable, MessagePack.MessagePackObject]
    public class CardPoolInfoPack : ICardPoolReference, IEquatable<CardPoolInfoPack>
    {
        /// <summary>
        /// The integer keys fix each field's position in the MessagePack data. Renumbering them
        /// makes data written with the old keys load into the wrong fields.
        /// </summary>
        [MessagePack.Key(0)]
        public long cardPoolId;
        [MessagePack.Key(1)]
        public string name;
        [MessagePack.Key(2)]
        public int version;
        [MessagePack.Key(3)]
        public CardPoolReference[] dependencies;

        [MessagePack.SerializationConstructor]
        public CardPoolInfoPack(long cardPoolId, string name, int version, CardPoolReference[] dependencies)
        {
            this.cardPoolId = cardPoolId;
            this.name = name;
            this.version = version;
            this.dependencies = dependencies;
        }

        [MessagePack.IgnoreMember]
        long ICardPoolReference.CardPoolID => cardPoolId;
        [MessagePack.IgnoreMember]
        int ICardPoolReference.CardPoolVersion => version;

        public CardPoolReference GetReference() => new CardPoolReference(cardPoolId, version);
        public string GetResourceID() => CardPoolReference.GetResourceID(cardPoolId, version);

        public bool Equals(CardPoolInfoPack other)
        {
            return other is not null && cardPoolId == other.cardPoolId && version == other.version;
        }
        public override bool Equals(object obj) => Equals(obj as CardPoolInfoPack);
        public override int GetHashCode() => HashCode.Combine(cardPoolId, version);
        public override string ToString()
        {
            // Example: name "Base", id 3, version 2 and one dependency {5,1} give
            // "Base{3,2}[{5,1}]". A null dependency list gives "Base{3,2}[]".
            var deps = dependencies == null ? string.Empty : string.Join(",", dependencies.Select(d => d.ToString()));
            return $"{name}{{{cardPoolId},{version}}}[{deps}]";
        }
    }
}
