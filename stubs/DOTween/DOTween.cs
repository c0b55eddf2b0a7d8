// Stand-in for DOTween (DG.Tweening tween engine): position and scale tweens on transforms, played frame by frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal Component target;
        internal float duration;
        internal TweenCallback onComplete;
        internal bool killed;

        float m_elapsed;
        bool m_started;

        internal abstract void Startup();
        internal abstract void Apply(float eased);

        // 受 timeScale 影响; 默认缓动 OutQuad
        internal void Step(float dt)
        {
            if (target == null)
            {
                killed = true;
                return;
            }
            if (!m_started)
            {
                m_started = true;
                Startup();
            }
            m_elapsed += dt;
            float t = duration > 0f ? Mathf.Clamp01(m_elapsed / duration) : 1f;
            Apply(-t * (t - 2f));
            if (t >= 1f) Complete();
        }

        void Complete()
        {
            killed = true;
            if (onComplete == null) return;
            try
            {
                onComplete();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Vector3> m_getter;
        readonly Action<Vector3> m_setter;
        readonly Vector3 m_to;
        readonly bool m_snapping;
        Vector3 m_from;

        internal Tweener(Component target, Func<Vector3> getter, Action<Vector3> setter, Vector3 to, float duration, bool snapping)
        {
            this.target = target;
            this.duration = duration;
            m_getter = getter;
            m_setter = setter;
            m_to = to;
            m_snapping = snapping;
        }

        internal override void Startup()
        {
            m_from = m_getter();
        }

        internal override void Apply(float eased)
        {
            Vector3 v = m_from + (m_to - m_from) * eased;
            if (m_snapping) v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
            m_setter(v);
        }
    }

    public class TweenParams
    {
        internal TweenCallback onComplete;

        public TweenParams OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Tweener t = new Tweener(target, () => target.position, v => target.position = v, endValue, duration, snapping);
            DOTweenComponent.Add(t);
            return t;
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Tweener t = new Tweener(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, false);
            DOTweenComponent.Add(t);
            return t;
        }

        // 去掉该目标的补间, 不触发回调
        public static int DOKill(this Component target)
        {
            return DOTweenComponent.Kill(target);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween
        {
            t.onComplete = tweenParams.onComplete;
            return t;
        }
    }

    // 隐藏的常驻驱动物体, 每帧推进所有补间
    sealed class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent s_instance;
        static readonly List<Tween> s_tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<DOTweenComponent>();
            }
            s_tweens.Add(t);
        }

        internal static int Kill(Component target)
        {
            int n = 0;
            foreach (Tween t in s_tweens.ToArray())
            {
                if (t.killed || !ReferenceEquals(t.target, target)) continue;
                t.killed = true;
                n++;
            }
            s_tweens.RemoveAll(t => t.killed);
            return n;
        }

        void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in s_tweens.ToArray())
                if (!t.killed) t.Step(dt);
            s_tweens.RemoveAll(t => t.killed);
        }
    }
}
