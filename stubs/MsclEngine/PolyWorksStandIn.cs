// Plain stand-in for the host (not a rebuilt host): it logs the macro lines it receives, stores lines without out
// values and answers queries from what it stored or loaded from a project-state file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace MsclEngine
{
    /// <summary>
    /// The one stand-in host of the process. A line with no out values is stored under its keyword path; a line with out
    /// values (a query) reads the path with a trailing GET dropped: the newest stored line whose arguments equal the
    /// query's in-arguments at the same positions (a one-name list equals that name) answers, each out value taking the
    /// stored argument at its own position. Without such a line the query is refused. Custom scripts are only logged.
    /// </summary>
    public static class PolyWorksStandIn
    {
        private static readonly List<string> log = new List<string>();
        private static readonly List<Parsed> stored = new List<Parsed>();
        private static readonly object gate = new object();

        /// <summary>Every line received so far, in order, as text (a copy).</summary>
        public static IReadOnlyList<string> Log { get { lock (gate) return log.ToList(); } }

        /// <summary>Forgets the log and everything stored.</summary>
        public static void Clear()
        {
            lock (gate)
            {
                log.Clear();
                stored.Clear();
            }
        }

        /// <summary>Loads a project-state file: one stored line a line, # starts a comment.</summary>
        public static void LoadState(string path) => LoadStateText(File.ReadAllText(path));

        /// <summary>Loads project-state text: one stored line a line, # starts a comment.</summary>
        public static void LoadStateText(string text)
        {
            var lines = (text ?? string.Empty).Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                var line = StripComment(lines[i]).Trim();
                if (line.Length == 0) continue;
                try { Store(line); }
                catch (FormatException e) { throw new FormatException($"State line {i + 1}: {e.Message}", e); }
            }
        }

        /// <summary>Stores one macro line (keywords, then arguments in parentheses; no out values) as if the host had been told it.</summary>
        public static void Store(string line)
        {
            var p = Parse(line) ?? throw new FormatException("Not a macro line: " + line);
            if (p.Args.Any(a => a is Var)) throw new FormatException("A stored line has no out values: " + line);
            lock (gate) stored.Add(p);
        }

        /// <summary>Receives one line: logs it; stores it, answers it (answers by argument position), or refuses it (null).</summary>
        internal static object[] Receive(string line)
        {
            lock (gate) return ReceiveLocked(line);
        }

        private static object[] ReceiveLocked(string line)
        {
            log.Add(line);
            var q = Parse(line);
            if (q == null) return new object[0]; // not a plain macro line: accepted
            if (!q.Args.Any(a => a is Var))
            {
                stored.Add(q);
                return new object[0];
            }
            var path = q.Path.EndsWith(" GET") ? q.Path.Substring(0, q.Path.Length - 4) : q.Path;
            for (int s = stored.Count - 1; s >= 0; s--)
            {
                var st = stored[s];
                if (st.Path != path || !Matches(q.Args, st.Args)) continue;
                return q.Args.Select((a, i) => a is Var && i < st.Args.Count ? st.Args[i] : null).ToArray();
            }
            return null;
        }

        /// <summary>Receives a script sent as it is: logs its lines and accepts it.</summary>
        internal static void ReceiveScript(string text)
        {
            lock (gate)
                foreach (var l in text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries))
                    if (l.Trim().Length > 0) log.Add(l);
        }

        private static bool Matches(List<object> query, List<object> line)
        {
            for (int i = 0; i < query.Count; i++)
                if (!(query[i] is Var) && !ArgEquals(query[i], i < line.Count ? line[i] : null)) return false;
            return true;
        }

        private static bool ArgEquals(object a, object b)
        {
            if (a is List<string> la && la.Count == 1) a = la[0];
            if (b is List<string> lb && lb.Count == 1) b = lb[0];
            if (a is List<string> x && b is List<string> y) return x.SequenceEqual(y);
            return Equals(a, b);
        }

        // ---- parser of the macro line format: KEY WORDS ( arg, arg, ... ) ----

        private sealed class Parsed
        {
            public string Path;
            public List<object> Args = new List<object>();
        }

        private sealed class Var
        {
            public Var(string name) { Name = name; }
            public string Name { get; }
        }

        private static string StripComment(string line)
        {
            bool inString = false;
            for (int i = 0; i < line.Length; i++)
            {
                if (inString && line[i] == '\\') i++;
                else if (line[i] == '"') inString = !inString;
                else if (!inString && line[i] == '#') return line.Substring(0, i);
            }
            return line;
        }

        /// <summary>Parses a macro line; null when the text is not one.</summary>
        private static Parsed Parse(string line)
        {
            int i = 0;
            var words = new List<string>();
            while (true)
            {
                SkipSpace(line, ref i);
                var w = ReadWord(line, ref i);
                if (w == null) break;
                words.Add(w.ToUpperInvariant());
            }
            if (words.Count == 0) return null;
            var p = new Parsed { Path = string.Join(" ", words) };
            if (i >= line.Length) return p;
            if (line[i] != '(') return null;
            i++;
            SkipSpace(line, ref i);
            if (i < line.Length && line[i] == ')') i++;
            else
            {
                while (true)
                {
                    if (!TryReadValue(line, ref i, true, out var v)) return null;
                    p.Args.Add(v);
                    SkipSpace(line, ref i);
                    if (i >= line.Length) return null;
                    if (line[i++] == ')') break;
                    if (line[i - 1] != ',') return null;
                }
            }
            SkipSpace(line, ref i);
            return i == line.Length ? p : null;
        }

        private static bool TryReadValue(string s, ref int i, bool allowVar, out object value)
        {
            value = null;
            SkipSpace(s, ref i);
            if (i >= s.Length) return false;
            var c = s[i];
            if (c == ',' || c == ')' || c == '}') return true; // empty argument
            if (c == '"')
            {
                var sb = new StringBuilder();
                for (i++; i < s.Length && s[i] != '"'; i++)
                {
                    if (s[i] == '\\' && i + 1 < s.Length) sb.Append(s[i++]);
                    sb.Append(s[i]);
                }
                if (i >= s.Length) return false;
                i++;
                value = Mscl.GetOriginaMsclVal(sb.ToString());
                return true;
            }
            if (c == '{')
            {
                var list = new List<string>();
                i++;
                SkipSpace(s, ref i);
                if (i < s.Length && s[i] == '}') { i++; value = list; return true; }
                while (true)
                {
                    if (!TryReadValue(s, ref i, false, out var item)) return false;
                    list.Add(item is double d ? d.ToString("R", CultureInfo.InvariantCulture) : (string)item ?? string.Empty);
                    SkipSpace(s, ref i);
                    if (i >= s.Length) return false;
                    if (s[i++] == '}') break;
                    if (s[i - 1] != ',') return false;
                }
                value = list;
                return true;
            }
            int start = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || "+-._".IndexOf(s[i]) >= 0)) i++;
            var token = s.Substring(start, i - start);
            if (token.Length == 0) return false;
            if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) { value = number; return true; }
            if (token == "NaN" || token == "Infinity" || token == "-Infinity")
            {
                value = token == "NaN" ? double.NaN : token == "Infinity" ? double.PositiveInfinity : double.NegativeInfinity;
                return true;
            }
            if (allowVar && (char.IsLetter(token[0]) || token[0] == '_') && token.All(ch => char.IsLetterOrDigit(ch) || ch == '_'))
            {
                value = new Var(token);
                return true;
            }
            return false;
        }

        private static string ReadWord(string s, ref int i)
        {
            int start = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
            return i > start ? s.Substring(start, i - start) : null;
        }

        private static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }
    }

    /// <summary>Where the library sends its lines: the stand-in.</summary>
    internal static class Host
    {
        public static object[] Receive(string line) => PolyWorksStandIn.Receive(line);
        public static void ReceiveScript(string text) => PolyWorksStandIn.ReceiveScript(text);
    }
}
