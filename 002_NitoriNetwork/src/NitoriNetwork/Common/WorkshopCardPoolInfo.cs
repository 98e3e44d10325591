/*
 * Describes one uploaded version of a workshop card pool for MongoDB storage. It combines the
 * pool's content listing with the author, the upload time and the rating totals. Stored fields not
 * declared here are skipped on load.
 */
using MongoDB.Bson.Serialization.Attributes;
using TouhouCardEngine;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 创意工坊中的卡池信息。上传时由客户端填写卡池部分，作者、时间与评分由服务器填写
    /// </summary>
    [BsonIgnoreExtraElements]
    public class WorkshopCardPoolInfo
    {
        /// <summary>
        /// Together with Version, this names one pool version: the same pair a CardPoolReference
        /// holds.
        /// </summary>
        public long CardPoolId;
        public int Version;
        public string Name;
        public string Description;
        /// <summary>
        /// 缩略图的资源ID（pic类型）
        /// </summary>
        public string Image;
        public int CardCount;
        public CardPoolReference[] Dependencies;
        /// <summary>
        /// 卡池用到的资源，格式为“类型/ID”，类型为card、pic或sound
        /// </summary>
        public string[] Resources;
        public int AuthorUID;
        public string AuthorName;
        /// <summary>
        /// 上传时间，Unix时间（毫秒）
        /// </summary>
        public long UploadTime;
        public int PositiveRating;
        public int NegativeRating;
    }
}
