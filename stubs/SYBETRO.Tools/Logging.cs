// Replacement of the maker's tools library, written from this project's calls (SYBETRO.PW).
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace SYBETRO.Tools.LoggingSystem.DLog
{
    /// <summary>
    /// Writes one line per entry (time, level, class.method, message, exception) to Console.Error
    /// and Trace. The method is the one given by the caller, or the calling member.
    /// </summary>
    public class Logger
    {
        public Logger(string className) { ClassName = className; }

        public string ClassName { get; }

        public void Debug(string message, [CallerMemberName] string method = null) => Write("DEBUG", message, null, method);
        public void Info(string message, [CallerMemberName] string method = null) => Write("INFO", message, null, method);
        public void Warn(string message, [CallerMemberName] string method = null) => Write("WARN", message, null, method);
        public void Error(string message, [CallerMemberName] string method = null) => Write("ERROR", message, null, method);
        public void Error(string message, Exception exception, [CallerMemberName] string method = null) => Write("ERROR", message, exception, method);
        public void Error(Exception exception, [CallerMemberName] string method = null) => Write("ERROR", exception?.Message, exception, method);

        private void Write(string level, string message, Exception exception, string method)
        {
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1,-5} [{2}.{3}] {4}",
                DateTime.Now, level, ClassName, method ?? "?", message);
            if (exception != null) line += Environment.NewLine + exception;
            LogTransaction.Count(level);
            lock (typeof(Logger))
            {
                Console.Error.WriteLine(line);
                Trace.WriteLine(line);
            }
        }
    }

    public static class LogManager
    {
        /// <summary>A logger named after the class whose code calls this (its static initializer, usually).</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Logger GetCurrentClassLogger() => new Logger(CallerClass(2));

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string CallerClass(int skipFrames)
        {
            Type type = new StackFrame(skipFrames, false).GetMethod()?.DeclaringType;
            while (type?.DeclaringType != null && type.Name.StartsWith("<", StringComparison.Ordinal))
                type = type.DeclaringType;
            return type?.FullName ?? "?";
        }
    }
}

namespace SYBETRO.Tools.LoggingSystem
{
    /// <summary>
    /// Brackets a piece of work in the log: a start line, and on Dispose an end line with its
    /// duration and the number of warnings and errors logged meanwhile on this thread.
    /// </summary>
    public sealed class LogTransaction : IDisposable
    {
        private static readonly DLog.Logger Log = DLog.LogManager.GetCurrentClassLogger();
        [ThreadStatic] private static LogTransaction _current;

        private readonly string _name;
        private readonly LogTransaction _outer;
        private readonly Stopwatch _watch = Stopwatch.StartNew();
        private int _warnings, _errors;
        private bool _disposed;

        public LogTransaction(string name, IWin32Window owner = null)
        {
            _name = name;
            _outer = _current;
            _current = this;
            Log.Info($"Transaction '{name}' started.", "Start");
        }

        internal static void Count(string level)
        {
            for (var t = _current; t != null; t = t._outer)
            {
                if (level == "WARN") t._warnings++;
                else if (level == "ERROR") t._errors++;
            }
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _watch.Stop();
            if (_current == this) _current = _outer;
            Log.Info($"Transaction '{_name}' ended after {_watch.Elapsed}: {_warnings} warning(s), {_errors} error(s).", "End");
        }
    }
}

namespace SYBETRO.Tools
{
    /// <summary>
    /// Lets "DLog.Logger" / "DLog.LogManager" resolve in files that import SYBETRO.Tools and
    /// SYBETRO.Tools.LoggingSystem but not the DLog namespace itself (a using directive does not
    /// bring nested namespaces into scope).
    /// </summary>
    public static class DLog
    {
        public sealed class Logger : LoggingSystem.DLog.Logger
        {
            internal Logger(string className) : base(className) { }
        }

        public static class LogManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static Logger GetCurrentClassLogger() => new Logger(LoggingSystem.DLog.LogManager.CallerClass(2));
        }
    }
}
