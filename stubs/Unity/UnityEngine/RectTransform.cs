// Stand-in for UnityEngine.RectTransform: anchors, pivot, size and the rect they give inside the parent's rect.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        Rect parentRect
        {
            get
            {
                RectTransform p = _parent as RectTransform;
                return ReferenceEquals(p, null) ? new Rect(0f, 0f, 0f, 0f) : p.rect;
            }
        }
        Vector2 anchorReference
        {
            get
            {
                Rect pr = parentRect;
                Vector2 aMin = pr.min + Vector2.Scale(pr.size, m_AnchorMin);
                Vector2 aMax = pr.min + Vector2.Scale(pr.size, m_AnchorMax);
                return aMin + Vector2.Scale(aMax - aMin, m_Pivot);
            }
        }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { if (m_AnchorMin == value) return; m_AnchorMin = value; changed(); dimensionsChanged(); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { if (m_AnchorMax == value) return; m_AnchorMax = value; changed(); dimensionsChanged(); } }
        public Vector2 pivot { get { return m_Pivot; } set { if (m_Pivot == value) return; m_Pivot = value; changed(); dimensionsChanged(); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { if (m_SizeDelta == value) return; m_SizeDelta = value; changed(); dimensionsChanged(); } }
        public Vector2 anchoredPosition
        {
            get { Vector3 lp = localPosition; return new Vector2(lp.x, lp.y) - anchorReference; }
            set { Vector2 p = value + anchorReference; localPosition = new Vector3(p.x, p.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); Vector3 lp = localPosition; lp.z = value.z; localPosition = lp; }
        }
        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(parentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-Vector2.Scale(m_Pivot, size), size);
            }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 sd = m_SizeDelta;
            sd[i] = size - parentRect.size[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = sd;
        }
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchorValue = end ? 1f : 0f;
            Vector2 aMin = m_AnchorMin, aMax = m_AnchorMax;
            aMin[axis] = anchorValue; aMax[axis] = anchorValue;
            m_AnchorMin = aMin; m_AnchorMax = aMax;
            Vector2 sd = m_SizeDelta; sd[axis] = size; m_SizeDelta = sd;
            Vector2 ap = anchoredPosition;
            ap[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
            anchoredPosition = ap;
        }
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }
        /// <summary>
        /// Empty in this stub, because rect and positions are recomputed from the fields on every
        /// read. Unity's version forces its cached layout data to be recomputed.
        /// </summary>
        public void ForceUpdateRectTransforms() { }

        internal override void copyFrom(Transform other)
        {
            base.copyFrom(other);
            if (other is RectTransform r)
            {
                m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; m_Pivot = r.m_Pivot; m_SizeDelta = r.m_SizeDelta;
            }
        }
        /// <summary>Unity's OnRectTransformDimensionsChange message, to this object and the objects under it.</summary>
        void dimensionsChanged()
        {
            if (ReferenceEquals(gameObject, null)) return;
            Lifecycle.sendToTree(gameObject, "OnRectTransformDimensionsChange");
        }
    }
}
