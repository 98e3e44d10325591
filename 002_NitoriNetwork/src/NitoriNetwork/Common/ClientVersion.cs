/*
 * Plain records for a client release, stored with the MongoDB BSON driver: a version string, a
 * date, two legacy links and optional per-platform link pairs. Unknown stored fields are ignored
 * on read, and null fields are left out on write.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace NitoriNetwork.Common {
    /// <summary>
    /// 客户端版本信息
    /// </summary>
    [BsonIgnoreExtraElements]
    public class ClientUpdateInfo {
        /// <summary>
        /// 客户端版本号
        /// </summary>
        public string Version;

        /// <summary>
        /// 客户端发行日期
        /// </summary>
        public ulong Date;

        /// <summary>
        /// 地址
        /// </summary>
        [BsonIgnoreIfNull]
        [System.Obsolete("老客户端兼容用，使用区分平台的版本")]
        public string FullPackageUrl;

        /// <summary>
        /// 地址
        /// </summary>
        [BsonIgnoreIfNull]
        [System.Obsolete("老客户端兼容用，使用区分平台的版本")]
        public string DeltaPackageUrl;

        /// <summary>
        /// Any platform entry may be null and is then not stored, so a reader must check the
        /// platform it needs before using it.
        /// </summary>
        [BsonIgnoreIfNull]
        public ClientUpdatePlatformInfo Win32;

        [BsonIgnoreIfNull]
        public ClientUpdatePlatformInfo Win64;

        [BsonIgnoreIfNull]
        public ClientUpdatePlatformInfo Android;

        [BsonIgnoreIfNull]
        public ClientUpdatePlatformInfo Linux;
    }

    [BsonIgnoreExtraElements]
    public class ClientUpdatePlatformInfo {
        /// <summary>
        /// 地址
        /// </summary>
        [BsonIgnoreIfNull]
        public string PackageUrl;

        /// <summary>
        /// 更新内容
        /// </summary>
        [BsonIgnoreIfNull]
        public string DetailUrl;
    }
}
