// Stand-in for UnityEngine (Unity 4 engine API): GameObject, its components and activation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroy;
        internal bool m_asset;          // 资源 (不在场景中, 不会被驱动)
        internal bool m_placeholder;    // 占位资源: 缺失的子节点和组件按需生成
        internal bool m_complete;       // 预制体写明了全部子节点: 不再按名字生成缺失的子节点
        Transform m_transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_transform = new Transform();
            Attach(m_transform, false);
            if (inScene) Engine.AddRoot(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.gameObject.m_activeSelf) return false;
                return true;
            }
        }

        internal bool InScene { get { return !m_destroyed && !m_transform.root.gameObject.m_asset; } }

        // 自身或祖先是占位资源 (或其克隆)
        internal bool IsPlaceholderTree
        {
            get
            {
                if (m_destroyed) return false;
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (t.gameObject.m_placeholder) return true;
                return false;
            }
        }

        internal bool Live { get { return InScene && activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool before = Live;
            m_activeSelf = value;
            bool after = Live;
            if (before == after) return;
            if (after) Activate(this); else Deactivate(this);
        }

        // 子树进入激活状态: Awake (首次) 与 OnEnable
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_destroyed || !go.Live) continue;
                if (!mb.m_awoken)
                {
                    mb.m_awoken = true;
                    Engine.SendMessage(mb, "Awake");
                }
                if (mb.m_enabled && !mb.m_destroyed && go.Live) Engine.SendMessage(mb, "OnEnable");
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf && child.gameObject.Live) Activate(child.gameObject);
        }

        // 子树离开激活状态: OnDisable, 协程停止
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_destroyed) continue;
                mb.StopAllCoroutines();
                if (mb.m_enabled && mb.m_awoken) Engine.SendMessage(mb, "OnDisable");
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf) Deactivate(child.gameObject);
        }

        internal void Attach(Component c, bool wake)
        {
            c.m_gameObject = this;
            m_components.Add(c);
            Engine.Register(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (wake && mb != null && Live)
            {
                mb.m_awoken = true;
                Engine.SendMessage(mb, "Awake");
                if (mb.m_enabled && !mb.m_destroyed && Live) Engine.SendMessage(mb, "OnEnable");
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c, true);
            return c;
        }

        internal Component Find(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            return null;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component c = Find(type);
            // 占位物体: 预制体本该带有的组件按需补上
            if (c == null && !type.IsAbstract && !type.IsInterface && IsPlaceholderTree) c = AddComponent(type);
            return c;
        }

        public T[] GetComponents<T>() where T : Component
        {
            var list = new List<T>();
            foreach (Component c in m_components)
                if (c is T && !c.m_destroyed) list.Add((T)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return transform.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return transform.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return transform.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) where T : Component
        {
            transform.GetComponentsInChildren<T>(includeInactive, result);
        }

        public Collider collider { get { return (Collider)Find(typeof(Collider)); } }
        public Animation animation { get { return (Animation)Find(typeof(Animation)); } }
        public Renderer renderer { get { return (Renderer)Find(typeof(Renderer)); } }

        // 按路径查找激活的场景物体; 以 '/' 开头时须从根开始
        public static GameObject Find(string name)
        {
            bool anchored = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.ActiveSceneObjects())
            {
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.gameObject.name == parts[i])
                {
                    t = t.m_parent;
                    i--;
                }
                if (i < 0 && (!anchored || t == null)) return go;
            }
            // 场景内容没有写出来: 已加载场景里按路径找不到的对象作为空白占位生成
            if (Application.s_loadedLevelName == "") return null;
            GameObject root = new GameObject(parts[0]);
            root.m_placeholder = true;
            return parts.Length == 1 ? root : root.transform.Find(string.Join("/", parts, 1, parts.Length - 1)).gameObject;
        }
    }
}
