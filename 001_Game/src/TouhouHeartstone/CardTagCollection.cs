/*
 * A serializable list of card tag strings, adding nothing to List<string>.
 */
using System;
using System.Collections.Generic;

namespace TouhouHeartstone
{
    /// <summary>
    /// 卡牌标签的集合。
    /// </summary>
    [Serializable]
    public class CardTagCollection : List<string>
    {
        public CardTagCollection()
        {
        }
    }
}
