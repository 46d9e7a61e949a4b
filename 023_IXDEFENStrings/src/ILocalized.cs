/*
 * Contract for looking up a localized string by key and culture.
 */
using System.Globalization;

namespace IXDEFEN.Strings
{
    public interface ILocalized
    {
        string Get(string key);
        string Get(string key, CultureInfo culture);
    }
}
