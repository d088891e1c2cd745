// Stand-in for the LeanTween tweening library: one tween, set up by chained calls.
using System;
using UnityEngine;

/// <summary>
/// Only the ease, delay and completion callback can be set on this tween; LeanTween's own LTDescr
/// has many more chained setters, such as setOnUpdate and setLoopPingPong.
/// </summary>
public class LTDescr
{
    internal GameObject Target;
    internal Func<Action<float>> Begin;
    internal Action<float> Apply;
    internal Action OnComplete;
    internal LeanTweenType Ease = LeanTweenType.linear;
    internal float Duration;
    internal float Delay;
    internal float Passed;
    internal bool Canceled;

    public LTDescr setEase(LeanTweenType ease)
    {
        Ease = ease;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        OnComplete = onComplete;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        Delay = delay;
        return this;
    }

    public void cancel()
    {
        LeanTween.Remove(this);
    }

    public void cancel(GameObject obj)
    {
        if (ReferenceEquals(Target, obj))
            cancel();
    }

    internal bool Step(float deltaTime)
    {
        Passed += deltaTime;
        if (Passed < Delay)
            return false;

        if (Apply == null)
            Apply = Begin();

        float ratio = Duration > 0 ? Math.Min((Passed - Delay) / Duration, 1) : 1;
        Apply(LeanTween.Ease(Ease, ratio));
        return ratio >= 1;
    }
}
