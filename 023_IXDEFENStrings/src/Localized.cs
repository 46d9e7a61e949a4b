/*
 * Loads one set of localized strings from XML resources embedded in an assembly and serves them as
 * a read-only dictionary. FromAssembly finds the resources named for a locale, picks the one
 * nearest the current UI culture, and parses its string elements into a concurrent dictionary.
 * Default caches the first assembly loaded this way and returns that result afterwards. The
 * culture is fixed at load time, so later changes to CurrentUICulture do not switch the strings.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;

namespace IXDEFEN.Strings
{
    /// <summary>
    /// Pairs a resource name with the culture parsed from that name.
    /// </summary>
    internal struct LocalizedResource
    {
        public CultureInfo Culture;
        public string Path;

        public override string ToString()
        {
            return $"({Culture} - {Path})";
        }
    }

    public class Localized : ILocalized, IReadOnlyDictionary<string, string>
    {
        readonly ConcurrentDictionary<string, string> _strings;

        Localized(Dictionary<string, string> strings)
        {
            _strings = new ConcurrentDictionary<string, string>(strings);
        }

        static ILocalized _default;

        public static ILocalized Default
        {
            get
            {
                if (_default == null)
                {
                    // The calling assembly is whichever assembly first reads Default; later
                    // callers get the same cached instance.
                    _default = FromAssembly(Assembly.GetCallingAssembly());
                }
                return _default;
            }
        }

        public static ILocalized FromAssembly(Assembly assembly)
        {
            var allResourceNames = assembly.GetManifestResourceNames();
            // Matches names such as "App.Strings.en-US.xml" or "App.Strings.zh-Hans-CN.xml",
            // capturing the locale; a captured name that is not a known culture makes
            // GetCultureInfo throw.
            var languageExpression = new Regex(@"\.Strings\.(?<locale>[a-z]{2,3}(?:-[A-Za-z]{4})?(?:-[A-Z]{2})?)\.xml$", RegexOptions.IgnoreCase);
            var localizedStrings = allResourceNames.Select((name, index) => new {
                Path = allResourceNames[index],
                Match = languageExpression.Match(name)
            }).Where(match => match.Match.Success).Select(match => new LocalizedResource
            {
                Culture = CultureInfo.GetCultureInfo(match.Match.Groups["locale"].Value),
                Path = match.Path
            }).ToArray();

            if (!localizedStrings.Any())
            {
                throw new InvalidOperationException("No localized string resources found in assembly.");
            }

            var resourceIdentifier = GetBestFitCulture(localizedStrings);     

            using (var stream = assembly.GetManifestResourceStream(resourceIdentifier.Path))
            {
                var document = XDocument.Load(stream);
                // Each string element needs a key attribute; a repeated key makes ToDictionary
                // throw.
                var localized = new Localized(document.Root.Elements("string").ToDictionary(e => e.Attribute("key").Value, e => e.Value));

                return localized;
            }
        }
        
        static LocalizedResource GetBestFitCulture(LocalizedResource[] localized)
        {
            // Two resources with the same culture make ToDictionary throw.
            var localizedStrings = localized.ToDictionary(l => l.Culture, l => l);
            // Walks the parent chain: for de-AT it tries de-AT, then de, and stops at the
            // invariant culture.
            for (var culture = CultureInfo.CurrentUICulture; culture != CultureInfo.InvariantCulture; culture = culture.Parent)
            {
                if (localizedStrings.TryGetValue(culture, out var resourceIdentifier))
                {
                    return resourceIdentifier;
                }
            }

            // With no match, falls back to the first matching resource in manifest order.
            return localized.First();
        }

        public string Get(string key, CultureInfo culture)
        {
            // A missing key returns the key itself rather than failing.
            if (_strings.TryGetValue(key, out string value))
            {
                return value;
            }

            return key;
        }

        public string Get(string key)
        {
            return Get(key, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Unlike ContainsKey and TryGetValue, the indexer never throws for a missing key.
        /// </summary>
        public string this[string key] => Get(key);

        public IEnumerable<string> Keys => _strings.Keys;

        public IEnumerable<string> Values => _strings.Values;

        public int Count => _strings.Count;

        public bool ContainsKey(string key)
        {
            return _strings.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _strings.GetEnumerator();
        }

        public bool TryGetValue(string key, out string value)
        {
            return _strings.TryGetValue(key, out value);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
