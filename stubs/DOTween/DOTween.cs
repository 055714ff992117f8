// Stand-in for DOTween's DOTween and DOVirtual classes: makes tweens and moves them each frame from a hidden MonoBehaviour's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent component;

        // DOTween takes its defaults from the project's DOTweenSettings in Resources (here its JSON form).
        public static bool defaultTimeScaleIndependent = LoadSettings().defaultTimeScaleIndependent;

        [Serializable]
        class Settings { public bool defaultTimeScaleIndependent; }

        static Settings LoadSettings()
        {
            TextAsset asset = Resources.Load<TextAsset>("DOTweenSettings");
            return asset == null ? new Settings() : JsonUtility.FromJson<Settings>(asset.text);
        }

        internal static T Register<T>(T t) where T : Tween
        {
            // The hidden object is made again when it was destroyed (EngineLoop.Reset destroys everything).
            if (component == null) component = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            t.unscaled = defaultTimeScaleIndependent;
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        // Called when the hidden object goes: tweens from the world it belonged to stop without callbacks.
        internal static void Clear()
        {
            foreach (var t in tweens) t.Deactivate();
            tweens.Clear();
        }

        internal static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !t.playing || t.complete) continue;
                // A tween whose target object was destroyed is killed, as DOTween's safe mode does.
                var o = t.target as UnityEngine.Object;
                if (!ReferenceEquals(o, null) && o == null) { t.KillInternal(false); continue; }
                try { t.Render(t.time + (t.unscaled ? unscaledDeltaTime : deltaTime), true); }
                catch (Exception e) { Debug.LogWarning("DOTween: a tween failed and was killed: " + e); t.KillInternal(false); }
            }
        }

        static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            return Register(new TweenerCore<T>(getter, setter, endValue, duration, lerp, add));
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Make(getter, setter, endValue, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));
        }

        // A virtual tween: the setter gets the values from startValue to endValue.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return To(() => startValue, setter, endValue, duration);
        }

        public static Sequence Sequence() { return Register(new Sequence()); }

        // Kills the playing tweens whose target or id is the given object; returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && Equals(t.target, targetOrId)) { t.KillInternal(complete); n++; }
            return n;
        }

        // Whether a tween whose target or id is the given object is alive (playing or paused, not complete).
        public static bool IsTweening(object targetOrId)
        {
            foreach (var t in tweens)
                if (t.active && !t.complete && Equals(t.target, targetOrId)) return true;
            return false;
        }
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Tick(Time.deltaTime, Time.unscaledDeltaTime); }

        void OnDestroy() { DOTween.Clear(); }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence();
            s.Interval(delay);
            s.onStepComplete = callback;
            s.unscaled = ignoreTimeScale;
            return s;
        }
    }
}
