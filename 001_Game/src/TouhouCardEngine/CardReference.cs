/*
 * A serializable pair of card pool ID and card ID, with MessagePack keys 0 and 1 and one
 * constructor that both MessagePack and the BSON serializer use.
 */
using System;
using MessagePack;
using MongoDB.Bson.Serialization.Attributes;

namespace TouhouCardEngine
{
    /// <summary>
    /// 旧版的卡牌引用，只用于读取旧数据，读取后转换为DefineReference。
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class CardReference
    {
        [Key(0)]
        public long cardPoolId { get; set; }
        [Key(1)]
        public int cardId { get; set; }

        public CardReference()
        {
        }
        [SerializationConstructor, BsonConstructor]
        public CardReference(long cardPoolId, int cardId)
        {
            this.cardPoolId = cardPoolId;
            this.cardId = cardId;
        }
        /// <summary>
        /// Prints as {pool,card}, for example {3,12}.
        /// </summary>
        public override string ToString() => $"{{{cardPoolId},{cardId}}}";
    }
}
