/*
 * Lays out children in reverse order. After the base class gathers rectChildren, reversing that
 * list makes the horizontal pass place the last child first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [AddComponentMenu("Layout/Reversed Horizontal Layout Group", 150)]
    public class ReversedHorizontalLayoutGroup : HorizontalLayoutGroup
    {
        protected ReversedHorizontalLayoutGroup() { }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            rectChildren.Reverse();
        }
    }
}
