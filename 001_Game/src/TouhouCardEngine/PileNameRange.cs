/*
 * A serializable list of pile names that, unlike PileNameCollection, can also be built from an
 * existing sequence.
 */
using System;
using System.Collections.Generic;

namespace TouhouCardEngine
{
    /// <summary>
    /// 牌堆名的范围，"BUILTIN_ANY"表示所有牌堆。
    /// </summary>
    [Serializable]
    public class PileNameRange : List<string>
    {
        public PileNameRange()
        {
        }
        public PileNameRange(IEnumerable<string> values) : base(values)
        {
        }
    }
}
