// Replacement of the macro-command library, written from this project's calls: commands, their macro text and their execution.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace MsclEngine
{
    /// <summary>A list of macro lines (and appended commands) executed in order.</summary>
    [Serializable]
    public abstract class CommandBase
    {
        [Flags]
        public enum ExecutionOptions
        {
            Default = 0,
            Quiet = 1,
            QUITE = Quiet,
            Silent = 2,
            SkipLoggerEntry = 4,
            MsclMacroExecution = 8,
            OUTPUT_RESULTS = 16,
            WaitForPwAndCommandFinished = 32,
            KeepParsing = 64,
            ShowTextField = 128,
            ToplevelOnly = 256,
        }

        // Each item is a Line or an appended CommandBase.
        internal readonly List<object> Items = new List<object>();

        /// <summary>When set, lines the host refuses in this command (and what is appended to it) do not make Execute fail.</summary>
        public bool DisableAdvancedErrorChecking { get; set; }

        /// <summary>Raised after the command ran, inside the Execute call that ran it (handlers of appended commands first).</summary>
        [field: NonSerialized]
        public event Action OnCommandExecuted;

        /// <summary>Appends another command (null is ignored); returns this command.</summary>
        public CommandBase Append(CommandBase other)
        {
            if (other != null && !ReferenceEquals(other, this)) Items.Add(other);
            return this;
        }

        /// <summary>Sends every line to the host in order, fills the out values, runs the OnCommandExecuted handlers.
        /// Returns false when the host refused a line.</summary>
        public bool Execute(ExecutionOptions options = ExecutionOptions.Default, string context = "")
        {
            var executed = new List<CommandBase>();
            var ok = Run(executed);
            foreach (var c in executed) c.OnCommandExecuted?.Invoke();
            return ok;
        }

        private bool Run(List<CommandBase> executed)
        {
            var ok = true;
            foreach (var item in Items.ToList())
            {
                var itemOk = item is Line line ? line.Send() : ((CommandBase)item).Run(executed);
                ok &= itemOk || DisableAdvancedErrorChecking;
            }
            executed.Add(this);
            return ok;
        }

        /// <summary>The macro text of all lines, one a line.</summary>
        public override string ToString() =>
            string.Join(Environment.NewLine, Items.Select(i => i is Line l ? l.Text : i.ToString()).Where(t => t.Length > 0));

        protected void CopyFrom(CommandBase other)
        {
            if (other == null) return;
            Items.AddRange(other.Items);
            DisableAdvancedErrorChecking = other.DisableAdvancedErrorChecking;
            OnCommandExecuted += other.OnCommandExecuted;
        }
    }

    /// <summary>One macro line: its text, and the out values at their argument positions.</summary>
    [Serializable]
    internal sealed class Line
    {
        public Line(string text, MValue[] outs, bool script = false) { Text = text; Outs = outs; IsScript = script; }

        public string Text { get; }
        public MValue[] Outs { get; }
        public bool IsScript { get; }

        public bool Send()
        {
            if (IsScript) { Host.ReceiveScript(Text); return true; }
            var answers = Host.Receive(Text);
            if (answers == null) return false;
            for (int p = 0; p < Outs.Length && p < answers.Length; p++)
                if (Outs[p] != null && answers[p] != null) Outs[p].Fill(answers[p]);
            return true;
        }
    }

    [Serializable]
    public partial class Command : CommandBase
    {
        public Command() { }

        /// <summary>Copies the lines, options and handlers of another command (null gives an empty command).</summary>
        public Command(CommandBase other) { CopyFrom(other); }

        public new Command Append(CommandBase other) { base.Append(other); return this; }

        public Command AddOnCommandExecuted(Action handler) { OnCommandExecuted += handler; return this; }

        /// <summary>Sends the text as it is.</summary>
        public static Command Custom(string text)
        {
            var c = new Command();
            c.Items.Add(new Line(text ?? string.Empty, new MValue[0], script: true));
            return c;
        }

        // ---- macro text ----

        private static readonly ConcurrentDictionary<string, string[]> ParamNames = new ConcurrentDictionary<string, string[]>();

        /// <summary>The name of the calling factory.</summary>
        private static string N([CallerMemberName] string name = null) => name;

        /// <summary>The one builder of all factories: the method name gives the keywords, the arguments follow.</summary>
        private static Command Make(string method, params object[] args)
        {
            var names = ParamNames.GetOrAdd(method + "/" + args.Length, _ => typeof(Command)
                .GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length)
                ?.GetParameters().Select(p => p.Name).ToArray());
            return Build(Keywords(method), args, names);
        }

        internal static Command Build(string keywords, object[] args, string[] paramNames = null)
        {
            args = args ?? new object[0];
            int n = args.Length;
            while (n > 0 && args[n - 1] == null) n--; // trailing empty arguments are left out
            var outs = new MValue[n];
            var text = new StringBuilder(keywords).Append(" (");
            for (int p = 0; p < n; p++)
            {
                text.Append(p == 0 ? " " : ", ");
                if (args[p] is MValue v)
                {
                    outs[p] = v;
                    if (!IsIdentifier(v.Name)) v.Name = paramNames != null && p < paramNames.Length && IsIdentifier(paramNames[p]) ? paramNames[p] : "v" + (p + 1);
                    text.Append(v.Name);
                }
                else text.Append(Format(args[p]));
            }
            text.Append(n > 0 ? " )" : ")");
            var c = new Command();
            c.Items.Add(new Line(text.ToString(), outs));
            return c;
        }

        /// <summary>Macro form of an in-value: strings quoted and escaped, numbers invariant, lists in braces, null empty.</summary>
        internal static string Format(object value)
        {
            switch (value)
            {
                case null: return string.Empty;
                case string s: return "\"" + Mscl.GetProperMsclVal(s) + "\"";
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                case IEnumerable e:
                    var items = e.Cast<object>().Select(Format).ToList();
                    return items.Count == 0 ? "{ }" : "{ " + string.Join(", ", items) + " }";
                default: return Format(value.ToString());
            }
        }

        /// <summary>Splits a method name into keywords: at capitals, an underscore stays inside its keyword, all upper case.
        /// A digit run ending a keyword is an overload suffix and is dropped (Points5 -> POINTS), except before a
        /// lone capital that closes the keyword (Create3DPoint -> CREATE3D POINT).</summary>
        internal static string Keywords(string name)
        {
            var words = new List<string>();
            var cur = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                var c = name[i];
                if (char.IsUpper(c) && cur.Length > 0 && cur[cur.Length - 1] != '_'
                    && !(char.IsDigit(cur[cur.Length - 1]) && (i + 1 >= name.Length || !char.IsLower(name[i + 1]))))
                {
                    words.Add(cur.ToString());
                    cur.Clear();
                }
                cur.Append(c);
            }
            if (cur.Length > 0) words.Add(cur.ToString());
            return string.Join(" ", words.Select(w => (w.Any(char.IsLetter) ? w.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9') : w).ToUpperInvariant()));
        }

        internal static bool IsIdentifier(string s) =>
            !string.IsNullOrEmpty(s) && (char.IsLetter(s[0]) || s[0] == '_') && s.All(c => char.IsLetterOrDigit(c) || c == '_')
            && s != "NaN" && s != "Infinity";
    }
}
