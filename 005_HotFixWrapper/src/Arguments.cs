/*
 * Turns command-line arguments into a case-insensitive name-to-value lookup. Each argument is
 * split on a leading '-', '--' or '/' and on the first '=' or ':'. A name with an inline value is
 * stored at once, and a bare name waits to take the next bare argument as its value. A name that
 * gets no value becomes "true". For {"-mode", "s", "/type:uninstall", "-v"} the result is mode=s,
 * type=uninstall, v=true.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace HotFixWrapper
{
    public class Arguments
    {
        /// <summary>
        /// StringDictionary stores keys in lower case, so lookups ignore case; every branch below
        /// keeps only the first value seen for a name.
        /// </summary>
        private StringDictionary Parameters;

        public Arguments(string[] Args)
        {
            Parameters = new StringDictionary();
            Regex Spliter = new Regex(@"^-{1,2}|^/|=|:", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            Regex Remover = new Regex(@"^['""]?(.*?)['""]?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            string Parameter = null;
            string[] Parts;

            foreach (string s in Args)
            {
                // With a limit of three pieces, "-a=b=c" gives {"", "a", "b=c"}, so only the first
                // separator after the name splits; a bare word gives one piece and a lone switch
                // two.
                Parts = Spliter.Split(s, 3);
                switch (Parts.Length)
                {
                    case 1:
                        if (Parameter != null)
                        {
                            if (!Parameters.ContainsKey(Parameter))
                            {
                                // Remover strips one optional quote from each end, so a quoted "x
                                // y" is stored as x y.
                                Parts[0] = Remover.Replace(Parts[0], "$1");
                                Parameters.Add(Parameter, Parts[0]);
                            }
                            Parameter = null;
                        }
                        break;
                    case 2:
                        if (Parameter != null)
                        {
                            if (!Parameters.ContainsKey(Parameter))
                                Parameters.Add(Parameter, "true");
                        }
                        Parameter = Parts[1];
                        break;
                    case 3:
                        if (Parameter != null)
                        {
                            if (!Parameters.ContainsKey(Parameter))
                                Parameters.Add(Parameter, "true");
                        }
                        Parameter = Parts[1];
                        if (!Parameters.ContainsKey(Parameter))
                        {
                            Parts[2] = Remover.Replace(Parts[2], "$1");
                            Parameters.Add(Parameter, Parts[2]);
                        }
                        Parameter = null;
                        break;
                }
            }
            if (Parameter != null)
            {
                if (!Parameters.ContainsKey(Parameter))
                    Parameters.Add(Parameter, "true");
            }
        }

        // Retrieve a parameter value if it exists
        public string this[string Param]
        {
            get
            {
                return Parameters[Param];
            }
        }
    }
}
