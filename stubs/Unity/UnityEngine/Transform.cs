// Stand-in for UnityEngine.Transform and RectTransform: the object tree (parent, children, sibling order, Find by path) and local/world position, rotation, scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        // Tree
        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent)) return;
            if (!ReferenceEquals(p, null) && (ReferenceEquals(p, this) || p.IsChildOf(this)))
            {
                Debug.LogError("Cannot set the parent of " + name + " to itself or one of its children.");
                return;
            }
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            var oldScene = root.gameObject._scene;
            detach();
            gameObject._scene = null;
            _parent = p;
            if (!ReferenceEquals(p, null)) p._children.Add(this);
            else gameObject.moveToScene(oldScene ?? SceneManagement.SceneManager.activeSceneData);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = ReferenceEquals(p, null) ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(div(ws.x, ps.x), div(ws.y, ps.y), div(ws.z, ps.z));
            }
            if (wasActive != gameObject.activeInHierarchy) Lifecycle.refreshTree(gameObject);
            Lifecycle.parentChanged(this);
        }
        static float div(float a, float b) { return b == 0f ? 0f : a / b; }
        internal void detach()
        {
            if (!ReferenceEquals(_parent, null)) _parent._children.Remove(this);
            else if (!ReferenceEquals(gameObject, null) && gameObject._scene != null) gameObject._scene.roots.Remove(this.gameObject);
            _parent = null;
        }
        public Transform root
        {
            get { Transform t = this; while (!ReferenceEquals(t._parent, null)) t = t._parent; return t; }
        }
        public int childCount { get { return _children.Count; } }
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= _children.Count) throw new UnityException("Transform child out of bounds");
            return _children[index];
        }
        public int GetSiblingIndex()
        {
            if (!ReferenceEquals(_parent, null)) return _parent._children.IndexOf(this);
            var scene = gameObject._scene;
            return scene == null ? 0 : scene.roots.IndexOf(gameObject);
        }
        public void SetSiblingIndex(int index)
        {
            IList list = ReferenceEquals(_parent, null) ? (IList)gameObject._scene?.roots : _parent._children;
            if (list == null) return;
            object self = ReferenceEquals(_parent, null) ? (object)gameObject : this;
            list.Remove(self);
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, self);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; !ReferenceEquals(t, null); t = t._parent)
                if (ReferenceEquals(t, parent)) return true;
            return false;
        }
        public void DetachChildren()
        {
            foreach (Transform c in _children.ToList()) c.SetParent(null, true);
        }
        public Transform Find(string n)
        {
            if (n == null) return null;
            string[] parts = n.Split('/');
            Transform cur = this;
            foreach (string part in parts)
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in cur._children)
                    if (c.name == part) { next = c; break; }
                if (ReferenceEquals(next, null)) return null;
                cur = next;
            }
            return cur;
        }
        [Obsolete] public Transform FindChild(string n) { return Find(n); }
        /// <summary>
        /// Enumeration walks a copy of the child list, so children added or removed during a
        /// foreach do not change what is visited; Unity's enumerator reads the live children by
        /// index.
        /// </summary>
        public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }

        // Local and world values
        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; changed(); } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; changed(); } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; changed(); } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return ReferenceEquals(_parent, null) ? m_LocalPosition : _parent.TransformPoint(m_LocalPosition); }
            set { localPosition = ReferenceEquals(_parent, null) ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return ReferenceEquals(_parent, null) ? m_LocalRotation : _parent.rotation * m_LocalRotation; }
            set { localRotation = ReferenceEquals(_parent, null) ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { return ReferenceEquals(_parent, null) ? m_LocalScale : Vector3.Scale(_parent.lossyScale, m_LocalScale); }
        }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        /// <summary>
        /// Only the local setters of this transform set the flag; moving a parent leaves its
        /// children's flags as they were here, whereas Unity flags the children too.
        /// </summary>
        public bool hasChanged { get; set; }
        internal virtual void changed() { hasChanged = true; }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return ReferenceEquals(_parent, null) ? inParent : _parent.TransformPoint(inParent);
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = ReferenceEquals(_parent, null) ? p : _parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition);
            return new Vector3(div(v.x, m_LocalScale.x), div(v.y, m_LocalScale.y), div(v.z, m_LocalScale.z));
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
        public Vector3 TransformVector(Vector3 v) { return rotation * Vector3.Scale(lossyScale, v); }
        public Vector3 InverseTransformVector(Vector3 v)
        {
            Vector3 r = Quaternion.Inverse(rotation) * v; Vector3 s = lossyScale;
            return new Vector3(div(r.x, s.x), div(r.y, s.y), div(r.z, s.z));
        }

        internal virtual void copyFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
        }
    }
}
