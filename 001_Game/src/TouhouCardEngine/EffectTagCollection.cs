/*
 * A serializable list of effect tag strings, the type of the entry nodes' tags port.
 */
using System;
using System.Collections.Generic;

namespace TouhouCardEngine
{
    /// <summary>
    /// 效果标签的集合。
    /// </summary>
    [Serializable]
    public class EffectTagCollection : List<string>
    {
        public EffectTagCollection()
        {
        }
    }
}
