// Stand-in for the LeanTween tweening library: values move from their start to their target over frames on the engine's frame loop.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { notUsed, linear, easeInOutSine, once, clamp, pingPong }

public class LTDescr
{
    static int lastId;
    public readonly int id = ++lastId;
    internal GameObject owner;
    internal float time, delay, elapsed;
    internal Action begin;
    internal Action<float> apply;
    internal LeanTweenType ease = LeanTweenType.linear, loop = LeanTweenType.once;
    internal bool cancelled, started;
    Action onComplete;
    Action<float> onUpdate;
    internal float from, to;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setEaseInOutSine() => setEase(LeanTweenType.easeInOutSine);
    public LTDescr setLoopType(LeanTweenType loopType) { loop = loopType == LeanTweenType.once || loopType == LeanTweenType.pingPong ? loopType : LeanTweenType.clamp; return this; }
    public LTDescr setLoopPingPong() => setLoopType(LeanTweenType.pingPong);
    public LTDescr setDelay(float seconds) { delay = seconds; return this; }
    public LTDescr setOnComplete(Action action) { onComplete = action; return this; }
    public LTDescr setOnUpdate(Action<float> action) { onUpdate = action; return this; }

    float Eased(float t) => ease == LeanTweenType.easeInOutSine ? -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f : t;

    // One frame of the tween; false once it is over.
    internal bool Tick()
    {
        if (cancelled || (!ReferenceEquals(owner, null) && owner == null)) return false;
        float dt = Time.deltaTime;
        if (delay > 0f) { delay -= dt; if (delay > 0f) return true; dt = -delay; delay = 0f; }
        if (!started) { started = true; begin?.Invoke(); }
        elapsed += dt;
        float t = time <= 0f ? 1f : elapsed / time;
        bool done = false;
        if (loop == LeanTweenType.once) { if (t >= 1f) { t = 1f; done = true; } }
        else if (loop == LeanTweenType.pingPong) { t %= 2f; if (t > 1f) t = 2f - t; }
        else t %= 1f;
        float e = Eased(t);
        apply?.Invoke(e);
        onUpdate?.Invoke(Mathf.LerpUnclamped(from, to, e));
        if (done) onComplete?.Invoke();
        return !done;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> running = new List<LTDescr>();
    static LeanTween() { EngineLoop.OnReset += running.Clear; }

    static LTDescr Start(GameObject owner, float time, Action begin, Action<float> apply, float from = 0f, float to = 1f)
    {
        var d = new LTDescr { owner = owner, time = time, begin = begin, apply = apply, from = from, to = to };
        running.Add(d);
        FrameRunner.Every(() => { bool go = d.Tick(); if (!go) running.Remove(d); return go; });
        return d;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var tr = gameObject.transform; Vector3 from = default;
        return Start(gameObject, time, () => from = tr.position, e => tr.position = Vector3.LerpUnclamped(from, to, e));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var tr = gameObject.transform; Vector3 from = default;
        return Start(gameObject, time, () => from = tr.localScale, e => tr.localScale = Vector3.LerpUnclamped(from, to, e));
    }

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        var tr = gameObject.transform; Vector3 from = default;
        return Start(gameObject, time, () => from = tr.eulerAngles, e => tr.eulerAngles = Vector3.LerpUnclamped(from, to, e));
    }

    static LTDescr TweenColor<T>(RectTransform rect, Func<Color, Color> target, float time) where T : Graphic
    {
        var graphics = rect.GetComponents<T>();
        var from = new Color[graphics.Length];
        return Start(rect.gameObject, time, () => { for (int i = 0; i < graphics.Length; i++) from[i] = graphics[i].color; },
            e => { for (int i = 0; i < graphics.Length; i++) graphics[i].color = Color.LerpUnclamped(from[i], target(from[i]), e); });
    }

    public static LTDescr alpha(RectTransform rectTrans, float to, float time) => TweenColor<Graphic>(rectTrans, c => new Color(c.r, c.g, c.b, to), time);
    public static LTDescr alphaText(RectTransform rectTransform, float to, float time) => TweenColor<Text>(rectTransform, c => new Color(c.r, c.g, c.b, to), time);
    public static LTDescr color(RectTransform rectTrans, Color to, float time) => TweenColor<Graphic>(rectTrans, c => to, time);

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        float from = 0f;
        return Start(canvasGroup.gameObject, time, () => from = canvasGroup.alpha, e => canvasGroup.alpha = Mathf.LerpUnclamped(from, to, e));
    }

    public static LTDescr value(float from, float to, float time) => Start(null, time, null, null, from, to);
    public static LTDescr value(GameObject gameObject, float from, float to, float time) => Start(gameObject, time, null, null, from, to);
    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) =>
        Start(gameObject, time, null, null, from, to).setOnUpdate(callOnUpdate);

    public static void cancel(GameObject gameObject)
    {
        foreach (var d in running.ToArray()) if (!ReferenceEquals(d.owner, null) && d.owner == gameObject) { d.cancelled = true; running.Remove(d); }
    }

    public static void cancel(int uniqueId)
    {
        foreach (var d in running.ToArray()) if (d.id == uniqueId) { d.cancelled = true; running.Remove(d); }
    }
}
