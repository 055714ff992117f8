// Stand-in for DOTween's Tween, Tweener and Sequence: a timeline (delay, loops, eases, nested tweens, callbacks) moved by the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LoopType { Restart = 0, Yoyo = 1 }

    // The eases the project uses, with DOTween's numbers.
    public enum Ease { Unset = 0, Linear = 1, InSine = 2, OutSine = 3, InOutSine = 4, InQuad = 5, OutQuad = 6, InOutQuad = 7, OutCubic = 9, OutBack = 27 }

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true, isRelative, unscaled, isNested;
        internal TweenCallback onStart, onUpdate, onStepComplete, onComplete, onKill;

        internal bool active = true, playing = true, started, complete;
        internal float time;          // position on the own timeline, delay included
        internal int completedLoops;

        internal float FullDuration { get { return loops < 0 ? (isNested ? delay + duration : float.PositiveInfinity) : delay + duration * loops; } }

        internal abstract void Startup();
        // Shows the state at a position inside one loop (0..duration), moving forward or backward.
        internal abstract void Apply(float local, bool forward, bool update);
        // Back to the state before the first frame (delay, loops and nested markers), values untouched.
        internal virtual void ResetState() { time = 0f; completedLoops = 0; complete = false; }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was caught: " + e); }
        }

        // Moves the timeline to a position (delay included); update is false for Goto, Complete and Rewind,
        // which, as in DOTween, do not fire the callbacks placed inside sequences.
        internal void Render(float to, bool update)
        {
            if (!active) return;
            float full = FullDuration;
            bool reachesEnd = !float.IsInfinity(full) && to >= full;
            if (reachesEnd) to = full;
            if (to < 0f) to = 0f;
            if (!started && to < delay) { time = to; return; }
            if (!started) { started = true; Startup(); Call(onStart); }
            float p = Math.Max(0f, to - delay);
            int steps = 0;
            if (to >= time) steps = Forward(p, update, reachesEnd);
            else Backward(p);
            time = to;
            if (!active) return;   // killed by one of its own callbacks
            Call(onUpdate);
            // As in DOTween, step callbacks fire after OnUpdate and before OnComplete.
            for (int i = 0; i < steps && active; i++) Call(onStepComplete);
            if (!active) return;
            if (reachesEnd && !complete)
            {
                complete = true;
                if (!isNested) playing = false;
                Call(onComplete);
                if (autoKill && !isNested) KillInternal(false);
            }
        }

        bool OddYoyo { get { return loopType == LoopType.Yoyo && completedLoops % 2 == 1; } }

        void ApplyLoop(float local, bool forward, bool update)
        {
            if (OddYoyo) Apply(duration - local, !forward, false);
            else Apply(local, forward, update);
        }

        int Forward(float p, bool update, bool reachesEnd)
        {
            for (int steps = 0; ; )
            {
                bool last = duration <= 0f || (loops >= 0 && completedLoops >= loops - 1) || (isNested && loops < 0);
                if (duration > 0f && (last ? !reachesEnd : p < (completedLoops + 1) * duration))
                {
                    ApplyLoop(Math.Min(duration, p - completedLoops * duration), true, update);
                    return steps;
                }
                ApplyLoop(duration, true, update);
                steps++;
                if (last || !active) return steps;
                completedLoops++;
                NewLoop();
            }
        }

        internal virtual void NewLoop() { }

        void Backward(float p)
        {
            int loop = duration > 0f ? (int)(p / duration) : 0;
            int maxLoop = loops < 0 ? int.MaxValue : Math.Max(0, loops - 1);
            if (loop > maxLoop) loop = maxLoop;
            completedLoops = loop;
            complete = false;
            ApplyLoop(Math.Min(duration, p - loop * duration), false, false);
        }

        // Play and Rewind are instance members here because the project calls them on a Sequence
        // in a file without `using DG.Tweening` (UIHighlightAnimation.cs).
        public Tween Play() { if (active && !complete) playing = true; return this; }

        // Back to the start, values included, and paused.
        public void Rewind(bool includeDelay = true)
        {
            if (!active) return;
            // includeDelay is ignored here, so the tween always goes back to time 0, before its
            // delay. In DOTween, Rewind with includeDelay false skips the delay.
            if (started) Render(0f, false);
            ResetState();
            playing = false;
        }

        internal void Complete()
        {
            if (!active || loops < 0) return;
            Render(FullDuration, false);
        }

        internal void KillInternal(bool complete)
        {
            if (!active || isNested) return;
            if (complete) { Complete(); if (!active) return; }
            Deactivate();
            DOTween.Remove(this);
            Call(onKill);
        }

        internal virtual void Deactivate() { active = false; playing = false; }
    }

    public abstract class Tweener : Tween { }

    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        T startValue, endValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration; this.lerp = lerp; this.add = add;
        }

        internal override void Startup()
        {
            startValue = getter();
            if (isRelative && add != null) endValue = add(startValue, endValue);
        }

        internal override void Apply(float local, bool forward, bool update)
        {
            float t = duration > 0f ? local / duration : 1f;
            setter(t >= 1f ? endValue : t <= 0f ? startValue : lerp(startValue, endValue, Eases.Evaluate(ease, t)));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Entry { public float start; public Tween tween; public TweenCallback callback; }

        readonly List<Entry> entries = new List<Entry>();
        float mark = -1f;     // last local position shown; -1 is before the start, so things placed at 0 run

        /// <summary>
        /// Apply below reads the sequence position as it is, so an ease set on a Sequence changes
        /// nothing here. In DOTween, a sequence's ease shapes its whole timeline.
        /// </summary>
        internal Sequence() { ease = Ease.Linear; }

        internal void Add(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null) { tween.isNested = true; tween.playing = false; DOTween.Remove(tween); }
            var e = new Entry { start = at, tween = tween, callback = callback };
            int i = entries.Count;
            while (i > 0 && entries[i - 1].start > at) i--;
            entries.Insert(i, e);
            duration = Math.Max(duration, at + (tween != null ? tween.FullDuration : 0f));
        }

        internal void Interval(float interval) { duration += interval; }

        internal override void Startup() { }

        // Entries run in order of their start; a callback runs once when the position passes it.
        internal override void Apply(float b, bool forward, bool update)
        {
            float a = mark;
            if (forward)
            {
                foreach (var e in entries)
                {
                    if (!active) return;
                    float f = e.tween != null ? e.tween.FullDuration : 0f;
                    if (e.start > b || a >= e.start + f) continue;
                    if (e.tween != null) e.tween.Render(Math.Min(b - e.start, f), update);
                    else if (update) Call(e.callback);
                }
            }
            else
            {
                for (int i = entries.Count - 1; i >= 0; i--)
                {
                    var e = entries[i];
                    if (e.tween == null || !e.tween.started || e.start + e.tween.FullDuration <= b) continue;
                    e.tween.Render(Math.Max(0f, b - e.start), false);
                }
            }
            mark = b;
        }

        internal override void NewLoop() { ResetEntries(); }

        void ResetEntries()
        {
            mark = -1f;
            foreach (var e in entries) if (e.tween != null) e.tween.ResetState();
        }

        internal override void ResetState() { base.ResetState(); ResetEntries(); }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (var e in entries) if (e.tween != null) e.tween.Deactivate();
        }
    }

    static class Eases
    {
        const float Overshoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                case Ease.OutBack: t -= 1f; return t * t * ((Overshoot + 1f) * t + Overshoot) + 1f;
                default: return -t * (t - 2f);   // OutQuad, DOTween's default ease
            }
        }
    }
}
