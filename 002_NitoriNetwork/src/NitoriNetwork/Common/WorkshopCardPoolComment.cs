/*
 * Holds one user's comment on a workshop card pool as a MongoDB document. BsonIgnoreExtraElements
 * lets stored documents that carry fields not declared here still deserialize.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 创意工坊中的卡池评论
    /// </summary>
    [BsonIgnoreExtraElements]
    public class WorkshopCardPoolComment
    {
        public int UID;
        public string UserName;
        public string Comment;
        /// <summary>
        /// 评论时间，Unix时间（毫秒）
        /// </summary>
        public long Time;
        /// <summary>
        /// 评论者对卡池（随评论给出）及其卡牌的评价之和的符号：1好评，-1差评，0未评价
        /// </summary>
        public int Rating;
    }
}
