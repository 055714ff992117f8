// Stand-in for Unity's player loop: the host calls EngineLoop.RunFrame to run one frame (Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, OnGUI once, end of frame, Destroy) with Time moving by fixed 1/60 s steps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static long s_Tick;

        class Invocation { public MonoBehaviour target; public MethodInfo method; public double at; public int frame; }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        public static void RunFrame()
        {
            SceneManager.ApplyPendingLoad();
            Time.BeginFrame();
            RunStarts();
            while (Time.NextFixedStep())
            {
                Time.s_InFixed = true;
                try { CallAll("FixedUpdate"); ResumeCoroutines(Phase.Fixed); }
                finally { Time.s_InFixed = false; }
            }
            CallAll("Update");
            RunInvokes();
            ResumeCoroutines(Phase.Update);
            CallAll("LateUpdate");
            CallAll("OnGUI");
            GUI.EndGUIPass();
            ResumeCoroutines(Phase.EndOfFrame);
            RunDestroys();
        }

        // Destroys every object, clears all queues, resets Time, the scene and the data folder (PlayerPrefs reload from it).
        public static void Reset(string persistentDataPath = null)
        {
            foreach (GameObject go in GameObject.s_All.ToArray())
                if (go.transform.parent == null) go.DestroyNow();
            GameObject.s_All.Clear();
            MonoBehaviour.s_All.Clear();
            s_PendingStart.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_Invokes.Clear();
            Time.Reset();
            SceneManager.ResetScenes();
            Application.SetPersistentDataPath(persistentDataPath);
            PlayerPrefs.Unload();
        }

        // Sends OnApplicationPause(paused) to every active script, as the player does when the app goes to or comes back from the background.
        public static void PauseApplication(bool paused) { Broadcast("OnApplicationPause", typeof(bool), paused); }
        // Sends OnApplicationQuit to every active script.
        public static void QuitApplication() { Broadcast("OnApplicationQuit", null, null); }

        static void Broadcast(string message, Type argType, object arg)
        {
            foreach (MonoBehaviour mb in MonoBehaviour.s_All.ToArray())
                if (!mb.m_Destroyed && mb.m_Live)
                    Messages.Call(mb, Messages.Find(mb.GetType(), message, argType), argType == null ? null : new[] { arg });
        }

        static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                MonoBehaviour[] batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || !mb.m_Live || mb.m_Started) continue;
                    mb.m_Started = true;
                    if (Messages.Send(mb, "Start") is IEnumerator routine && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine, null);
                }
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in MonoBehaviour.s_All.ToArray())
            {
                if (!mb.m_Live || !mb.m_Started || mb.m_Destroyed) continue;
                MethodInfo m = Messages.Find(mb.GetType(), message);
                if (m != null) Messages.Call(mb, m);
            }
        }

        // ---- Invoke
        internal static void AddInvoke(MonoBehaviour target, MethodInfo method, float delay)
        {
            s_Invokes.Add(new Invocation { target = target, method = method, at = Time.s_Time + delay, frame = Time.s_Frame });
        }
        static void RunInvokes()
        {
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (inv.target.m_Destroyed) { s_Invokes.Remove(inv); continue; }
                if (Time.s_Frame <= inv.frame || Time.s_Time + 1e-9 < inv.at) continue;
                s_Invokes.Remove(inv);
                Messages.Call(inv.target, inv.method);
            }
        }

        // ---- Destroy at the end of the frame (or after its delay)
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
        }
        static void RunDestroys()
        {
            var due = s_PendingDestroy.FindAll(d => d.Value <= Time.s_Time + 1e-9);
            s_PendingDestroy.RemoveAll(d => d.Value <= Time.s_Time + 1e-9);
            foreach (var d in due) d.Key.DestroyNow();
        }

        // ---- coroutines
        enum Phase { Fixed, Update, EndOfFrame }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_Method = method };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines)
                if (co.m_Owner == (object)owner && (match == null || match(co))) co.m_Done = true;
        }

        static void ResumeCoroutines(Phase phase)
        {
            long tick = ++s_Tick;
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_Tick >= tick) continue;
                if (co.m_Owner != null && co.m_Owner.m_Destroyed) { co.m_Done = true; continue; }
                if (IsReady(co, phase)) Step(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static bool IsReady(Coroutine co, Phase phase)
        {
            switch (co.m_Wait)
            {
                case Wait.Fixed: return phase == Phase.Fixed;
                case Wait.EndOfFrame: return phase == Phase.EndOfFrame;
            }
            if (phase != Phase.Update) return false;
            bool nextFrame = Time.s_Frame > co.m_Frame;
            switch (co.m_Wait)
            {
                case Wait.Seconds: return nextFrame && Time.s_Time + 1e-9 >= co.m_Until;
                case Wait.Realtime: return nextFrame && Time.s_Realtime + 1e-9 >= co.m_Until;
                case Wait.Coroutine: return ((Coroutine)co.m_WaitObject).m_Done;
                case Wait.Async: return nextFrame && ((AsyncOperation)co.m_WaitObject).isDone;
                default: return nextFrame;
            }
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested in place, as Unity does.
        static void Step(Coroutine co)
        {
            StepOnce(co);
            // A coroutine waiting on this one goes on at once when it ends, as in Unity.
            Coroutine waiter = co.m_Waiter;
            if (co.m_Done && waiter != null && !waiter.m_Done && waiter.m_WaitObject == co)
            {
                co.m_Waiter = null;
                Step(waiter);
            }
        }

        static void StepOnce(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
                IEnumerator e = co.m_Stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex, co.m_Owner); co.m_Done = true; return; }
                if (co.m_Done) return;
                if (!moved) { co.m_Stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                if (y is Coroutine other && other.m_Done) continue;
                co.m_Frame = Time.s_Frame;
                co.m_Tick = s_Tick;
                co.m_WaitObject = y;
                switch (y)
                {
                    case WaitForSeconds ws: co.m_Wait = Wait.Seconds; co.m_Until = Time.s_Time + ws.m_Seconds; break;
                    case WaitForSecondsRealtime wr: co.m_Wait = Wait.Realtime; co.m_Until = Time.s_Realtime + wr.waitTime; break;
                    case WaitForEndOfFrame _: co.m_Wait = Wait.EndOfFrame; break;
                    case WaitForFixedUpdate _: co.m_Wait = Wait.Fixed; break;
                    case Coroutine child: co.m_Wait = Wait.Coroutine; child.m_Waiter = co; break;
                    case AsyncOperation _: co.m_Wait = Wait.Async; break;
                    default: co.m_Wait = Wait.NextFrame; break;
                }
                return;
            }
        }
    }

    internal enum Wait { NextFrame, Seconds, Realtime, EndOfFrame, Fixed, Coroutine, Async }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_Method;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal Wait m_Wait;
        internal object m_WaitObject;
        internal double m_Until;
        internal int m_Frame;
        internal long m_Tick;
        internal bool m_Done;
        internal Coroutine m_Waiter;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Every operation starts finished, so a coroutine yielding one goes on at the next frame's
        /// Update; in Unity isDone becomes true only when the work, such as a scene load,
        /// completes.
        /// </summary>
        internal bool m_Done = true;
        public virtual bool isDone { get { return m_Done; } }
    }

    public static class Time
    {
        const double Step = 1.0 / 60.0;
        internal static double s_Time, s_FixedTime, s_Realtime;
        internal static int s_Frame;
        internal static bool s_InFixed;
        static float s_DeltaTime, s_UnscaledDeltaTime, s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;

        public static float time { get { return (float)(s_InFixed ? s_FixedTime : s_Time); } }
        public static float deltaTime { get { return s_InFixed ? s_FixedDeltaTime : s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float fixedTime { get { return (float)s_FixedTime; } }
        public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = Math.Max(value, 0.0001f); } }
        public static float timeScale
        {
            get { return s_TimeScale; }
            // Only negative values are refused here; Unity also refuses values above 100, as the
            // message says.
            set { if (value < 0f) Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); else s_TimeScale = value; }
        }
        public static int frameCount { get { return s_Frame; } }
        public static float realtimeSinceStartup { get { return (float)s_Realtime; } }

        internal static void BeginFrame()
        {
            s_Frame++;
            // Realtime moves by the fixed frame step, not by the wall clock as in Unity: a
            // WaitForSecondsRealtime(0.5f) started at realtime 1.0 resumes in the 30th frame
            // after, when realtime reaches 1.5, whatever timeScale is.
            s_Realtime += Step;
            s_UnscaledDeltaTime = (float)Step;
            s_DeltaTime = (float)(Step * s_TimeScale);
            s_Time += s_DeltaTime;
        }
        internal static bool NextFixedStep()
        {
            if (s_FixedTime + s_FixedDeltaTime > s_Time + 1e-9) return false;
            s_FixedTime += s_FixedDeltaTime;
            return true;
        }
        internal static void Reset()
        {
            s_Time = s_FixedTime = s_Realtime = 0;
            s_Frame = 0;
            s_InFixed = false;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
        }
    }
}
