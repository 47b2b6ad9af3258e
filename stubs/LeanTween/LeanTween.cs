// Stand-in for the LeanTween tween library: tweens advanced each frame by a behaviour of its own,
// with delays, repeats, cancelling, eases and completion callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only four ease kinds exist in this stub, while the LeanTween library's LeanTweenType has many
/// more, such as easeInQuad and easeInOutSine.
/// </summary>
public enum LeanTweenType { notUsed, linear, easeOutBack, easeOutElastic }

public class LTDescr
{
    internal GameObject target;
    internal float from, to, time, delay, passed;
    internal int repeat;
    internal bool begun;
    internal Action begin;
    internal Action<float> apply;
    Action<float> onUpdate;
    Action<float, object> onUpdateObject;
    object onUpdateParam;
    Action onComplete;
    LeanTweenType ease = LeanTweenType.linear;

    public LTDescr setOnUpdate(Action<float> f) { onUpdate = f; return this; }
    public LTDescr setOnUpdateObject(Action<float, object> f) { onUpdateObject = f; return this; }
    public LTDescr setOnUpdateParam(object p) { onUpdateParam = p; return this; }
    public LTDescr setDelay(float d) { delay = d; return this; }
    public LTDescr setEase(LeanTweenType e) { ease = e; return this; }
    public LTDescr setOnComplete(Action f) { onComplete = f; return this; }
    public LTDescr setRepeat(int r) { repeat = r; return this; }

    public void cancel(GameObject gameObject) { LeanTween.cancel(gameObject); }

    static float Ease(LeanTweenType e, float t)
    {
        switch (e)
        {
            case LeanTweenType.easeOutBack:
                const float s = 1.70158f;
                t -= 1;
                return t * t * ((s + 1) * t + s) + 1;
            case LeanTweenType.easeOutElastic:
                if (t <= 0 || t >= 1) return t;
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * (2 * Math.PI) / 0.3) + 1);
            default:
                return t;
        }
    }

    /// <summary>Advances the tween; false once it has ended.</summary>
    internal bool Tick(float dt)
    {
        if (!target) return false;
        if (delay > 0) { delay -= dt; if (delay > 0) return true; dt = -delay; }
        if (!begun) { begun = true; if (begin != null) begin(); }
        passed += dt;
        float t = time <= 0 ? 1 : Mathf.Clamp01(passed / time);
        float v = from + (to - from) * Ease(ease, t);
        if (apply != null) apply(v);
        if (onUpdate != null) onUpdate(v);
        if (onUpdateObject != null) onUpdateObject(v, onUpdateParam);
        if (t < 1) return true;
        if (repeat < 0 || repeat > 1)
        {
            if (repeat > 1) repeat--;
            passed = 0;
            return true;
        }
        if (onComplete != null) onComplete();
        return false;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static Runner runner;

    class Runner : MonoBehaviour
    {
        void Update()
        {
            foreach (var d in tweens.ToArray())
                if (tweens.Contains(d) && !d.Tick(Time.deltaTime)) tweens.Remove(d);
        }
    }

    static LTDescr Add(GameObject go, float from, float to, float time)
    {
        if (!runner) runner = new GameObject("~LeanTween").AddComponent<Runner>();
        var d = new LTDescr { target = go, from = from, to = to, time = time };
        tweens.Add(d);
        return d;
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time) { return Add(gameObject, from, to, time); }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        var d = Add(canvasGroup.gameObject, 0, to, time);
        d.begin = () => d.from = canvasGroup.alpha;
        d.apply = v => canvasGroup.alpha = v;
        return d;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var d = Add(gameObject, 0, 1, time);
        var start = Vector3.zero;
        d.begin = () => start = gameObject.transform.position;
        d.apply = v => gameObject.transform.position = Vector3.Lerp(start, to, v);
        return d;
    }

    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        var d = Add(gameObject, 0, add, time);
        float done = 0;
        d.begin = () => done = 0;
        d.apply = v =>
        {
            gameObject.transform.localRotation = gameObject.transform.localRotation * Quaternion.AngleAxis(v - done, axis);
            done = v;
        };
        return d;
    }

    public static void cancel(GameObject gameObject) { tweens.RemoveAll(d => d.target == gameObject); }
}
