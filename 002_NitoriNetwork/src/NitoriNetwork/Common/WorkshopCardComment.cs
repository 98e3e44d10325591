/*
 * One workshop card comment as a MongoDB document; stored fields it lacks are ignored when read,
 * not rejected.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 创意工坊中的卡牌评论
    /// </summary>
    [BsonIgnoreExtraElements]
    public class WorkshopCardComment
    {
        /// <summary>
        /// The BSON serializer maps these public fields by name.
        /// </summary>
        public int UID;
        public string UserName;
        public string Comment;
        /// <summary>
        /// 评论时间，Unix时间（毫秒）
        /// </summary>
        public long Time;
        /// <summary>
        /// 评论者对这张卡的评价：1好评，-1差评，0未评价
        /// </summary>
        public int Rating;
    }
}
