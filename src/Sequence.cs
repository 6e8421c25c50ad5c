using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PeldeLix.Tools.Unity;

/// <summary>
/// A list of steps (delays in scaled seconds, one-frame delays and methods) run in order on the
/// persistent MainThreadExecutor, so a sequence keeps running across scene loads.
/// </summary>
public class Sequence
{
    private readonly List<object> steps = new List<object>();
    private int run;

    public bool IsRunning { get; private set; }

    public static Sequence Create()
    {
        return new Sequence();
    }

    public Sequence AddDelay(float seconds)
    {
        steps.Add(seconds);
        return this;
    }

    public Sequence AddFrameDelay()
    {
        steps.Add(null);
        return this;
    }

    public Sequence AddMethod(Action action)
    {
        steps.Add(action);
        return this;
    }

    /// <summary>
    /// Runs the steps once, after an optional delay; steps before the first delay run at once.
    /// </summary>
    public void Run(float delay = 0)
    {
        Start(delay, 1);
    }

    public void RunRepeat(int count)
    {
        Start(0, count);
    }

    /// <summary>
    /// Stops the sequence before its next step.
    /// </summary>
    public void StopNow()
    {
        run++;
        IsRunning = false;
    }

    private void Start(float delay, int count)
    {
        IsRunning = true;
        MainThreadExecutor.executeCoroutine(Play(delay, count, ++run));
    }

    private IEnumerator Play(float delay, int count, int current)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);
        for (int i = 0; i < count && current == run; i++)
        {
            foreach (object step in steps.ToArray())
            {
                if (current != run)
                    yield break;
                if (step == null)
                    yield return null;
                else if (step is float)
                {
                    if ((float)step > 0)
                        yield return new WaitForSeconds((float)step);
                }
                else
                    ((Action)step)();
            }
        }
        if (current == run)
            IsRunning = false;
    }
}
