// Stand-in for LeanTween: tweens of position, rotation, scale, UI colour and plain values, run on
// the engine's frame clock by a hidden updater object, with eases, delays, repeats, ping-pong
// loops, unscaled time, update and completion callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    easeOutQuad,
    easeInOutQuad,
    easeInBack,
    easeOutBack,
    easeOutBounce,
    easeOutElastic,
    easeInOutElastic
}

public static class LeanTween
{
    static readonly List<LTDescr> s_Tweens = new List<LTDescr>();
    static LeanTweenUpdater s_Updater;

    // ---- position -----------------------------------------------------------------------

    /// <summary>Moves the object's world position to the target.</summary>
    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(gameObject, time, t => t.position, (t, v) => t.position = v, to);
    }

    /// <summary>Moves a UI element's anchored position to the target.</summary>
    public static LTDescr move(RectTransform rectTransform, Vector3 to, float time)
    {
        return Vector(Owner(rectTransform), time, t => ((RectTransform)t).anchoredPosition3D,
            (t, v) => ((RectTransform)t).anchoredPosition3D = v, to);
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        return Single(gameObject, time, t => t.position.x, (t, x) => { Vector3 p = t.position; p.x = x; t.position = p; }, to);
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        return Single(gameObject, time, t => t.position.y, (t, y) => { Vector3 p = t.position; p.y = y; t.position = p; }, to);
    }

    public static LTDescr moveZ(GameObject gameObject, float to, float time)
    {
        return Single(gameObject, time, t => t.position.z, (t, z) => { Vector3 p = t.position; p.z = z; t.position = p; }, to);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(gameObject, time, t => t.localPosition, (t, v) => t.localPosition = v, to);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        return Single(gameObject, time, t => t.localPosition.x, (t, x) => { Vector3 p = t.localPosition; p.x = x; t.localPosition = p; }, to);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Single(gameObject, time, t => t.localPosition.y, (t, y) => { Vector3 p = t.localPosition; p.y = y; t.localPosition = p; }, to);
    }

    /// <summary>Moves the object's world position along a Catmull-Rom curve through the path's
    /// inner points; the first and last points only shape the ends.</summary>
    public static LTDescr moveSpline(GameObject gameObject, Vector3[] path, float time)
    {
        var spline = new Spline(path);
        return Add(gameObject, time, null, (t, r) => { t.position = spline.At(r); return r; });
    }

    /// <summary>As moveSpline, with the path in the parent's space.</summary>
    public static LTDescr moveSplineLocal(GameObject gameObject, Vector3[] path, float time)
    {
        var spline = new Spline(path);
        return Add(gameObject, time, null, (t, r) => { t.localPosition = spline.At(r); return r; });
    }

    // ---- rotation -----------------------------------------------------------------------

    /// <summary>Turns the local rotation to the given Euler angles, each angle the short way round.</summary>
    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = Vector3.zero, delta = Vector3.zero;
        return Add(gameObject, time,
            t =>
            {
                from = t.localEulerAngles;
                delta = new Vector3(ShortAngle(from.x, to.x), ShortAngle(from.y, to.y), ShortAngle(from.z, to.z));
            },
            (t, r) => { t.localEulerAngles = from + delta * r; return r; });
    }

    /// <summary>Turns the world rotation about z to the given angle, the short way round.</summary>
    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        Vector3 from = Vector3.zero;
        float delta = 0f;
        return Add(gameObject, time,
            t =>
            {
                from = t.rotation.eulerAngles;
                delta = ShortAngle(from.z, to);
            },
            (t, r) =>
            {
                float z = from.z + delta * r;
                t.rotation = Quaternion.Euler(from.x, from.y, z);
                return z;
            });
    }

    /// <summary>Turns a UI element by the given degrees about an axis of its own (local) frame.</summary>
    public static LTDescr rotateAroundLocal(RectTransform rectTransform, Vector3 axis, float add, float time)
    {
        Quaternion from = Quaternion.identity;
        return Add(Owner(rectTransform), time, t => from = t.localRotation,
            (t, r) => { t.localRotation = from * AngleAxis(add * r, axis); return add * r; });
    }

    // ---- scale --------------------------------------------------------------------------

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(gameObject, time, t => t.localScale, (t, v) => t.localScale = v, to);
    }

    public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time)
    {
        return scale(Owner(rectTransform), to, time);
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        return Single(gameObject, time, t => t.localScale.x, (t, x) => { Vector3 s = t.localScale; s.x = x; t.localScale = s; }, to);
    }

    // ---- UI colour ----------------------------------------------------------------------

    /// <summary>Fades the alpha of the UI graphics (images, texts) on the element's object.</summary>
    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        return GraphicsColor(rectTransform, time, (f, r) => new Color(f.r, f.g, f.b, Lerp(f.a, to, r)));
    }

    /// <summary>Changes the colour of the UI graphics on the element's object to the target.</summary>
    public static LTDescr color(RectTransform rectTransform, Color to, float time)
    {
        return GraphicsColor(rectTransform, time, (f, r) => new Color(Lerp(f.r, to.r, r), Lerp(f.g, to.g, r), Lerp(f.b, to.b, r), Lerp(f.a, to.a, r)));
    }

    // Each graphic's colour, read when the tween starts, goes toward the target by the eased ratio.
    static LTDescr GraphicsColor(RectTransform rectTransform, float time, Func<Color, float, Color> toward)
    {
        Graphic[] graphics = new Graphic[0];
        Color[] from = new Color[0];
        return Add(Owner(rectTransform), time,
            t =>
            {
                graphics = t.gameObject.GetComponents<Graphic>();
                from = Array.ConvertAll(graphics, g => g.color);
            },
            (t, r) =>
            {
                for (int i = 0; i < graphics.Length; i++)
                    if (graphics[i] != null) graphics[i].color = toward(from[i], r);
                return r;
            });
    }

    // ---- plain values -------------------------------------------------------------------

    /// <summary>Tweens a number, reported through setOnUpdate; the object only bounds its life.</summary>
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(gameObject, time, null, (t, r) => Lerp(from, to, r));
    }

    /// <summary>Tweens a number and hands each frame's value to the callback.</summary>
    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(gameObject, time, null, (t, r) =>
        {
            float v = Lerp(from, to, r);
            if (callOnUpdate != null) callOnUpdate(v);
            return v;
        });
    }

    // ---- cancelling ---------------------------------------------------------------------

    /// <summary>Stops the object's tweens where they are, without completing them.</summary>
    public static void cancel(GameObject gameObject)
    {
        if (ReferenceEquals(gameObject, null)) return;
        foreach (LTDescr d in s_Tweens.ToArray())
            if (ReferenceEquals(d.m_Target, gameObject)) Remove(d);
    }

    // ---- the running of tweens ----------------------------------------------------------

    static GameObject Owner(RectTransform rectTransform)
    {
        return rectTransform == null ? null : rectTransform.gameObject;
    }

    static LTDescr Single(GameObject gameObject, float time, Func<Transform, float> get, Action<Transform, float> set, float to)
    {
        float from = 0f;
        return Add(gameObject, time, t => from = get(t), (t, r) =>
        {
            float v = Lerp(from, to, r);
            set(t, v);
            return v;
        });
    }

    static LTDescr Vector(GameObject gameObject, float time, Func<Transform, Vector3> get, Action<Transform, Vector3> set, Vector3 to)
    {
        Vector3 from = Vector3.zero;
        return Add(gameObject, time, t => from = get(t), (t, r) =>
        {
            set(t, from + (to - from) * r);
            return r;
        });
    }

    static LTDescr Add(GameObject gameObject, float time, Action<Transform> begin, Func<Transform, float, float> apply)
    {
        var d = new LTDescr(gameObject, time, begin, apply);
        if (gameObject == null)
        {
            Debug.LogError("LeanTween: the object to tween is missing or destroyed; nothing is tweened.");
            return d;
        }
        EnsureUpdater();
        s_Tweens.Add(d);
        return d;
    }

    // Made on first use and kept across scene loads; if Engine.Reset destroyed it, the tweens of
    // the old run go with it.
    static void EnsureUpdater()
    {
        if (s_Updater != null) return;
        foreach (LTDescr d in s_Tweens) d.m_Removed = true;
        s_Tweens.Clear();
        var go = new GameObject("~LeanTween");
        UnityEngine.Object.DontDestroyOnLoad(go);
        s_Updater = go.AddComponent<LeanTweenUpdater>();
    }

    /// <summary>One frame for every running tween; tweens started during it begin next frame.</summary>
    internal static void Advance(float scaledStep, float unscaledStep)
    {
        foreach (LTDescr d in s_Tweens.ToArray())
        {
            if (d.m_Removed) continue;
            try
            {
                if (d.Advance(d.m_IgnoreTimeScale ? unscaledStep : scaledStep)) Complete(d);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Remove(d);
            }
        }
    }

    internal static void Remove(LTDescr d)
    {
        d.m_Removed = true;
        s_Tweens.Remove(d);
    }

    static void Complete(LTDescr d)
    {
        Remove(d);
        try
        {
            if (d.onComplete != null) d.onComplete();
        }
        finally
        {
            if (d.m_DestroyOnComplete) UnityEngine.Object.Destroy(d.m_Target);
        }
    }

    static float Lerp(float a, float b, float r) { return a + (b - a) * r; }

    // The signed difference from one angle to another, in (-180, 180].
    static float ShortAngle(float from, float to)
    {
        float d = (to - from) % 360f;
        if (d > 180f) d -= 360f;
        if (d <= -180f) d += 360f;
        return d;
    }

    static Quaternion AngleAxis(float degrees, Vector3 axis)
    {
        Vector3 n = axis.normalized;
        double half = degrees * Mathf.Deg2Rad * 0.5;
        float s = (float)Math.Sin(half);
        return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
    }

    /// <summary>Catmull-Rom curve through the inner points of a path, walked at an even speed.</summary>
    sealed class Spline
    {
        const int Steps = 16;
        readonly Vector3[] m_Points;
        readonly float[] m_Lengths;   // the length walked at each sample
        readonly float m_Total;

        public Spline(Vector3[] path)
        {
            m_Points = path == null ? new Vector3[0] : (Vector3[])path.Clone();
            int segments = Math.Max(0, m_Points.Length - 3);
            m_Lengths = new float[segments * Steps + 1];
            Vector3 last = Sample(0f);
            for (int i = 1; i < m_Lengths.Length; i++)
            {
                Vector3 p = Sample((float)i / (m_Lengths.Length - 1));
                m_Lengths[i] = m_Lengths[i - 1] + (p - last).magnitude;
                last = p;
            }
            m_Total = m_Lengths[m_Lengths.Length - 1];
        }

        public Vector3 At(float ratio)
        {
            ratio = Mathf.Clamp01(ratio);
            if (m_Total <= 0f || m_Lengths.Length < 2) return Sample(ratio);
            float want = ratio * m_Total;
            int i = 1;
            while (i < m_Lengths.Length - 1 && m_Lengths[i] < want) i++;
            float span = m_Lengths[i] - m_Lengths[i - 1];
            float within = span > 0f ? (want - m_Lengths[i - 1]) / span : 0f;
            return Sample((i - 1 + within) / (m_Lengths.Length - 1));
        }

        // The curve at a parameter spread evenly over its segments (a path of fewer than four
        // points is taken as a straight line from its first to its last point).
        Vector3 Sample(float u)
        {
            int n = m_Points.Length;
            if (n == 0) return Vector3.zero;
            if (n < 4) return m_Points[0] + (m_Points[n - 1] - m_Points[0]) * u;
            int segments = n - 3;
            float x = u * segments;
            int k = Math.Min((int)x, segments - 1);
            float s = x - k;
            Vector3 p0 = m_Points[k], p1 = m_Points[k + 1], p2 = m_Points[k + 2], p3 = m_Points[k + 3];
            return 0.5f * (2f * p1 + (p2 - p0) * s + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (s * s)
                + (3f * p1 - p0 - 3f * p2 + p3) * (s * s * s));
        }
    }
}

