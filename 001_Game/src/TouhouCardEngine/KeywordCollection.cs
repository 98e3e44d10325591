/*
 * A serializable string list that adds nothing to List<string> except its own type.
 */
using System;
using System.Collections.Generic;

namespace TouhouCardEngine
{
    /// <summary>
    /// 关键词的集合。
    /// </summary>
    [Serializable]
    public class KeywordCollection : List<string>
    {
        public KeywordCollection()
        {
        }
    }
}
