/*
 * Tracks the free area of a width-by-height space as a list of free rectangles that may overlap.
 * canCut or canCutByNearest picks a free rectangle big enough for a requested size. Cut then
 * subtracts an occupied rectangle from every free rectangle, replacing each one with up to four
 * strips around it. Strips are never merged or pruned, so one free rectangle may lie inside
 * another.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FreespaceFinder
{
    public class Region
    {
        private List<Rect> freeRects;

        public Region(float width, float height)
        {
            // Starts with one free rectangle that covers the whole space from the origin.
            freeRects = new List<Rect>() { new Rect(0, 0, width, height) };
        }

        public bool canCut(float width, float height, out Rect rect)
        {
            // First fit: returns the first free rectangle, in list order, whose width and height
            // are both at least the requested size.
            foreach (var freeRect in freeRects)
            {
                if (ContainsSize(freeRect, width, height))
                {
                    rect = freeRect;
                    return true;
                }
            }

            rect = default(Rect);
            return false;
        }

        public bool canCutByNearest(float width, float height, Vector2 target, out Rect rect)
        {
            return canCutByNearest(width, height, target, target, out rect);
        }

        public bool canCutByNearest(float width, float height, Vector2 target, Vector2 distancePivot, out Rect rect)
        {
            var distance = 0f;
            bool isFindNearest = false;
            rect = default;
            foreach (var freeRect in freeRects)
            {
                if (ContainsSize(freeRect, width, height))
                {
                    // Clamping the target into the free rectangle gives the rectangle's closest
                    // point to it. For example, target (15,5) and rect (0,0,10,10) give (10,5).
                    // Squared distance from the pivot then ranks the rectangles, and the strict <
                    // keeps the earlier one on ties.
                    var pos = new Vector2(Mathf.Clamp(target.x, freeRect.xMin, freeRect.xMax), Mathf.Clamp(target.y, freeRect.yMin, freeRect.yMax));
                    var newDistance = Vector2.SqrMagnitude(pos - distancePivot);
                    if (!isFindNearest || newDistance < distance)
                    {
                        distance = newDistance;
                        rect = freeRect;
                        isFindNearest = true;
                    }
                }
            }
            return isFindNearest;
        }

        public void Cut(Rect cutRect)
        {
            Cut(cutRect.x, cutRect.y, cutRect.width, cutRect.height);
        }

        public void Cut(float cutRectX, float cutRectY, float cutRectWidth, float cutRectHeight)
        {
            // The count is taken before the loop because CutRectNonAlloc appends strips to this
            // same list. Only the original entries are split, and RemoveRange then drops them from
            // the front, leaving just the results.
            var rectLen = freeRects.Count;
            for (var i = 0; i < rectLen; i++)
            {
                var freeRect = freeRects[i];
                CutRectNonAlloc(freeRects, freeRect, cutRectX, cutRectY, cutRectWidth, cutRectHeight);
            }
            freeRects.RemoveRange(0, rectLen);
        }

        public bool ContainsFreeRect(Rect rect)
        {
            foreach (var freeRect in freeRects)
            {
                // Edges are inclusive: true only when rect fits wholly inside a single free
                // rectangle.
                if (freeRect.xMax >= rect.xMax && freeRect.xMin <= rect.xMin && freeRect.yMax >= rect.yMax && freeRect.yMin <= rect.yMin)
                    return true;
            }
            return false;
        }

        public static bool ContainsSize(Rect rect, float width, float height)
        {
            // Compares size only; the rect's position plays no part.
            if (rect.width >= width && rect.height >= height)
                return true;
            return false;
        }

        public static List<Rect> CutRect(Rect rect, Rect cutRect)
        {
            var list = new List<Rect>();
            CutRectNonAlloc(list, rect, cutRect);
            return list;
        }

        public static void CutRectNonAlloc(List<Rect> list, Rect rect, Rect cutRect)
        {
            CutRectNonAlloc(list, rect, cutRect.x, cutRect.y, cutRect.width, cutRect.height);
        }

        /// <summary>
        /// Each strip spans the full height or width of rect, so strips overlap. For example, rect
        /// (0,0,10,10) cut by (3,4,2,2) gives left (0,0,3,10), bottom (0,0,10,4), right (5,0,5,10)
        /// and top (0,6,10,4).
        /// </summary>
        public static void CutRectNonAlloc(List<Rect> list, Rect rect, float cutRectX, float cutRectY, float cutRectWidth, float cutRectHeight)
        {
            var cutRectRight = cutRectX + cutRectWidth;
            var cutRectUp = cutRectY + cutRectHeight;

            var rectX = rect.x;
            var rectY = rect.y;
            var rectWidth = rect.width;
            var rectHeight = rect.height;
            var rectRight = rectX + rectWidth;
            var rectUp = rectY + rectHeight;

            // 如果完全不相交，则原样放入并退出
            if (cutRectX >= rectRight ||
                cutRectY >= rectUp ||
                cutRectRight < rectX ||
                cutRectUp < rectY)
            {
                // Re-adding rect unchanged keeps it alive when Cut removes the original entries.
                list.Add(rect);
                return;
            }

            // 如果被包含，则移除后退出
            if (cutRectX <= rectX &&
                cutRectY <= rectY &&
                cutRectRight >= rectRight &&
                cutRectUp >= rectUp)
            {
                return;
            }

            // 左边的部分
            if (cutRectX > rectX)
                list.Add(new Rect(rectX, rectY, cutRectX - rectX, rectHeight));

            // 下边的部分
            if (cutRectY > rectY)
                list.Add(new Rect(rectX, rectY, rectWidth, cutRectY - rectY));

            // 右边的部分
            if (cutRectRight < rectRight)
                list.Add(new Rect(cutRectX + cutRectWidth, rectY, rectRight - cutRectRight, rectHeight));

            // 上边的部分
            if (cutRectUp < rectUp)
                list.Add(new Rect(rectX, cutRectY + cutRectHeight, rectWidth, rectUp - cutRectUp));
        }
    }
}
