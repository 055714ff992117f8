using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fenlano.Tests
{
    /// <summary>
    /// Gives each test a fresh engine: every object destroyed, time at zero, and its own
    /// persistent data folder (PlayerPrefs and saved JSON files).
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string dataPath;

        protected EngineTest()
        {
            dataPath = Path.Combine(Path.GetTempPath(), "fenlano-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            EngineLoop.Reset(dataPath);
            Input.ResetInputState();
            StaleHandlers.Detach();
        }

        /// <summary>Runs frames until done, e.g. until a backend operation hides its loading indicator; fails after 10 s.</summary>
        protected static void RunUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.ElapsedMilliseconds < 10000, "timed out waiting for the backend");
                EngineLoop.RunFrame();
                Thread.Sleep(1);
            }
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset(dataPath);
            try { Directory.Delete(dataPath, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// A new launch has no handlers on the game's static events but AdController's static ones,
    /// which its static constructor adds once per process: drops what earlier tests' objects left.
    /// </summary>
    static class StaleHandlers
    {
        public static void Detach()
        {
            foreach (var (type, name) in new[] { (typeof(SessionManager), "OnApplicationEnteredBackground"),
                (typeof(SessionManager), "OnApplicationResumed"), (typeof(RemoteSettings), "Updated") })
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
                var handlers = (Delegate)field.GetValue(null);
                foreach (Delegate d in handlers == null ? new Delegate[0] : handlers.GetInvocationList())
                    if (d.Target != null)
                        handlers = Delegate.Remove(handlers, d);
                field.SetValue(null, handlers);
            }
        }
    }
}
