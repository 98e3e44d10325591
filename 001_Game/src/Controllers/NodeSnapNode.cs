/*
 * Pairs an ActionNodeItem with child nodes, linking items into a tree.
 */
using Cysharp.Threading.Tasks;
using UI;
using UnityEngine;

namespace Controllers
{
    class NodeSnapNode
    {
        public ActionNodeItem item;
        public NodeSnapNode[] children;
        /// <summary>
        /// Leaves children null, not empty, so code walking the tree must check for null before
        /// iterating.
        /// </summary>
        public NodeSnapNode(ActionNodeItem item) : this(item, null)
        {
        }

        public NodeSnapNode(ActionNodeItem item, NodeSnapNode[] children)
        {
            this.item = item;
            this.children = children;
        }
    }
}