/// <summary>One running tween; the set* calls change it and return it for chaining.</summary>
public class LTDescr
{
    /// <summary>Called once when the tween has played to its end (not when cancelled).</summary>
    public Action onComplete;

    internal readonly GameObject m_Target;
    internal bool m_IgnoreTimeScale, m_DestroyOnComplete, m_Removed;
    readonly float m_Time;
    readonly Action<Transform> m_Begin;             // reads the start value when the tween starts
    readonly Func<Transform, float, float> m_Apply; // sets the eased ratio; returns what onUpdate reports
    Action<float> m_OnUpdate;
    LeanTweenType? m_Ease;                          // none: linear
    float m_Delay, m_Elapsed;
    bool m_Started, m_PingPong;
    int m_Repeat, m_Pass;                           // m_Repeat: passes to play (0: one, or forever with ping-pong; < 0: forever)

    internal LTDescr(GameObject target, float time, Action<Transform> begin, Func<Transform, float, float> apply)
    {
        m_Target = target;
        m_Time = Math.Max(0f, time);
        m_Begin = begin;
        m_Apply = apply;
    }

    public LTDescr setEase(LeanTweenType easeType) { m_Ease = easeType; return this; }

    /// <summary>Waits this many seconds before starting.</summary>
    public LTDescr setDelay(float delay) { m_Delay = delay; return this; }

