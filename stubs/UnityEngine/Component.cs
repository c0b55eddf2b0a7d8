// Stand-in for UnityEngine (Unity 4 engine API): Component, Behaviour, colliders, rigidbody and renderers.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }

        public override string name
        {
            get { return m_gameObject == null ? base.name : m_gameObject.name; }
            set { if (m_gameObject == null) base.name = value; else m_gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }

        // 深度优先, 先找自身, 只看激活的物体
        public T GetComponentInChildren<T>() where T : Component
        {
            Transform self = transform;
            T found = null;
            if (ActiveSelfChain(self)) found = FirstInChildren<T>(self);
            // 占位物体: 整棵子树都没有时补在自身上
            if (found == null && m_gameObject.IsPlaceholderTree && !typeof(T).IsAbstract && GetComponentsInChildren<T>(true).Length == 0)
                found = m_gameObject.AddComponent<T>();
            return found;
        }

        static bool ActiveSelfChain(Transform t)
        {
            for (; t != null; t = t.m_parent)
                if (!t.gameObject.m_activeSelf) return false;
            return true;
        }

        static T FirstInChildren<T>(Transform t) where T : Component
        {
            foreach (Component c in t.gameObject.m_components)
                if (c is T && !c.m_destroyed) return (T)c;
            foreach (Transform child in t.m_children)
            {
                if (!child.gameObject.m_activeSelf) continue;
                T found = FirstInChildren<T>(child);
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            var list = new List<T>();
            GetComponentsInChildren<T>(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) where T : Component
        {
            result.Clear();
            Transform self = transform;
            if (includeInactive || ActiveSelfChain(self)) Collect(self, includeInactive, result);
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> result) where T : Component
        {
            foreach (Component c in t.gameObject.m_components)
                if (c is T && !c.m_destroyed) result.Add((T)c);
            foreach (Transform child in t.m_children)
                if (includeInactive || child.gameObject.m_activeSelf) Collect(child, includeInactive, result);
        }

        public Renderer renderer { get { return m_gameObject == null ? null : (Renderer)m_gameObject.Find(typeof(Renderer)); } }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb == null || !mb.m_awoken || m_destroyed || m_gameObject == null || !m_gameObject.Live) return;
                Engine.SendMessage(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        // 世界空间的轴对齐包围盒
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 e = size * 0.5f;
                Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    b.Encapsulate(t.TransformPoint(corner));
                }
                return b;
            }
        }
    }

    public class CharacterController : Collider
    {
    }

    public enum CollisionDetectionMode
    {
        Discrete,
        Continuous,
        ContinuousDynamic
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public CollisionDetectionMode collisionDetectionMode;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material m_material;

        public Material sharedMaterial
        {
            get { return m_material ?? (m_material = new Material()); }
            set { m_material = value; }
        }

        public Material material
        {
            get { return sharedMaterial; }
            set { m_material = value; }
        }

        public Material[] sharedMaterials
        {
            get { return new Material[] { sharedMaterial }; }
            set { m_material = value != null && value.Length > 0 ? value[0] : null; }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
