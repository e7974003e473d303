/*
 * Adds a Like extension that tests a string against a regular expression, case-insensitive by
 * default.
 */
using System.Text.RegularExpressions;

namespace METS
{
    public static class Expressions
    {
        public static bool Like(this string s, string pattern, RegexOptions options = RegexOptions.IgnoreCase)
        {
            return Regex.IsMatch(s, pattern, options);
        }
    }
}
