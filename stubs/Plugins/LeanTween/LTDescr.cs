// Stand-in for the LeanTween tweening plugin: LTDescr, one running tween and its chained settings.
using System;
using UnityEngine;

public class LTDescr
{
    public int id;

    internal GameObject target;
    internal Action onComplete;
    internal Action<float> onUpdate;
    private float time, delay, passed;
    // begin reads the start value when the delay is over and gives the setter for an eased 0..1.
    private Func<Action<float>> begin;
    private Action<float> apply;
    private Func<float, float> ease = t => t;
    // Passes left to run (-1: forever); a ping-pong pass runs back after each forward pass.
    private int passes = 1;
    private bool pingPong, reverse;

    internal LTDescr(int id, GameObject target, float time, Func<Action<float>> begin)
    {
        this.id = id;
        this.target = target;
        this.time = time;
        this.begin = begin;
    }

    // Advances the tween by dt; true when its last pass has ended.
    internal bool Step(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f)
            {
                return false;
            }
            dt = -delay;
        }
        if (apply == null)
        {
            apply = begin();
        }
        passed += dt;
        float p = passed >= time ? 1f : passed / time;
        apply(ease(reverse ? 1f - p : p));
        if (p < 1f)
        {
            return false;
        }
        if (passes > 0 && --passes == 0)
        {
            return true;
        }
        passed -= time;
        reverse = pingPong && !reverse;
        return false;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        passes = -1;
        return this;
    }

    // There and back n times.
    public LTDescr setLoopPingPong(int loops)
    {
        pingPong = true;
        passes = loops * 2;
        return this;
    }

    // The whole tween n times, each from the start value.
    public LTDescr setLoopCount(int loops)
    {
        passes = loops;
        return this;
    }

    // Punch goes out to the target and back: it ends where it started.
    public LTDescr setEasePunch()
    {
        ease = t => t >= 1f ? 0f : (float)Math.Sin(Math.PI * t);
        return this;
    }

    // Out-circ races out and settles; the other curves run linear.
    public LTDescr setEaseOutCirc() { ease = t => (float)Math.Sqrt(1 - (t - 1) * (t - 1)); return this; }
    public LTDescr setEaseOutBounce() { return this; }
    public LTDescr setEaseInOutBounce() { return this; }
    public LTDescr setEaseInCubic() { return this; }
    public LTDescr setEaseOutCubic() { return this; }
    public LTDescr setEaseInOutQuart() { return this; }
    public LTDescr setEaseOutExpo() { return this; }
    public LTDescr setEaseOutSine() { return this; }
}
