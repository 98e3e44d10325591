/*
 * Stores the positive and negative vote counts for a workshop card pool or card.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 创意工坊中的卡池或卡牌的评分：好评与差评的数量
    /// </summary>
    [BsonIgnoreExtraElements]
    public class WorkshopCardPoolRating
    {
        public int Positive;
        public int Negative;
    }
}
