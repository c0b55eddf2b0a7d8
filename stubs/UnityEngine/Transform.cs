// Stand-in for UnityEngine (Unity 4 engine API): Transform hierarchy and local/world TRS maths.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { m_localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = m_localRotation * Vector3.Scale(m_localScale, p) + m_localPosition;
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = m_parent == null ? p : m_parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_localRotation) * (inParent - m_localPosition);
            return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        }

        public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self) m_localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1E-10f) rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        public void LookAt(Transform target) { LookAt(target.position); }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null) t = t.m_parent;
                return t;
            }
        }

        // Unity 4 语义: 改变父节点时保持世界坐标
        public Transform parent
        {
            get { return m_parent; }
            set { SetParentKeepWorld(value); }
        }

        void SetParentKeepWorld(Transform value)
        {
            if (value == m_parent) return;
            for (Transform t = value; t != null; t = t.m_parent)
                if (t == this) return;
            GameObject go = gameObject;
            bool before = go.Live;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;

            if (m_parent != null) m_parent.m_children.Remove(this);
            else Engine.RemoveRoot(go);
            m_parent = value;
            if (value != null) value.m_children.Add(this);
            else Engine.AddRoot(go);

            position = pos;
            rotation = rot;
            if (value != null)
            {
                Vector3 ps = value.lossyScale;
                m_localScale = new Vector3(ps.x == 0f ? m_localScale.x : scale.x / ps.x,
                                           ps.y == 0f ? m_localScale.y : scale.y / ps.y,
                                           ps.z == 0f ? m_localScale.z : scale.z / ps.z);
            }
            else m_localScale = scale;

            bool after = go.Live;
            if (before != after)
            {
                if (after) GameObject.Activate(go); else GameObject.Deactivate(go);
            }
        }

        // 作为子节点挂上, 局部坐标不变
        internal void AttachChild(Transform child)
        {
            child.m_parent = this;
            m_children.Add(child);
        }

        public int childCount { get { return m_children.Count; } }

        public Transform GetChild(int index)
        {
            // 占位物体: 预制体本该有的子节点按需生成
            if (index >= m_children.Count && index >= 0 && gameObject.IsPlaceholderTree)
                while (m_children.Count <= index) NewPlaceholderChild("GameObject");
            return m_children[index];
        }

        Transform NewPlaceholderChild(string name)
        {
            GameObject child = new GameObject(name, false);
            child.m_placeholder = true;
            AttachChild(child.transform);
            return child.transform;
        }

        // 相对路径查找 (包括未激活的子节点)
        public Transform Find(string name)
        {
            Transform t = this;
            bool placeholder = gameObject.IsPlaceholderTree;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.m_children)
                {
                    if (c.gameObject.name == part) { next = c; break; }
                }
                if (next == null)
                {
                    if (!placeholder || t.gameObject.m_complete) return null;
                    // 占位物体: 缺失的节点按需生成
                    next = t.NewPlaceholderChild(part);
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

    }
}
