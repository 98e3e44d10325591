using MongoDB.Bson.Serialization.Attributes;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 创意工坊中卡池一个版本的审核信息
    /// </summary>
    [BsonIgnoreExtraElements]
    public class WorkshopCardPoolReview
    {
        public int Version;
        public bool Passed;
        /// <summary>
        /// 未通过的原因
        /// </summary>
        public string Message;
        /// <summary>
        /// 审核时间，Unix时间（毫秒）
        /// </summary>
        public long Time;
    }
}
