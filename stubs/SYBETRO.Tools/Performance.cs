// Replacement of the maker's tools library, written from this project's calls (SYBETRO.PW).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using SYBETRO.Tools.LoggingSystem.DLog;

namespace SYBETRO.Tools.Performance
{
    /// <summary>Times named spans: Start begins (or restarts) one, Stop ends it, logs and returns its duration.</summary>
    public static class PerformanceManager
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private static readonly Dictionary<string, Stopwatch> Running = new Dictionary<string, Stopwatch>();

        public static void Start(string name)
        {
            lock (Running) Running[name] = Stopwatch.StartNew();
        }

        public static TimeSpan Stop(string name)
        {
            Stopwatch sw;
            lock (Running)
            {
                if (!Running.TryGetValue(name, out sw))
                {
                    Log.Warn($"Performance span '{name}' was stopped but never started.", nameof(Stop));
                    return TimeSpan.Zero;
                }
                Running.Remove(name);
            }
            sw.Stop();
            Log.Info($"Performance span '{name}' took {sw.Elapsed.TotalMilliseconds:0.###} ms.", nameof(Stop));
            return sw.Elapsed;
        }
    }
}
