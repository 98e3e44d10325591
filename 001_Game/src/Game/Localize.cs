/*
 * Stores a primary value together with translations keyed by language code. `localize` falls back
 * to the primary value when a language has no entry. `LocalizeHelper` finds an entry in a
 * collection by its primary value and localises it, returning the key itself when nothing matches.
 * `LocalizedString` can also be cloned through `ICloneable`.
 */
using System.Linq;
using System;
using System.Collections.Generic;
namespace Game
{
    public abstract class LocalizedObject<T>
    {
        public T value;

        /// <summary>
        /// Holds translations only, never the primary `value`, so `containsTranslation` and
        /// `getAllLanguages` leave the primary out.
        /// </summary>
        protected Dictionary<string, T> dictionary;

        public LocalizedObject(T value)
        {
            this.value = value;
            dictionary = new Dictionary<string, T>();
        }

        /// <summary>
        /// Builds a new dictionary from the other object's entries, so later `setTranslation` calls
        /// on either object do not affect the other; the `T` values themselves are not copied.
        /// </summary>
        public LocalizedObject(LocalizedObject<T> other)
        {
            value = other.value;
            dictionary = new Dictionary<string, T>();
            foreach (var kv in other.dictionary)
            {
                dictionary.Add(kv.Key, kv.Value);
            }
        }

        public void setTranslation(string language, T translation)
        {
            // Overwrites an existing translation for the same language instead of throwing.
            dictionary[language] = translation;
        }

        public bool tryGetTranslation(string language, out T translation)
        {
            return dictionary.TryGetValue(language, out translation);
        }

        /// <summary>
        /// Returns `default(T)` (null for strings) when the language is missing, whereas `localize`
        /// falls back to `value`.
        /// </summary>
        public T getTranslation(string language)
        {
            if (tryGetTranslation(language, out var translation))
            {
                return translation;
            }

            return default(T);
        }

        public bool containsTranslation(string language)
        {
            return dictionary.ContainsKey(language);
        }

        public T localize(string language)
        {
            if (tryGetTranslation(language, out var ret))
            {
                return ret;
            }

            return value;
        }

        /// <summary>
        /// With `includePrimary`, the primary value comes first, followed by the translations.
        /// </summary>
        public T[] getAllTranslations(bool includePrimary = false)
        {
            if (includePrimary)
            {
                return dictionary.Values.Prepend(value).ToArray();
            }
            else
            {
                return dictionary.Values.ToArray();
            }
        }

        public string[] getAllLanguages()
        {
            return dictionary.Keys.ToArray();
        }
    }

    public static class LocalizeHelper
    {
        /// <summary>
        /// Finds the first element whose primary value equals the key, or returns `default` for a
        /// null collection or no match.
        /// </summary>
        public static T2 getLocalizedObject<T1,T2>(this IEnumerable<T2> set,T1 key)where T2 :LocalizedObject<T1>
        {
            if (set == null)
                return default(T2);
            return set.FirstOrDefault(s => s.value.Equals(key));
        }

        public static LocalizedObject<T1> getLocalizedObject<T1>(this IEnumerable<LocalizedObject<T1>> set, T1 key)
        {
            return getLocalizedObject<T1,LocalizedObject<T1>>(set, key);
        }

        /// <summary>
        /// For example, if `set` holds an entry with primary value "Attack" and only a "ja-JP"
        /// translation, asking for "en-US" finds the entry, has no translation and returns
        /// "Attack". A key that no entry matches is returned unchanged.
        /// </summary>
        public static T localize<T>(this IEnumerable<LocalizedObject<T>> set,T key,string language)
        {
            var localizedObj = set.getLocalizedObject(key);
            if (localizedObj != null)
                return localizedObj.localize(language);
            return key;
        }
    }

    public class LocalizedString : LocalizedObject<string>, ICloneable
    {
        public LocalizedString(string value) : base(value)
        {
        }

        public LocalizedString(LocalizedString other) : base(other)
        {
        }

        public LocalizedString Clone() => new LocalizedString(this);

        object ICloneable.Clone() => Clone();
    }

    public class LocalizedResource : LocalizedObject<string>
    {
        public LocalizedResource(string value) : base(value)
        {
        }

        public LocalizedResource(LocalizedResource other) : base(other)
        {
        }
    }
}
