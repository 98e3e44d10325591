using MongoDB.Bson.Serialization.Attributes;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 创意工坊中的卡池或卡牌的评分
    /// </summary>
    [BsonIgnoreExtraElements]
    public class WorkshopCardPoolRating
    {
    }
}
