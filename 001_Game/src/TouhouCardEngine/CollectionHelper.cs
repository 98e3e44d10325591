/*
 * Provides a multiset subset test over object sequences.
 */
using System.Collections.Generic;
using System.Linq;

namespace TouhouCardEngine
{
    public static class CollectionHelper
    {
        /// <summary>
        /// 子集中的每个元素都能对应集合中不同的一个相等元素，重复的元素要在集合中出现同样多次
        /// </summary>
        public static bool isSubset(this IEnumerable<object> set, IEnumerable<object> subset)
        {
            var rest = set.ToList();
            foreach (var item in subset)
            {
                // Matches with object.Equals and consumes the first match, so {1,1,2} contains
                // {1,1} but not {1,1,1}; an empty subset always passes.
                var index = rest.FindIndex(e => Equals(e, item));
                if (index < 0)
                    return false;
                rest.RemoveAt(index);
            }
            return true;
        }
    }
}
