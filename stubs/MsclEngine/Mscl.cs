// Replacement of the macro-command library, written from this project's calls: the string helpers (Mscl) and object-name helpers (MsclTools).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace MsclEngine
{
    public static class Mscl
    {
        /// <summary>Turns any text into a value a macro string can hold: \ " and control characters become escape sequences.</summary>
        public static string GetProperMsclVal(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            var sb = new StringBuilder(text.Length + 8);
            foreach (var c in text)
            {
                switch (c)
                {
                    case '\\': sb.Append(@"\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\n': sb.Append(@"\n"); break;
                    case '\r': sb.Append(@"\r"); break;
                    case '\t': sb.Append(@"\t"); break;
                    default:
                        if (c < ' ' || c == '\u007f') sb.Append(@"\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>Reverses <see cref="GetProperMsclVal"/>; an unknown or cut escape sequence stays as it is.</summary>
        public static string GetOriginaMsclVal(string text)
        {
            if (text == null || text.IndexOf('\\') < 0) return text;
            var sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c != '\\' || i + 1 >= text.Length) { sb.Append(c); continue; }
                switch (text[i + 1])
                {
                    case '\\': sb.Append('\\'); i++; break;
                    case '"': sb.Append('"'); i++; break;
                    case 'n': sb.Append('\n'); i++; break;
                    case 'r': sb.Append('\r'); i++; break;
                    case 't': sb.Append('\t'); i++; break;
                    case 'u' when i + 5 < text.Length && int.TryParse(text.Substring(i + 2, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var code):
                        sb.Append((char)code); i += 5; break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>Cuts a macro value (as made by <see cref="GetProperMsclVal"/>) into pieces of at most max characters,
        /// never inside an escape sequence. Always gives at least one piece.</summary>
        public static List<string> GetMaxLenMsclStrings(string value, int max)
        {
            var pieces = new List<string>();
            value = value ?? string.Empty;
            int start = 0, i = 0;
            while (i < value.Length)
            {
                int unit = EscapeLength(value, i);
                if (i + unit - start > max && i > start)
                {
                    pieces.Add(value.Substring(start, i - start));
                    start = i;
                }
                i += unit;
            }
            if (start < value.Length || pieces.Count == 0) pieces.Add(value.Substring(start));
            return pieces;
        }

        private static int EscapeLength(string s, int i)
        {
            if (s[i] != '\\' || i + 1 >= s.Length) return 1;
            return s[i + 1] == 'u' && i + 5 < s.Length ? 6 : 2;
        }

        public static class PwSystemvariables
        {
            public static string GetTempPath() => Path.GetTempPath();
        }
    }

    public static class MsclTools
    {
        /// <summary>Asks the host (TREEVIEW NAME EXIST) whether an object of that name exists; a refused query means no.</summary>
        public static bool CheckObjectExist(string name)
        {
            return Command.TreeviewNameExist(name, out var exists).Execute(CommandBase.ExecutionOptions.Quiet)
                   && exists.Value > 0;
        }

        /// <summary>The name itself when no object has it yet, else the first free of name_1, name_2, ...</summary>
        public static string GetUniqueObjectName(string name)
        {
            if (!CheckObjectExist(name)) return name;
            for (int i = 1; ; i++)
            {
                var candidate = name + "_" + i.ToString(CultureInfo.InvariantCulture);
                if (!CheckObjectExist(candidate)) return candidate;
            }
        }
    }
}
