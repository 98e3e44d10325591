/*
 * Converts a CardPoolInfo to a MessagePack-keyed form and back. Both directions copy scalars and
 * arrays as they are, so dependencyRefs and dependencies share the same array instances. The two
 * localized string lists are converted item by item. Some field names differ from CardPoolInfo's:
 * cardPoolName and imagePath hold cardPoolNameKey and imageResPathKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using TouhouCardEngine;
using Controllers;

namespace Game
{
    /// <summary>
    /// 卡池文件开头的卡池信息。Keys 0 to 10 fix the stored layout.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableCardPoolInfo
    {
        [Key(0)]
        public long cardPoolId;
        /// <summary>
        /// 卡池名称的本地化键
        /// </summary>
        [Key(1)]
        public string cardPoolName;
        /// <summary>
        /// 卡池缩略图的本地化键
        /// </summary>
        [Key(2)]
        public string imagePath;
        [Key(3)]
        public int versionNumber;
        [Key(4)]
        public int editTime;
        [Key(5)]
        public CardPoolReference[] dependencyRefs;
        [Key(6)]
        public string texturesDir;
        [Key(7)]
        public string soundsDir;
        [Key(8)]
        public List<SerializableLocalizedString> localizedStrings = new List<SerializableLocalizedString>();
        [Key(9)]
        public List<SerializableLocalizedString> localizedResources = new List<SerializableLocalizedString>();
        /// <summary>
        /// This field is still copied in both directions alongside dependencyRefs. Neither field is
        /// derived from the other.
        /// </summary>
        [Key(10)]
        [Obsolete("使用dependencyRefs。")]
        public long[] dependencies;

        public SerializableCardPoolInfo()
        {
        }

        public SerializableCardPoolInfo(CardPoolInfo info)
        {
            cardPoolId = info.cardPoolId;
            cardPoolName = info.cardPoolNameKey;
            imagePath = info.imageResPathKey;
            versionNumber = info.versionNumber;
            editTime = info.editTime;
            dependencyRefs = info.dependencyRefs;
            texturesDir = info.texturesDir;
            soundsDir = info.soundsDir;
            dependencies = info.dependencies;
            // Select on a null list throws, so info's localized lists must be set here, while
            // toInfo tolerates null lists.
            localizedStrings = info.localizedStrings.Select(s => new SerializableLocalizedString(s)).ToList();
            localizedResources = info.localizedResources.Select(r => new SerializableLocalizedString(r)).ToList();
        }

        public CardPoolInfo toInfo()
        {
            // The localized lists of info are appended to, not replaced, so toInfo assumes that
            // CardPoolInfo starts them as non-null lists.
            var info = new CardPoolInfo()
            {
                cardPoolId = cardPoolId,
                cardPoolNameKey = cardPoolName,
                imageResPathKey = imagePath,
                versionNumber = versionNumber,
                editTime = editTime,
                dependencyRefs = dependencyRefs,
                texturesDir = texturesDir,
                soundsDir = soundsDir,
                dependencies = dependencies,
            };
            // Loaded data may hold null lists.
            if (localizedStrings != null)
                info.localizedStrings.AddRange(localizedStrings.Select(s => s.toLocalizedString()));
            if (localizedResources != null)
                info.localizedResources.AddRange(localizedResources.Select(r => r.toLocalizedResource()));
            return info;
        }
    }
}
