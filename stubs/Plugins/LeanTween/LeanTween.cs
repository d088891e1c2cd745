// Stand-in for the LeanTween tweening library: tweens of position, scale and colour advanced each frame by Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
    private static readonly List<LTDescr> Tweens = new List<LTDescr>();
    private static LeanTweenRunner Runner;

    public static LTDescr move(GameObject obj, Vector3 to, float time)
    {
        return Add(obj, time, () =>
        {
            Vector3 from = obj.transform.position;
            return ratio => obj.transform.position = from + (to - from) * ratio;
        });
    }

    public static LTDescr move(RectTransform rect, Vector3 to, float time)
    {
        return Add(rect.gameObject, time, () =>
        {
            Vector3 from = rect.anchoredPosition3D;
            return ratio => rect.anchoredPosition3D = from + (to - from) * ratio;
        });
    }

    public static LTDescr moveLocalX(GameObject obj, float to, float time)
    {
        return Add(obj, time, () =>
        {
            float from = obj.transform.localPosition.x;
            return ratio =>
            {
                Vector3 position = obj.transform.localPosition;
                position.x = from + (to - from) * ratio;
                obj.transform.localPosition = position;
            };
        });
    }

    public static LTDescr moveLocalY(GameObject obj, float to, float time)
    {
        return Add(obj, time, () =>
        {
            float from = obj.transform.localPosition.y;
            return ratio =>
            {
                Vector3 position = obj.transform.localPosition;
                position.y = from + (to - from) * ratio;
                obj.transform.localPosition = position;
            };
        });
    }

    public static LTDescr scale(GameObject obj, Vector3 to, float time)
    {
        return Add(obj, time, () =>
        {
            Vector3 from = obj.transform.localScale;
            return ratio => obj.transform.localScale = from + (to - from) * ratio;
        });
    }

    public static LTDescr color(RectTransform rect, Color to, float time)
    {
        Graphic graphic = rect.GetComponent<Graphic>();
        return Add(rect.gameObject, time, () =>
        {
            Color from = graphic.color;
            return ratio => graphic.color = new Color(
                from.r + (to.r - from.r) * ratio,
                from.g + (to.g - from.g) * ratio,
                from.b + (to.b - from.b) * ratio,
                from.a + (to.a - from.a) * ratio);
        });
    }

    public static LTDescr delayedCall(float delay, Action callback)
    {
        return Add(null, delay, () => ratio => { }).setOnComplete(callback);
    }

    public static void cancel(GameObject obj)
    {
        foreach (LTDescr tween in Tweens.ToArray())
        {
            if (ReferenceEquals(tween.Target, obj))
                Remove(tween);
        }
    }

    internal static void Remove(LTDescr tween)
    {
        tween.Canceled = true;
        Tweens.Remove(tween);
    }

    private static LTDescr Add(GameObject target, float time, Func<Action<float>> begin)
    {
        if (Runner == null)
            Runner = new GameObject("~LeanTween").AddComponent<LeanTweenRunner>();

        LTDescr tween = new LTDescr { Target = target, Duration = time, Begin = begin };
        Tweens.Add(tween);
        return tween;
    }

    internal static void Update(float deltaTime)
    {
        foreach (LTDescr tween in Tweens.ToArray())
        {
            if (tween.Canceled)
                continue;

            if (!ReferenceEquals(tween.Target, null) && tween.Target == null)
            {
                Tweens.Remove(tween);
                continue;
            }

            if (tween.Step(deltaTime))
            {
                Tweens.Remove(tween);
                if (tween.OnComplete != null)
                    tween.OnComplete();
            }
        }
    }

    internal static float Ease(LeanTweenType ease, float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2 - t);
            case LeanTweenType.easeOutSine: return MathF.Sin(t * MathF.PI / 2);
            case LeanTweenType.easeInBack: return t * t * ((s + 1) * t - s);
            case LeanTweenType.easeOutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
            case LeanTweenType.easeOutExpo: return t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
            case LeanTweenType.easeOutCirc: t -= 1; return MathF.Sqrt(1 - t * t);
            case LeanTweenType.easeInOutBounce: return t < 0.5f ? (1 - BounceOut(1 - 2 * t)) / 2 : (1 + BounceOut(2 * t - 1)) / 2;
            // Any other ease type runs linear here, while LeanTween gives each type its own curve.
            default: return t;
        }
    }

    private static float BounceOut(float t)
    {
        if (t < 1 / 2.75f)
            return 7.5625f * t * t;
        if (t < 2 / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return 7.5625f * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return 7.5625f * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}

internal class LeanTweenRunner : MonoBehaviour
{
    private void Update()
    {
        LeanTween.Update(Time.deltaTime);
    }
}
