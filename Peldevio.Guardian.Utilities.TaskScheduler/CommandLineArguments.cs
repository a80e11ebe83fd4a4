/*
 * Parses command-line tokens into a case-insensitive map from names to values, which callers read
 * through an indexer. Each token is split on a leading dash, double dash or slash and on an equals
 * sign or colon. The number of pieces decides whether the token is a bare value, a name, or a name
 * with its value. A name with no value becomes "true", and the first value given for a name is
 * kept.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace Peldevio.Guardian.Utilities.TaskScheduler
{
    internal sealed class CommandLineArguments
    {
        /// <summary>
        /// StringDictionary treats keys without regard to case, so -TaskName and -taskname reach
        /// the same entry.
        /// </summary>
        private readonly StringDictionary _parameters;

        public CommandLineArguments(params string[] args)
        {
            _parameters = new StringDictionary();

            // With a split count of 3, "-action=kill" gives an empty piece, "action" and "kill";
            // "-action" gives two pieces, and "kill" alone gives one.
            var splitter = new Regex(@"^-{1,2}|^/|=|:",
                                              RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Strips at most one leading and one trailing quote, so "'kill'" yields kill.
            var remover = new Regex(@"^['""]?(.*?)['""]?$",
                                             RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Holds a name that has been read but has not yet received a value from a following
            // token.
            string param = null;

            foreach (var arg in args)
            {
                var parts = splitter.Split(arg, 3);

                switch (parts.Length)
                {
                    // Found a value (for the last parameter found (space separator))
                    case 1:
                        if (param != null)
                        {
                            if (!_parameters.ContainsKey(param))
                            {
                                parts[0] = remover.Replace(parts[0], "$1");
                                _parameters.Add(param, parts[0]);
                            }
                            // Cleared so that a second bare value is skipped rather than given to
                            // the same name.
                            param = null;
                        }
                        // else Error: no parameter waiting for a value (skipped)
                        break;

                    // Found just a parameter
                    case 2:
                        // The last parameter still was waiting for a value, but none was found so make it a boolean
                        if (param != null && !_parameters.ContainsKey(param))
                            _parameters.Add(param, "true");
                        // The name waits here; the next token decides whether it gets a value or
                        // becomes "true".
                        param = parts[1];
                        break;

                    // Parameter with enclosed value
                    case 3:
                        // The last parameter still was waiting for a value
                        // but none was found so make it a boolean
                        if (param != null && !_parameters.ContainsKey(param))
                            _parameters.Add(param, "true");

                        param = parts[1];

                        // Remove possible enclosing characters (",')
                        if (!_parameters.ContainsKey(param))
                        {
                            parts[2] = remover.Replace(parts[2], "$1");
                            _parameters.Add(param, parts[2]);
                        }

                        param = null;
                        break;
                }
            }
            // Assume a trailing boolean parameter without an argument
            if (param != null && _parameters.ContainsKey(param) == false)
                _parameters.Add(param, "true");
        }

        public string this[string param]
        {
            get { return _parameters[param]; }
        }
    }
}
