/*
 * Parses command-line arguments into named parameters once, in the constructor, and serves them by
 * name afterwards. A switch takes its value from after "=" or ":", or else from the next bare
 * argument; if another switch or the end follows instead, it is stored as "true". The first value
 * seen for a name is kept and later ones are ignored.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace Valsato.Model.Builder {
    public class Arguments {
        private StringDictionary Parameters;

        public Arguments(string[] Args) {
            Parameters = new StringDictionary();

            // Splits off a leading "-", "--" or "/" and the "=" or ":" right after the name, so later
            // separators stay in the value: "-output:C:\x.cs" gives "", "output", "C:\x.cs". A value
            // such as "C:\x.cs" or "/home/x.cs" is not split.
            Regex paramRegex = new Regex(@"^-{1,2}|^/(?=\w+(?:[=:]|$))|(?<=^(?:-{1,2}|/)\w+)[=:]", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // Strips at most one quote character from each end, so "'a b'" gives a b.
            Regex unquoteRegex = new Regex(@"^['\""]?(.*?)['\""]?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Switch name still waiting for a value from the next argument; null when none is
            // pending.
            string ArgParam = null;

            foreach (string Arg in Args) {
                // The limit of 3 keeps later separators inside the value: a bare value yields one
                // piece, "-code" two ("", "code"), and "-code=x" three.
                string[] Splitted = paramRegex.Split(Arg, 3);

                switch (Splitted.Length) {
                    // Arg = ""
                    case 1:
                    // Arg = stglt234.wimd l=fr -code ...
                    if (ArgParam != null) {
                        // Only the first value for a name is kept; a bare argument with no pending
                        // switch is dropped.
                        if (!Parameters.ContainsKey(ArgParam)) {
                            Splitted[0] = unquoteRegex.Replace(Splitted[0], "$1");
                            Parameters.Add(ArgParam, Splitted[0]);
                        }

                        ArgParam = null;
                    }
                    break;

                    // Arg = -code
                    case 2:
                    // Arg = +int
                    case 3:
                    // Arg = -param1=value1
                    // Arg = -param1:"value1"
                    if (ArgParam != null) {
                        // The pending switch got no value before this one, so it becomes a flag.
                        if (!Parameters.ContainsKey(ArgParam))
                            Parameters.Add(ArgParam, "true");
                    }
                    ArgParam = Splitted[1];
                    if (Splitted.Length == 3) {
                        if (!Parameters.ContainsKey(ArgParam)) {
                            Splitted[2] = unquoteRegex.Replace(Splitted[2], "$1");
                            Parameters.Add(ArgParam, Splitted[2]);
                        }
                        ArgParam = null;
                    }
                    break;
                }
            }

            // A switch in the last position has nothing after it, so it is stored as "true".
            if (ArgParam != null) {
                if (!Parameters.ContainsKey(ArgParam))
                    Parameters.Add(ArgParam, "true");
            }
        }

        public string this[string Param] {
            get {
                // Returns null for a name that was never given.
                return Parameters[Param];
            }
        }

        /// <summary>
        /// Leaves Value unchanged and returns false when the name is missing.
        /// </summary>
        public bool TryGetParam(string Param, ref string Value) {
            string s = Parameters[Param];
            if (s == null) {
                return false;
            }

            Value = s;

            return true;
        }
    }
}
