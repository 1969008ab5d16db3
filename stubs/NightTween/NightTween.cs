// Stand-in for the NightTween tween library (outside code): a small working replacement with the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum NTPropType
{
    transformPosition, transformLocalPosition, transformEulerAngles, transformLocalScale, transformRotation,
    rectTransformAnchoredPosition, rectTransformScale, spriteRendererColor
}

public static class NightTween
{
    // Linear first: a field left at its default eases linearly.
    public enum EaseType { Linear, BackEaseIn, BackEaseOut }

    // A new GameObject runs the tween on target: destroying it stops the tween; it destroys itself when done.
    public static GameObject Create(GameObject target, float seconds, NightTweenParams p)
    {
        GameObject go = new GameObject("NightTween");
        NightTweenRunner runner = go.AddComponent<NightTweenRunner>();
        runner.target = target;
        runner.duration = seconds;
        runner.p = p;
        return go;
    }

    internal static float Evaluate(EaseType ease, float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case EaseType.BackEaseIn: return t * t * ((s + 1) * t - s);
            case EaseType.BackEaseOut: t -= 1; return t * t * ((s + 1) * t + s) + 1;
            default: return t;
        }
    }
}

public class NightTweenParams
{
    internal readonly List<KeyValuePair<NTPropType, object>> props = new List<KeyValuePair<NTPropType, object>>();
    internal float delay;
    internal NightTween.EaseType ease;
    internal Action<object[]> onStart, onFinishWithParameters;
    internal object[] onStartParams, onFinishParams;
    internal Action onUpdate, onFinish;

    public NightTweenParams Property(NTPropType type, object value) { props.Add(new KeyValuePair<NTPropType, object>(type, value)); return this; }
    public NightTweenParams Delay(float seconds) { delay = seconds; return this; }
    public NightTweenParams Ease(NightTween.EaseType type) { ease = type; return this; }
    public NightTweenParams OnStart(Action<object[]> callback, object[] parameters) { onStart = callback; onStartParams = parameters; return this; }
    public NightTweenParams OnUpdate(Action callback) { onUpdate = callback; return this; }
    public NightTweenParams OnFinish(Action callback) { onFinish = callback; return this; }
    public NightTweenParams OnFinishWithParameters(Action<object[]> callback, object[] parameters) { onFinishWithParameters = callback; onFinishParams = parameters; return this; }
}

// The runner on the tween's own GameObject: frame by frame, from the values at the start (after the delay) to the given ones.
internal class NightTweenRunner : MonoBehaviour
{
    internal GameObject target;
    internal float duration;
    internal NightTweenParams p;
    float elapsed;
    bool started, done;
    object[] from;

    void Update()
    {
        if (done) return;
        if (target == null) { done = true; Destroy(gameObject); return; }
        elapsed += Time.deltaTime;
        if (elapsed < p.delay) return;
        if (!started)
        {
            started = true;
            from = new object[p.props.Count];
            for (int i = 0; i < from.Length; i++) from[i] = Get(p.props[i].Key);
            if (p.onStart != null) p.onStart(p.onStartParams);
        }
        float run = elapsed - p.delay;
        bool end = run >= duration - 1e-4f;
        float e = end ? 1 : NightTween.Evaluate(p.ease, run / duration);
        for (int i = 0; i < from.Length; i++)
            Set(p.props[i].Key, end ? p.props[i].Value : Lerp(p.props[i].Key, from[i], p.props[i].Value, e));
        if (p.onUpdate != null) p.onUpdate();
        if (!end) return;
        done = true;
        Destroy(gameObject);
        if (p.onFinish != null) p.onFinish();
        if (p.onFinishWithParameters != null) p.onFinishWithParameters(p.onFinishParams);
    }

    object Get(NTPropType type)
    {
        Transform t = target.transform;
        switch (type)
        {
            case NTPropType.transformPosition: return t.position;
            case NTPropType.transformLocalPosition: return t.localPosition;
            case NTPropType.transformEulerAngles: return t.eulerAngles;
            case NTPropType.transformLocalScale: return t.localScale;
            case NTPropType.transformRotation: return t.rotation;
            case NTPropType.rectTransformAnchoredPosition: return target.GetComponent<RectTransform>().anchoredPosition;
            case NTPropType.rectTransformScale: return target.GetComponent<RectTransform>().localScale;
            default: return target.GetComponent<SpriteRenderer>().color;
        }
    }

    void Set(NTPropType type, object v)
    {
        Transform t = target.transform;
        switch (type)
        {
            case NTPropType.transformPosition: t.position = V3(v); break;
            case NTPropType.transformLocalPosition: t.localPosition = V3(v); break;
            case NTPropType.transformEulerAngles: t.eulerAngles = V3(v); break;
            case NTPropType.transformLocalScale: t.localScale = V3(v); break;
            case NTPropType.transformRotation: t.rotation = (Quaternion)v; break;
            case NTPropType.rectTransformAnchoredPosition: target.GetComponent<RectTransform>().anchoredPosition = V3(v); break;
            case NTPropType.rectTransformScale: target.GetComponent<RectTransform>().localScale = V3(v); break;
            default: target.GetComponent<SpriteRenderer>().color = (Color)v; break;
        }
    }

    // Unclamped interpolation (the Back eases overshoot); angles go the short way round.
    static object Lerp(NTPropType type, object a, object b, float e)
    {
        if (type == NTPropType.transformRotation)
        {
            Quaternion q0 = (Quaternion)a, q1 = (Quaternion)b;
            if (q0.x * q1.x + q0.y * q1.y + q0.z * q1.z + q0.w * q1.w < 0) q1 = new Quaternion(-q1.x, -q1.y, -q1.z, -q1.w);
            float x = L(q0.x, q1.x, e), y = L(q0.y, q1.y, e), z = L(q0.z, q1.z, e), w = L(q0.w, q1.w, e);
            float n = Mathf.Sqrt(x * x + y * y + z * z + w * w);
            return n > 0 ? new Quaternion(x / n, y / n, z / n, w / n) : q1;
        }
        if (type == NTPropType.spriteRendererColor)
        {
            Color c0 = (Color)a, c1 = (Color)b;
            return new Color(L(c0.r, c1.r, e), L(c0.g, c1.g, e), L(c0.b, c1.b, e), L(c0.a, c1.a, e));
        }
        Vector3 v0 = V3(a), v1 = V3(b);
        if (type == NTPropType.transformEulerAngles)
            return new Vector3(v0.x + Turn(v0.x, v1.x) * e, v0.y + Turn(v0.y, v1.y) * e, v0.z + Turn(v0.z, v1.z) * e);
        return new Vector3(L(v0.x, v1.x, e), L(v0.y, v1.y, e), L(v0.z, v1.z, e));
    }

    static float L(float a, float b, float e) { return a + (b - a) * e; }

    static float Turn(float a, float b) { float d = (b - a) % 360f; if (d > 180f) d -= 360f; else if (d < -180f) d += 360f; return d; }

    // Callers pass Vector2 or Vector3 for the vector properties.
    static Vector3 V3(object v) { return v is Vector2 ? (Vector3)(Vector2)v : (Vector3)v; }
}
