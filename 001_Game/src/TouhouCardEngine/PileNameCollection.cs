/*
 * A serializable list of pile names with only a parameterless constructor.
 */
using System;
using System.Collections.Generic;

namespace TouhouCardEngine
{
    /// <summary>
    /// 牌堆名的集合。
    /// </summary>
    [Serializable]
    public class PileNameCollection : List<string>
    {
        public PileNameCollection()
        {
        }
    }
}
