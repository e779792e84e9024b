// Plain stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenAlpha), for running the game's
// scripts headless. Written from the callers in src/, not recalled from the real library. A tween runs on
// simulated time in its Update; when it ends it disables itself and sends callWhenFinished (with the tweener)
// to eventReceiver.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut }

    public Method method = Method.Linear;
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;

    float factor;

    /// <summary>The tween of type T on the object (added if missing), restarted with the given duration.</summary>
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T tween = go.GetComponent<T>();
        if (tween == null)
            tween = go.AddComponent<T>();
        tween.duration = duration;
        tween.factor = 0f;
        tween.method = Method.Linear;
        tween.eventReceiver = null;
        tween.callWhenFinished = null;
        tween.enabled = true;
        return tween;
    }

    protected void Update()
    {
        factor = duration > 0f ? factor + Time.deltaTime / duration : 1f;
        if (factor > 1f)
            factor = 1f;
        float f = factor;
        if (method == Method.EaseIn)
            f = factor * factor;
        else if (method == Method.EaseOut)
            f = 1f - (1f - factor) * (1f - factor);
        Apply(f);
        if (factor < 1f)
            return;
        // Disabled first, so a receiver that begins this tween again keeps it running.
        enabled = false;
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Sets the tweened value at f (0 = from, 1 = to).</summary>
    protected abstract void Apply(float f);

    protected static Vector3 Lerp(Vector3 a, Vector3 b, float f)
    {
        return new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Begin<TweenPosition>(go, duration);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        return tween;
    }

    protected override void Apply(float f)
    {
        transform.localPosition = Lerp(from, to, f);
    }
}

public class TweenScale : UITweener
{
    Vector3 from;
    Vector3 to;

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = Begin<TweenScale>(go, duration);
        tween.from = go.transform.localScale;
        tween.to = scale;
        return tween;
    }

    protected override void Apply(float f)
    {
        transform.localScale = Lerp(from, to, f);
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    /// <summary>Fades the object's widget, if it has one, from its current alpha.</summary>
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tween = Begin<TweenAlpha>(go, duration);
        UIWidget widget = go.GetComponent<UIWidget>();
        tween.from = widget != null ? widget.alpha : 1f;
        tween.to = alpha;
        return tween;
    }

    protected override void Apply(float f)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.alpha = from + (to - from) * f;
    }
}
