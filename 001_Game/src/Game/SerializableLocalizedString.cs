/*
 * Converts a localized text to and from a plain serializable form: the source text plus a table
 * from language to translation. The constructor copies both out of a LocalizedObject<string>.
 * toLocalizedString and toLocalizedResource rebuild the two kinds of object from value, and both
 * copy the table back in through setTranslations.
 */
using System;
using System.Collections.Generic;
using MessagePack;

namespace Game
{
    /// <summary>
    /// 可序列化的本地化文本：原文与各语言的翻译。本地化资源也存成这种形式。
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableLocalizedString
    {
        [Key(0)]
        public string value;
        [Key(1)]
        public Dictionary<string, string> dictionary = new Dictionary<string, string>();

        public SerializableLocalizedString()
        {
        }

        public SerializableLocalizedString(LocalizedObject<string> localized)
        {
            value = localized.value;
            foreach (var language in localized.getAllLanguages())
            {
                // Assigning by index rather than Add means a repeated language does not throw; its
                // last translation wins.
                dictionary[language] = localized.getTranslation(language);
            }
        }

        public LocalizedString toLocalizedString()
        {
            var localized = new LocalizedString(value);
            setTranslations(localized);
            return localized;
        }

        public LocalizedResource toLocalizedResource()
        {
            var localized = new LocalizedResource(value);
            setTranslations(localized);
            return localized;
        }

        /// <summary>
        /// 读入的数据可能没有翻译表
        /// </summary>
        private void setTranslations(LocalizedObject<string> localized)
        {
            if (dictionary == null)
                return;
            foreach (var pair in dictionary)
            {
                localized.setTranslation(pair.Key, pair.Value);
            }
        }
    }
}