    /// <summary>Plays the given number of passes (each way of a ping-pong counts as one).</summary>
    public LTDescr setRepeat(int repeat) { m_Repeat = repeat; return this; }

    /// <summary>Goes back and forth: forever, or for the passes that setRepeat gave.</summary>
    public LTDescr setLoopPingPong() { m_PingPong = true; return this; }

    /// <summary>Runs on unscaled time, so it plays on while Time.timeScale is 0.</summary>
    public LTDescr setIgnoreTimeScale(bool useUnscaledTime) { m_IgnoreTimeScale = useUnscaledTime; return this; }

    /// <summary>Called every frame with the tweened value (for a vector, colour or path tween, the eased ratio).</summary>
    public LTDescr setOnUpdate(Action<float> onUpdate) { m_OnUpdate = onUpdate; return this; }

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    /// <summary>Destroys the tweened object once the tween completes.</summary>
    public LTDescr setDestroyOnComplete(bool doesDestroy) { m_DestroyOnComplete = doesDestroy; return this; }

    bool Forever { get { return m_Repeat < 0 || m_Repeat == 0 && m_PingPong; } }

    // Moves the tween on by a step of its clock; true when it has played to its end. A tween
    // whose object was destroyed is dropped.
    internal bool Advance(float step)
    {
        if (m_Target == null)
        {
            LeanTween.Remove(this);
            return false;
        }
        m_Elapsed += step;
        if (m_Elapsed < m_Delay) return false;
        Transform t = m_Target.transform;
        if (!m_Started)
        {
            m_Started = true;
            if (m_Begin != null) m_Begin(t);
        }
        float run = m_Elapsed - m_Delay;
        bool passEnded = run >= m_Time;
        float ratio = passEnded ? 1f : run / m_Time;
        bool backward = m_PingPong && m_Pass % 2 == 1;
        float reported = m_Apply(t, Ease(backward ? 1f - ratio : ratio));
        if (m_OnUpdate != null) m_OnUpdate(reported);
        if (!passEnded || m_Removed) return false;
        m_Pass++;
        if (Forever || m_Pass < m_Repeat)
        {
            m_Elapsed = m_Delay + Math.Min(run - m_Time, m_Time);
            return false;
        }
        return true;
    }

