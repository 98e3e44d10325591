/*
 * Serializable record of a user's public basics: numeric UID, display name and avatar key.
 */
using System;
using TouhouCardEngine.Shared;

namespace NitoriNetwork.Common {
    /// <summary>
    /// 记录了公共的基础信息
    /// </summary>
    [Serializable]
    public class PublicBasicUserInfo {
        public int UID;

        public string Name;

        /// <summary>
        /// S3头像UID
        /// </summary>
        public string Avatar;
    }
}
