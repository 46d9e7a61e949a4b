/*
 * Consumes a command-line token list from the front: a positional name, an expected "-key value"
 * pair, or a run of such pairs. Every read rebinds _args to a deferred Skip over what remains, so
 * all parsers handed the same reader share one cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXDEFEN.Jobs.Worker;

internal class ArgsReader
{
    private IEnumerable<string> _args;

    public ArgsReader(string[] args)
    {
        _args = args;
    }

    /// <summary>
    /// True once every token has been consumed; the section loop in AddServicesFromArgs stops on
    /// it.
    /// </summary>
    public bool IsEmpty => !_args.Any();

    public void Insert(params string[] toInsert)
    {
        // Puts tokens ahead of what remains, so Insert("transport", "console") makes the next
        // ReadNextName return "transport".
        _args = toInsert.Concat(_args);
    }

    public string ReadNextName()
    {
        string result;
            
        // First throws InvalidOperationException when no tokens remain.
        result = _args.First();
        _args = _args.Skip(1);
            
        return result;
    }

    public bool TryReadValue(string key, out string value)
    {
        // Matching ignores case, so for key "format" the token "-FORMAT" also matches.
        key = $"-{key}";

        var keyValuePairs = _args;
            
        // A missing next token, or one without a leading dash, means the optional key is absent
        // and nothing is consumed.
        if (keyValuePairs.FirstOrDefault() is not { } nextKey || !nextKey.StartsWith("-"))
        {
            value = null;
                
            return false;
        }

        keyValuePairs = keyValuePairs.Skip(1);

        // A dash token that is not this key is an error, not an absent value.
        if (nextKey.ToLower() != key.ToLower())
        {
            throw new ArgumentException($"Expected key \"{key}' but got \"{nextKey}\".");
        }

        // If the key is the last token, false is returned and, because _args is only reassigned
        // below, the key stays unconsumed.
        if ((value = keyValuePairs.FirstOrDefault()) == null)
        {
            return false;
        }

        keyValuePairs = keyValuePairs.Skip(1);

        _args = keyValuePairs;

        return true;
    }

    public string ReadValue(string key)
    {
        string result;

        key = $"-{key}";
            
        result = _args.First();
        _args = _args.Skip(1);

        if (result.ToLower() != key.ToLower())
        {
            throw new ArgumentException($"Expected key \"{key}' but got \"{result}\".");
        }
            
        result = _args.First();
        _args = _args.Skip(1);

        return result;
    }

    public Dictionary<string, string> ReadKeysAndValues()
    {
        var keyValuePairs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        // Reads pairs until the end or a token without a dash: ["-path","a.txt","-Mode","x","run"]
        // yields {path: a.txt, Mode: x} and leaves "run". Duplicate keys are found ignoring case;
        // a key with no following token throws from First.
        while (_args.Any() && _args.First().StartsWith("-"))
        {
            var key = _args.First().Substring(1);
            _args = _args.Skip(1);
                
            if (keyValuePairs.ContainsKey(key))
            {
                throw new ArgumentException($"Key \"{key}\" specified more than once.");
            }
                
            var value = _args.First();
            _args = _args.Skip(1);
                
            keyValuePairs.Add(key, value);
        }

        return keyValuePairs;
    }
}
