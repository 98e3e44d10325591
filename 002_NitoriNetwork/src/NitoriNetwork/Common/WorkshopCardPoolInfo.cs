using MongoDB.Bson.Serialization.Attributes;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 创意工坊中的卡池信息
    /// </summary>
    [BsonIgnoreExtraElements]
    public class WorkshopCardPoolInfo
    {
    }
}
