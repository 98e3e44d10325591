/*
 * Holds a card pool's serializable description: its id, name and image keys resolved through its
 * localized lists, its dependency references and its resource folders. The copy constructor
 * rebuilds the reference arrays and localized lists, so the copy's collections are not shared with
 * the source. Identity is only `cardPoolId` plus `editTime`. That pair drives equality, hashing,
 * the text form and the `ICardPoolReference` id and version, so a pool's reference version is its
 * edit time, not `versionNumber`.
 */
using Game;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine;

namespace Controllers
{
    /// <summary>
    /// 卡池信息。
    /// </summary>
    [Serializable]
    public class CardPoolInfo : TouhouCardEngine.Shared.ICardPoolReference
    {
        #region 基础信息

        /// <summary>
        /// 卡池ID。
        /// </summary>
        public long cardPoolId;
        /// <summary>
        /// 卡池名称。
        /// </summary>
        /// <remarks>卡池可以使用本地化字符串。</remarks>
        public string cardPoolNameKey;
        /// <summary>
        /// 卡池缩略图。
        /// </summary>
        /// <remarks>卡池可以使用本地化资源。</remarks>
        public string imageResPathKey;
        /// <summary>
        /// 卡池版本-旧版本。
        /// </summary>
        [Obsolete("使用versionNumber。")]
        public float version;
        /// <summary>
        /// 卡池版本。
        /// </summary>
        public int versionNumber;
        /// <summary>
        /// 卡池编辑时间。
        /// </summary>
        public int editTime;

        /// <summary>
        /// 依赖卡池引用列表。
        /// </summary>
        public CardPoolReference[] dependencyRefs;

        /// <summary>
        /// 卡图纹理包路径。
        /// 通常是相对资源文件夹。
        /// </summary>
        [BsonIgnoreIfNull]
        public string texturesDir;

        /// <summary>
        /// 音效资源文件夹。
        /// 用于导出音效资源文件夹。
        /// 比如1234567/sounds。
        /// </summary>
        [BsonIgnoreIfNull]
        public string soundsDir;

        /// <summary>
        /// 依赖卡池的包含的资源文件夹名称。
        /// 这些卡池内的工程文件会被包含。
        /// 使用dependencyRefs。
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete("使用dependencyRefs。")]
        public long[] dependencies;

        #endregion
        /// <summary>
        /// 本地化字符串列表。
        /// </summary>
        public List<LocalizedString> localizedStrings = new();
        /// <summary>
        /// 本地化资源列表。
        /// </summary>
        public List<LocalizedResource> localizedResources = new();

        /// <summary>
        /// For serializers; the list fields start empty through their initializers.
        /// </summary>
        public CardPoolInfo()
        {
        }

        public CardPoolInfo(CardPoolInfo origin)
        {
            // A null source throws `ArgumentNullException` instead of yielding an empty copy.
            if (origin == null)
                throw new ArgumentNullException(nameof(origin));
            cardPoolId = origin.cardPoolId;
            cardPoolNameKey = origin.cardPoolNameKey;
            imageResPathKey = origin.imageResPathKey;
            version = origin.version;
            versionNumber = origin.versionNumber;
            editTime = origin.editTime;
            // Each reference is rebuilt through its own copy constructor; a null array stays null.
            dependencyRefs = origin.dependencyRefs?.Select(r => new CardPoolReference(r)).ToArray();
            texturesDir = origin.texturesDir;
            soundsDir = origin.soundsDir;
            // Cloning a long array copies every value; a null array stays null.
            dependencies = (long[])origin.dependencies?.Clone();

            // The source's lists must be non-null, or the LINQ `Select` throws; each entry is
            // copied through its copy constructor.
            localizedStrings.AddRange(origin.localizedStrings.Select(s => new LocalizedString(s)));
            localizedResources.AddRange(origin.localizedResources.Select(s => new LocalizedResource(s)));
        }

        /// <summary>
        /// 获取卡池名称。
        /// </summary>
        /// <param name="language">语言。</param>
        /// <returns></returns>
        public string getCardPoolName(string language)
        {
            return LocalizeHelper.localize(localizedStrings, cardPoolNameKey, language);
        }
        /// <summary>
        /// 获取卡池图片路径。
        /// </summary>
        /// <param name="language">语言。</param>
        /// <returns></returns>
        public string getCardPoolImagePath(string language)
        {
            return LocalizeHelper.localize(localizedResources, imageResPathKey, language);
        }

        public LocalizedString getLocalizedString(string key)
        {
            return LocalizeHelper.getLocalizedObject(localizedStrings, key);
        }
        public LocalizedResource getLocalizedResource(string key)
        {
            return LocalizeHelper.getLocalizedObject(localizedResources, key);
        }

        public override int GetHashCode()
        {
            // Uses the same two fields as `Equals`, so pools equal by id and edit time also hash
            // equal.
            return HashCode.Combine(cardPoolId, editTime);
        }
        public override bool Equals(object obj)
        {
            var other = obj as CardPoolInfo;
            // Every other field is ignored. For example, ids 5 with edit times 100 and 100 compare
            // equal even if their names differ, while 100 and 101 do not.
            return other != null && cardPoolId == other.cardPoolId && editTime == other.editTime;
        }
        public override string ToString()
        {
            // The doubled braces are escapes, so id 5 and edit time 100 give "{5,100}".
            return $"{{{cardPoolId},{editTime}}}";
        }

        long TouhouCardEngine.Shared.ICardPoolReference.CardPoolID => cardPoolId;

        /// <summary>
        /// The version seen through the interface is `editTime`, the same field used in equality.
        /// </summary>
        int TouhouCardEngine.Shared.ICardPoolReference.CardPoolVersion => editTime;
    }
}
