// Stand-in for UnityEngine (Unity 4 engine API): the player loop the host drives (frames, messages, coroutines, destroys, scene loads, input).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Animator> s_animators = new List<Animator>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> s_timedDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> s_javaMessages = new List<Action>();
        static readonly List<KeyValuePair<string, AsyncOperation>> s_asyncLoads = new List<KeyValuePair<string, AsyncOperation>>();
        static readonly List<string> s_loads = new List<string>();
        static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
        static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

        // Application.Quit() 被调用过
        public static bool QuitRequested { get; set; }

        // 按键在下一帧按下, 再下一帧松开
        public static void PressKey(KeyCode key) { s_pressed.Add(key); }

        // 按 Unity 的顺序运行一帧
        public static void Frame(float deltaTime)
        {
            Time.s_unscaledDeltaTime = deltaTime;
            Time.s_unscaledTime += deltaTime;
            Time.s_deltaTime = deltaTime * Time.timeScale;
            Time.s_time += Time.s_deltaTime;
            Time.s_frameCount++;

            Input.s_prevHeld = Input.s_held;
            Input.s_held = new HashSet<KeyCode>(s_pressed);
            s_pressed.Clear();

            Action[] messages = s_javaMessages.ToArray();
            s_javaMessages.Clear();
            foreach (Action a in messages) a();

            var loads = s_asyncLoads.ToArray();
            s_asyncLoads.Clear();
            foreach (var load in loads)
            {
                LoadScene(load.Key);
                load.Value.m_isDone = true;
            }

            s_behaviours.RemoveAll(b => b.m_destroyed);
            MonoBehaviour[] behaviours = s_behaviours.ToArray();
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.m_started || !Ticks(b)) continue;
                b.m_started = true;
                SendMessage(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours)
                if (b.m_started && Ticks(b)) SendMessage(b, "Update");

            RunCoroutines(false);

            s_animators.RemoveAll(a => a.m_destroyed);
            foreach (Animator a in s_animators.ToArray())
                if (a.m_enabled && a.m_gameObject.Live) a.Update(Time.deltaTime);

            foreach (MonoBehaviour b in behaviours)
                if (b.m_started && Ticks(b)) SendMessage(b, "LateUpdate");

            RunCoroutines(true);

            ProcessDestroys();

            string[] levels = s_loads.ToArray();
            s_loads.Clear();
            foreach (string level in levels) LoadScene(level);
        }

        static bool Ticks(MonoBehaviour b)
        {
            return !b.m_destroyed && b.m_enabled && b.m_awoken && b.m_gameObject.Live;
        }

        // ---- 场景物体 ----

        internal static void AddRoot(GameObject go)
        {
            if (!go.m_asset && !s_roots.Contains(go)) s_roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) { s_roots.Remove(go); }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour) s_behaviours.Add((MonoBehaviour)c);
            else if (c is Animator) s_animators.Add((Animator)c);
        }

        // 深度优先遍历激活的场景物体
        internal static IEnumerable<GameObject> ActiveSceneObjects()
        {
            var stack = new Stack<Transform>();
            for (int i = s_roots.Count - 1; i >= 0; i--) stack.Push(s_roots[i].transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                GameObject go = t.gameObject;
                if (go.m_destroyed || !go.m_activeSelf) continue;
                yield return go;
                for (int i = t.m_children.Count - 1; i >= 0; i--) stack.Push(t.m_children[i]);
            }
        }

        // ---- 消息 ----

        static MethodInfo FindMessage(Type type, string name)
        {
            var key = (type, name);
            MethodInfo m;
            if (s_messages.TryGetValue(key, out m)) return m;
            // 取最派生的声明 (虚方法调用时自然走到重写)
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            s_messages[key] = m;
            return m;
        }

        internal static void SendMessage(MonoBehaviour target, string name)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m != null) Invoke(m, target, null);
        }

        static void Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // Java 端的 UnitySendMessage: 下一帧调用该物体各组件上的同名方法
        internal static void QueueJavaMessage(string objectName, string method, string arg)
        {
            s_javaMessages.Add(() =>
            {
                GameObject go = GameObject.Find(objectName);
                if (go == null)
                {
                    Debug.LogWarning("UnitySendMessage: object " + objectName + " not found");
                    return;
                }
                foreach (Component c in go.m_components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.m_destroyed) continue;
                    MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(string) }, null);
                    if (m != null) Invoke(m, c, new object[] { arg });
                }
            });
        }

        // ---- 协程 ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (owner.m_destroyed || owner.m_gameObject == null || !owner.m_gameObject.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            owner.m_coroutines.Add(co);
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.m_routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || co.m_done)
            {
                co.m_done = true;
                co.m_owner.m_coroutines.Remove(co);
                return;
            }
            object y = co.m_routine.Current;
            co.m_wait = y;
            co.m_yieldFrame = Time.frameCount;
            co.m_endOfFrame = y is WaitForEndOfFrame;
            if (y is WaitForSeconds) co.m_until = Time.time + ((WaitForSeconds)y).m_seconds;
        }

        static bool Ready(Coroutine co)
        {
            object w = co.m_wait;
            if (w is WaitForSeconds) return Time.time >= co.m_until;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is WWW) return ((WWW)w).isDone;
            if (w is Coroutine) return ((Coroutine)w).m_done;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done || co.m_endOfFrame != endOfFrame) continue;
                MonoBehaviour owner = co.m_owner;
                if (owner.m_destroyed || !owner.m_gameObject.Live)
                {
                    co.m_done = true;
                    owner.m_coroutines.Remove(co);
                    continue;
                }
                if (!endOfFrame && co.m_yieldFrame == Time.frameCount) continue;
                if (Ready(co)) Step(co);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        // ---- 销毁 ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj == null) return;
            if (delay > 0f) s_timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            else s_destroyQueue.Add(obj);
        }

        static void ProcessDestroys()
        {
            for (int i = s_timedDestroys.Count - 1; i >= 0; i--)
            {
                if (Time.time < s_timedDestroys[i].Value) continue;
                s_destroyQueue.Add(s_timedDestroys[i].Key);
                s_timedDestroys.RemoveAt(i);
            }
            while (s_destroyQueue.Count > 0)
            {
                Object[] batch = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.m_destroyed) return;
            GameObject go = o as GameObject;
            if (go != null)
            {
                DestroyTree(go, go.Live);
                Transform t = go.transform;
                if (t.m_parent != null) t.m_parent.m_children.Remove(t);
                else RemoveRoot(go);
                return;
            }
            Component c = o as Component;
            if (c is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
                return;
            }
            if (c != null && c.m_gameObject != null)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) Retire(mb, c.m_gameObject.Live);
                c.m_destroyed = true;
                c.m_gameObject.m_components.Remove(c);
                return;
            }
            o.m_destroyed = true;
        }

        // 停止协程, OnDisable / OnDestroy
        static void Retire(MonoBehaviour mb, bool live)
        {
            mb.StopAllCoroutines();
            if (live && mb.m_enabled && mb.m_awoken) SendMessage(mb, "OnDisable");
            if (mb.m_awoken) SendMessage(mb, "OnDestroy");
        }

        static void DestroyTree(GameObject go, bool live)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_destroyed) Retire(mb, live);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                if (!child.gameObject.m_destroyed) DestroyTree(child.gameObject, live && child.gameObject.m_activeSelf);
            foreach (Component c in go.m_components) c.m_destroyed = true;
            go.m_destroyed = true;
        }

        // ---- 场景切换 ----

        internal static void RequestLoad(string name, AsyncOperation op)
        {
            if (op != null) s_asyncLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            else s_loads.Add(name);
        }

        // 销毁上一场景的非常驻物体; 新场景没有内容
        static void LoadScene(string name)
        {
            foreach (GameObject root in s_roots.ToArray())
                if (!root.m_dontDestroy && !root.m_destroyed) DestroyNow(root);
            Application.s_loadedLevelName = name;
        }
    }
}
