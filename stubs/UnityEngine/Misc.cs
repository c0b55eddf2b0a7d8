// Stand-in for UnityEngine (Unity 4 engine API): inert data holders (camera, animation, particles, materials, audio, fog, gizmos, physics).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    public class Camera : Behaviour
    {
        public float depth;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);

        // 第一个激活且启用的场景相机
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.ActiveSceneObjects())
                {
                    Camera c = (Camera)go.Find(typeof(Camera));
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        // 没有渲染: 屏幕坐标与世界坐标相同
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        internal float m_normalizedTime;

        public bool IsName(string name)
        {
            return m_name != null && (name == m_name || name == "Base Layer." + m_name);
        }

        public float normalizedTime { get { return m_normalizedTime; } }
        public bool loop { get { return false; } }
        public float length { get { return 1f; } }
    }

    // 没有动画数据: 每个状态长 1 秒, normalizedTime 随时间推进
    public class Animator : Behaviour
    {
        public float speed = 1f;
        // 片段末尾的动画事件 (预制体带来): "状态:方法,状态:方法"
        public string events;
        internal string m_state;
        internal float m_normalizedTime;

        static string ShortName(string stateName)
        {
            int dot = stateName.LastIndexOf('.');
            return dot < 0 ? stateName : stateName.Substring(dot + 1);
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string s = ShortName(stateName);
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (s != m_state) m_normalizedTime = 0f;
            }
            else m_normalizedTime = normalizedTime;
            m_state = s;
        }

        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_name = m_state;
            info.m_normalizedTime = m_normalizedTime;
            return info;
        }

        public void Update(float deltaTime)
        {
            if (m_state == null) return;
            float before = m_normalizedTime;
            m_normalizedTime += deltaTime * speed;
            if (events == null || before >= 1f || m_normalizedTime < 1f) return;
            // 片段播完: 调用本物体各脚本上的事件方法
            string state = m_state;
            foreach (string pair in events.Split(','))
            {
                string[] parts = pair.Split(':');
                if (parts[0].Trim() != state) continue;
                foreach (Component c in m_gameObject.m_components.ToArray())
                    if (c is MonoBehaviour && !c.m_destroyed) Engine.SendMessage((MonoBehaviour)c, parts[1].Trim());
            }
        }
    }

    public class Animation : Behaviour
    {
        bool m_playing;

        public bool isPlaying { get { return m_playing; } }

        public bool Play()
        {
            m_playing = true;
            return true;
        }

        public void Stop() { m_playing = false; }
    }

    public class ParticleSystem : Component
    {
        bool m_playing;

        public bool isPlaying { get { return m_playing; } }
        public void Play() { m_playing = true; }
        public void Stop() { m_playing = false; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_props = new Dictionary<string, object>();

        public int renderQueue = -1;

        public void SetColor(string propertyName, Color color) { m_props[propertyName] = color; }

        public Color GetColor(string propertyName)
        {
            object v;
            return m_props.TryGetValue(propertyName, out v) && v is Color ? (Color)v : new Color(0f, 0f, 0f, 0f);
        }

        public void SetVector(string propertyName, Vector4 vector) { m_props[propertyName] = vector; }
        public void SetFloat(string propertyName, float value) { m_props[propertyName] = value; }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public struct RaycastHit
    {
        internal Collider m_collider;

        public Collider collider { get { return m_collider; } }
        public Transform transform { get { return m_collider == null ? null : m_collider.transform; } }
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    // 没有物理引擎: 射线什么也碰不到
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        bool m_playing;

        public bool isPlaying { get { return m_playing; } }
        public void Play() { m_playing = clip != null; }
        public void Stop() { m_playing = false; }
        public void Pause() { m_playing = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}

// uGUI 未被使用; 命名空间需要一个类型才会出现在程序集里
namespace UnityEngine.UI
{
    internal static class UINamespace
    {
    }
}