    float Ease(float t)
    {
        if (t <= 0f) return 0f;
        if (t >= 1f) return 1f;
        if (m_Ease == null) return t;
        const float back = 1.70158f;
        switch (m_Ease.Value)
        {
            case LeanTweenType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeInBack:
                return t * t * ((back + 1f) * t - back);
            case LeanTweenType.easeOutBack:
            {
                float u = t - 1f;
                return 1f + u * u * ((back + 1f) * u + back);
            }
            case LeanTweenType.easeOutBounce:
                return Bounce(t);
            case LeanTweenType.easeOutElastic:
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
            case LeanTweenType.easeInOutElastic:
            {
                double w = 2 * Math.PI / 4.5;
                return t < 0.5f
                    ? (float)(-Math.Pow(2, 20 * t - 10) * Math.Sin((20 * t - 11.125) * w) / 2)
                    : (float)(Math.Pow(2, -20 * t + 10) * Math.Sin((20 * t - 11.125) * w) / 2 + 1);
            }
        }
        return t;
    }

    // A ball dropped from 1 that bounces on 0 with falling heights, landing at t = 1.
    static float Bounce(float t)
    {
        const float k = 7.5625f, d = 2.75f;
        if (t < 1f / d) return k * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
        t -= 2.625f / d;
        return k * t * t + 0.984375f;
    }
}

/// <summary>The hidden object's behaviour that moves every tween on once a frame.</summary>
internal sealed class LeanTweenUpdater : MonoBehaviour
{
    float m_LastUnscaled;

    void Awake() { m_LastUnscaled = Time.unscaledTime; }

    void Update()
    {
        float unscaled = Time.unscaledTime - m_LastUnscaled;
        m_LastUnscaled = Time.unscaledTime;
        LeanTween.Advance(Time.deltaTime, unscaled);
    }
}
