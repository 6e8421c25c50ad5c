using System;
using System.Collections;
using UnityEngine;
using Easings;
using PeldeLix.Tools.Unity;

/// <summary>
/// Timing and transform helpers. Count-ups run on unscaled time, so they go on while the game is
/// paused or slowed down.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Calls onUpdate every frame with the eased value from from to to, last with to itself, then
    /// onComplete. A duration of 0 lands at once.
    /// </summary>
    public static void CountTo(this int from, int to, float duration, Action<int> onUpdate, Action onComplete = null, EasingFunctions easing = EasingFunctions.Linear)
    {
        Count(duration, easing, t => onUpdate(Mathf.RoundToInt(Mathf.LerpUnclamped(from, to, t))), onComplete);
    }

    public static void CountTo(this float from, float to, float duration, Action<float> onUpdate, Action onComplete = null, EasingFunctions easing = EasingFunctions.Linear)
    {
        Count(duration, easing, t => onUpdate(Mathf.LerpUnclamped(from, to, t)), onComplete);
    }

    public static void CountTo(this Vector3 from, Vector3 to, float duration, Action<Vector3> onUpdate, Action onComplete = null, EasingFunctions easing = EasingFunctions.Linear)
    {
        Count(duration, easing, t => onUpdate(Vector3.LerpUnclamped(from, to, t)), onComplete);
    }

    private static void Count(float duration, EasingFunctions easing, Action<float> step, Action onComplete)
    {
        if (duration <= 0)
        {
            step(1f);
            if (onComplete != null)
                onComplete();
            return;
        }
        MainThreadExecutor.executeCoroutine(CountRoutine(duration, easing, step, onComplete));
    }

    private static IEnumerator CountRoutine(float duration, EasingFunctions easing, Action<float> step, Action onComplete)
    {
        float start = Time.unscaledTime;
        float progress;
        while ((progress = (Time.unscaledTime - start) / duration) < 1f)
        {
            step(Easing.Interpolate(progress, easing));
            yield return null;
        }
        step(1f);
        if (onComplete != null)
            onComplete();
    }

    public static void SetTimeScale(float scale)
    {
        Time.timeScale = scale;
    }

    public static T Random<T>(this T[] array)
    {
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    public static void SetScaleX(this Transform transform, float x)
    {
        Vector3 scale = transform.localScale;
        scale.x = x;
        transform.localScale = scale;
    }

    public static void SetScale(this Transform transform, float scale)
    {
        transform.localScale = new Vector3(scale, scale, scale);
    }
}
