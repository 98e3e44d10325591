/*
 * An extension method that copies a dictionary's pairs into a new one through its copy
 * constructor, which uses the default key comparer.
 */
using System.Collections.Generic;

namespace Game
{
    public static class DictionaryHelper
    {
        /// <summary>
        /// 复制字典，值本身不复制
        /// </summary>
        public static Dictionary<TKey, TValue> Clone<TKey, TValue>(this Dictionary<TKey, TValue> dict)
        {
            return new Dictionary<TKey, TValue>(dict);
        }
    }
}
