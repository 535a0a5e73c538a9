// Replacement of the macro-command library, written from this project's calls: ICMD, commands named by their nested class path.
using System;
using System.Collections.Generic;

namespace MsclEngine
{
    /// <summary><c>ICMD.A.B.C.Create(...)</c> is the line <c>A B C ( ... )</c>; <c>.Execute(...)</c> builds and executes it.</summary>
    public static class ICMD
    {
        /// <summary>A command node: its keywords are the names of the nested classes from ICMD down to T.</summary>
        public abstract class Node<T> where T : Node<T>
        {
            private static readonly string Keywords = PathOf(typeof(T));

            private static string PathOf(Type t)
            {
                var words = new List<string>();
                for (; t != null && t != typeof(ICMD); t = t.DeclaringType) words.Insert(0, t.Name);
                return string.Join(" ", words);
            }

            public static Command Create(params object[] args) => Command.Build(Keywords, args);
            public static Command Create(out MString value, params object[] args) => Command.Build(Keywords, Prepend(value = new MString(), args));
            public static bool Execute(params object[] args) => Create(args).Execute();
            public static bool Execute(out MString value, params object[] args) => Create(out value, args).Execute();

            private static object[] Prepend(object first, object[] rest)
            {
                var all = new object[(rest?.Length ?? 0) + 1];
                all[0] = first;
                rest?.CopyTo(all, 1);
                return all;
            }
        }

        public sealed class TREEVIEW
        {
            public sealed class OBJECT
            {
                public sealed class PROPERTIES
                {
                    public sealed class NAME : Node<NAME> { }
                }
            }

            public sealed class FEATURE
            {
                public sealed class PROPERTIES
                {
                    public sealed class PROBE
                    {
                        public sealed class THIN_MATERIAL : Node<THIN_MATERIAL>
                        {
                            public sealed class MATERIAL_THICKNESS : Node<MATERIAL_THICKNESS> { }
                        }
                    }
                }
            }

            public sealed class COMPARISON_POINT
            {
                public sealed class PROPERTIES
                {
                    public sealed class USE_OFFSET : Node<USE_OFFSET>
                    {
                        public sealed class GET : Node<GET> { }
                    }

                    public sealed class OFFSET
                    {
                        public sealed class RELATIVE : Node<RELATIVE>
                        {
                            public sealed class GET : Node<GET> { }
                        }
                    }
                }

                public sealed class TRIM
                {
                    public sealed class PROPERTIES
                    {
                        public sealed class PROBE
                        {
                            public sealed class CNC
                            {
                                public sealed class DEPTH : Node<DEPTH> { }
                            }
                        }
                    }
                }
            }
        }
    }
}
