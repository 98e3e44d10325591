using MongoDB.Bson.Serialization.Attributes;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 创意工坊中的卡池评论
    /// </summary>
    [BsonIgnoreExtraElements]
    public class WorkshopCardPoolComment
    {
    }
}
