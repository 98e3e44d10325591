/*
 * Tree of named buff references used to build nested option lists: toOptionData mirrors the tree
 * as RecursiveOptionData, and the two static methods convert between a stored reference and the
 * index path that selects it in that tree.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using BJSYGameCore.UI;
using BJSYGameCore;
using TouhouCardEngine;

namespace UI
{
    [Serializable]
    public class BuffReferenceRecursion
    {
        public string name;
        public BuffReference value;
        /// <summary>
        /// Null at a leaf; toOptionData and both lookups treat null children as having no subtree.
        /// </summary>
        public List<UI.BuffReferenceRecursion> children;

        public BuffReferenceRecursion(string name = null, BuffReference value = null, List<BuffReferenceRecursion> children = null)
        {
            this.name = name;
            this.value = value;
            this.children = children;
        }

        public RecursiveOptionData toOptionData()
        {
            return new RecursiveOptionData(null)
            {
                text = this.name,
                children = children != null ? children.Select(c => c.toOptionData()).ToList() : null
            };
        }

        /// <summary>
        /// Each level is scanned for a direct match before any child is searched, so if
        /// recursion[0].children[0] and recursion[2] both match, the result is {2}. Otherwise the
        /// path from the first matching subtree is returned, e.g. {1, 2} for
        /// recursion[1].children[2], or null if nothing matches.
        /// </summary>
        public static int[] getIndexesByValue(List<BuffReferenceRecursion> recursion, DefineReference defineRef)
        {
            if (recursion is null)
            {
                return null;
            }
            var index = recursion.FindIndex(r => r.value == defineRef);
            if (index >= 0)
            {
                return new[] { index };
            }
            for (var i=0; i<recursion.Count; i++)
            {
                var indexes = getIndexesByValue(recursion[i].children, defineRef);
                if (indexes != null)
                {
                    return indexes.Prepend(i).ToArray();
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the path one level at a time. An out-of-range index makes ElementAtOrDefault give
        /// null and the result null, and a path that ends at an inner node returns that node's own
        /// value.
        /// </summary>
        public static DefineReference getValueByIndexes(IEnumerable<BuffReferenceRecursion> recursion, int[] indexes)
        {
            if (recursion is null || indexes is null || indexes.Length == 0)
            {
                return null;
            }
            var index = indexes[0];
            var data = recursion.ElementAtOrDefault(index);
            if (data is null)
            {
                return null;
            }
            else if (indexes.Length <= 1)
            {
                return data.value;
            }
            else
            {
                return getValueByIndexes(data.children, indexes.Skip(1).ToArray());
            }
        }
    }
}
