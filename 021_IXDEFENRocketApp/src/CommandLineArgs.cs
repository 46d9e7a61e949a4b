/*
 * Answers queries over a copy of the command-line arguments. Switch and Parameter match a name in
 * bare, '/' or '-' form, ignoring case. Parameter returns the argument that follows the first
 * match. Parameters returns the value after every '-' or '/' form of the name. Unnamed is computed
 * once and cached. The int and long overloads parse the string result of Parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXDEFEN.RocketApp
{
    public class CommandLineArgs
    {
        private readonly string[] _args;
        private IEnumerable<string> _unnamed;

        public CommandLineArgs(IEnumerable<string> args)
        {
            _args = args.ToArray();
        }

        public static CommandLineArgs FromEnvironment()
            => new CommandLineArgs(Environment.GetCommandLineArgs().Skip(1).ToArray());

        /// <summary>
        /// Every leading '-' and '/' is removed first. Example: '--Verbose' and 'verbose' both give
        /// { Verbose or verbose, '/' form, '-' form }.
        /// </summary>
        private string[] GetNames(string name)
        {
            name = name.TrimStart('-', '/');
            return new[]
            {
                name,
                "/" + name,
                "-" + name,
            };
        }

        public bool Switch(string name, bool defaultValue)
        {
            string[] names = GetNames(name);

            // With defaultValue true this always returns true; the switch can only turn a false
            // default on.
            return _args
                .Where(arg => names.Any(n => n.Equals(arg, StringComparison.InvariantCultureIgnoreCase)))
                .Any() || defaultValue;
        }

        public IEnumerable<string> Parameters(string name)
        {
            // Example: for 'out' with args -out a /OUT b -out, this yields a and then b; the final
            // -out has no value after it and is skipped. A value is consumed, so it is never
            // checked as a name.
            name = name.ToLower();
            for (int i = 0; i < _args.Length;)
            {
                string s = _args[i];
                if (s.StartsWith("-") || s.StartsWith("/"))
                {
                    s = s.Substring(1).ToLower();
                    if (name == s && ++i < _args.Length)
                    {
                        yield return _args[i++];
                        continue;
                    }
                }
                i++;
            }
        }

        public string Parameter(string name, string defaultValue)
        {
            string[] names = GetNames(name);
            // Only the first matching argument counts. If the name is the last argument, this
            // throws instead of returning the default.
            int argIndex = Array.FindIndex(_args, arg => names.Any(n => n.Equals(arg, StringComparison.InvariantCultureIgnoreCase)));
            if (argIndex >= 0)
            {
                if (argIndex + 1 < _args.Length)
                    return _args[argIndex + 1];

                throw new ArgumentException("Missing parameter value");
            }
            return defaultValue;
        }

        public IEnumerable<string> Unnamed
        {
            get
            {
                if (_unnamed is null)
                {
                    List<string> unnamed = new List<string>();
                    string[] args = _args.ToArray();
                    for (int i = 0; i < args.Length; i++)
                    {
                        string arg = args[i];
                        string previousArg = i > 0 ? args[i - 1] : null;
                        // Only '/' counts as a name marker here. Example: a /x b -y c gives a, -y
                        // and c, because b is taken as the value of /x.
                        if (!arg.StartsWith("/") && (previousArg is null || !previousArg.StartsWith("/")))
                            unnamed.Add(arg);
                    }
                    _unnamed = unnamed;
                }
                return _unnamed;
            }
        }

        public int Parameter(string name, int defaultValue)
        {
            string param = Parameter(name, null);

            // int.Parse throws on a value that is not an integer, so a bad value fails rather than
            // falling back to defaultValue.
            if (param != null)
                return int.Parse(param);

            return defaultValue;
        }

        public long Parameter(string name, long defaultValue)
        {
            string param = Parameter(name, null);

            if (param != null)
                return long.Parse(param);

            return defaultValue;
        }
    }
}
