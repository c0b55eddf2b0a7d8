// Stand-in for NGUI (Unity UI library): tweens and event delegates.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public void Execute()
    {
        if (mCallback != null) mCallback();
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate del in list.ToArray())
            if (del != null) del.Execute();
    }
}

// 逐帧插值; 和 NGUI 默认一样不受 timeScale 影响
public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        BounceIn,
    }

    public Method method = Method.Linear;
    public float delay = 0f;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    bool mStarted;
    float mDelayLeft;
    float mFactor;
    float mDirection = 1f;

    float amountPerDelta
    {
        get { return mDirection * (duration > 0f ? 1f / duration : 1000f); }
    }

    protected virtual void Start()
    {
        Update();
    }

    protected void Update()
    {
        float delta = Time.unscaledDeltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            return;
        }

        mFactor += amountPerDelta * delta;

        if (duration == 0f || mFactor > 1f || mFactor < 0f)
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    protected void OnDisable()
    {
        mStarted = false;
    }

    public void SetOnFinished(EventDelegate.Callback del)
    {
        onFinished.Clear();
        onFinished.Add(new EventDelegate(del));
    }

    protected void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        if (method == Method.BounceIn)
            val = BounceLogic(val);
        OnUpdate(val, isFinished);
    }

    static float BounceLogic(float val)
    {
        if (val < 0.363636f) val = 7.5685f * val * val;
        else if (val < 0.727272f) val = 7.5625f * (val -= 0.545454f) * val + 0.75f;
        else if (val < 0.90909f) val = 7.5625f * (val -= 0.818181f) * val + 0.9375f;
        else val = 7.5625f * (val -= 0.9545454f) * val + 0.984375f;
        return val;
    }

    public void PlayForward()
    {
        mDirection = 1f;
        enabled = true;
        Update();
    }

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    // 取得或添加组件, 从头开始正向播放
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = NGUIFind.On<T>(go);
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.enabled = true;
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localPosition = from * (1f - factor) + to * factor;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    // 物体上的 UIRect, 否则第一个子控件
    UIRect Target
    {
        get
        {
            UIRect rect = NGUIFind.On<UIRect>(gameObject);
            if (rect == null)
            {
                UIRect[] rects = GetComponentsInChildren<UIRect>(true);
                if (rects.Length > 0) rect = rects[0];
            }
            return rect;
        }
    }

    float value
    {
        get
        {
            UIRect rect = Target;
            return rect != null ? rect.alpha : 1f;
        }
        set
        {
            UIRect rect = Target;
            if (rect != null) rect.alpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

// 缩放和旋转的关键值在预制体里, 代码只开关它们
public class TweenScale : UITweener
{
    protected override void OnUpdate(float factor, bool isFinished)
    {
    }
}

public class TweenRotation : UITweener
{
    protected override void OnUpdate(float factor, bool isFinished)
    {
    }
}
