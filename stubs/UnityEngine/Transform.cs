// Stand-in for Unity's UnityEngine.Transform and RectTransform: a full TRS hierarchy (RectTransform anchors are not modelled; sizeDelta is the rect size).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 m_pos;
        [SerializeField] Quaternion m_rot = Quaternion.identity;
        [SerializeField] Vector3 m_scale = Vector3.one;
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => m_pos; set => m_pos = value; }
        public Quaternion localRotation { get => m_rot; set => m_rot = value; }
        public Vector3 localScale { get => m_scale; set => m_scale = value; }
        public Vector3 position
        {
            get => m_parent is null ? m_pos : m_parent.TransformPoint(m_pos);
            set => m_pos = m_parent is null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent is null ? m_rot : m_parent.rotation * m_rot;
            set => m_rot = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 lossyScale => m_parent is null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale);
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = m_pos + m_rot * Vector3.Scale(m_scale, p);
            return m_parent is null ? v : m_parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent is not null) p = m_parent.InverseTransformPoint(p);
            return Vector3.Scale(Quaternion.Inverse(m_rot) * (p - m_pos), Inv(m_scale));
        }
        static Vector3 Inv(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

        public Transform parent => m_parent;
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is not null && p.m_destroyed) p = null;
            if (ReferenceEquals(p, m_parent)) return;
            for (var a = p; a is not null; a = a.m_parent) if (a == this) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            var scene = gameObject.Scn;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            if (p is null) gameObject.m_scene = scene; else p.m_children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                m_scale = p is null ? ws : Vector3.Scale(ws, Inv(p.lossyScale));
            }
            Host.Refresh(gameObject);
        }

        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        /// <summary>
        /// Iterates a copy of the child list, so reparenting children inside a foreach still visits
        /// each original child once; Unity's enumerator reads children live by index, so such a
        /// loop can skip some.
        /// </summary>
        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        internal void ReplaceBy(Transform t)
        {
            t.gameObject = gameObject;
            t.m_pos = m_pos; t.m_rot = m_rot; t.m_scale = m_scale;
            t.m_parent = m_parent;
            if (m_parent is not null) m_parent.m_children[m_parent.m_children.IndexOf(this)] = t;
            t.m_children = m_children;
            foreach (var c in m_children) c.m_parent = t;
            gameObject.m_comps[0] = t;
            m_destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_size;

        internal RectTransform() { }

        public Vector2 pivot { get => m_pivot; set => m_pivot = value; }
        public Vector2 sizeDelta { get => m_size; set => m_size = value; }
        public Rect rect => new Rect(-m_pivot.x * m_size.x, -m_pivot.y * m_size.y, m_size.x, m_size.y);
    }
}
