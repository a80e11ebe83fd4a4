/*
 * Turns a tokenized argument array into a case-insensitive name-to-value table, pairing each
 * switch with a value that is either attached to it or given in the next token. The constructor
 * does all the parsing in one pass, carrying a pending switch name from one token to the next. The
 * read-only indexer then answers lookups against the resulting dictionary.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace Peldevio.Guardian
{
    /// <summary>
    /// Represents a parser for tokenized command-line arguments.
    /// </summary>
    public sealed class CommandLineArguments
    {
        #region Fields

        /// <summary>
        /// Contains all parameters passed in to the <see cref="CommandLineArguments"/> constructor.
        /// </summary>
        private readonly StringDictionary _parameters;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new <see cref="CommandLineArguments"/> instance from the specified command-line arguments.
        /// </summary>
        /// <param name="args">An array of tokenized command-line arguments.</param>
        public CommandLineArguments(params string[] args)
        {
            _parameters = new StringDictionary();

            // Splitting on a leading "-", "--" or "/" and on "=" or ":" gives one part for a plain
            // value, two for "-name" (an empty string, then the name) and three for "-name=value".
            // The limit of 3 keeps any later separators inside the value, so "-a=b=c" gives the
            // value "b=c".
            var splitter = new Regex(@"^-{1,2}|^/|=|:", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // Strips at most one quote character from each end, so "'core'" becomes core.
            var remover = new Regex(@"^['""]?(.*?)['""]?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Holds a switch that was seen without an attached value while it waits for the next
            // token to supply one.
            string currentParameter = null;

            foreach (var arg in args)
            {
                var parts = splitter.Split(arg, 3);

                switch (parts.Length)
                {
                    case 1:
                        // Argument is the value of the preceding switch.
                        if (currentParameter != null)
                        {
                            // The first value given for a name wins, and later duplicates are
                            // dropped.
                            if (!_parameters.ContainsKey(currentParameter))
                            {
                                parts[0] = remover.Replace(parts[0], "$1");
                                _parameters.Add(currentParameter, parts[0]);
                            }
                            // A value token that arrives with no pending switch is ignored.
                            currentParameter = null;
                        }
                        break;
                    case 2:
                        // Found a bare switch: '-switch'.
                        if (currentParameter != null && !_parameters.ContainsKey(currentParameter))
                        {
                            // The previous switch got no value before this new switch appeared, so
                            // it is recorded as a flag.
                            _parameters.Add(currentParameter, "true");
                        }

                        currentParameter = parts[1];
                        break;
                    case 3:
                        // Found a switch: '-switch=value'.
                        if (currentParameter != null && !_parameters.ContainsKey(currentParameter))
                        {
                            _parameters.Add(currentParameter, "true");
                        }

                        currentParameter = parts[1];

                        if (!_parameters.ContainsKey(currentParameter))
                        {
                            parts[2] = remover.Replace(parts[2], "$1");
                            _parameters.Add(currentParameter, parts[2]);
                        }

                        currentParameter = null;
                        break;
                }
            }

            // A switch left pending at the end becomes a flag, so ["-service", "core", "-console"]
            // yields service=core and console=true.
            if (currentParameter != null && !_parameters.ContainsKey(currentParameter))
            {
                _parameters.Add(currentParameter, "true");
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the value of the specified parameter, provided it is present in the current parameter set.
        /// </summary>
        /// <param name="param">The case-insensitive name of the parameter whose value should be retrieved.</param>
        /// <returns>A string containing the exact value of the requested parameter, if the specified parameter is
        /// present, otherwise <c>NULL</c>.</returns>
        public string this[string param]
        {
            // StringDictionary keys ignore case, and a missing name returns null, which Program
            // tests for to detect switches that were not given.
            get { return _parameters[param]; }
        }

        #endregion
    }
}
