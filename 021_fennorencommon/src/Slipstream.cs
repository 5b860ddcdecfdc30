/*
 * Substitutes a real contact key for either placeholder constant in a text.
 */
using System.Text.RegularExpressions;

namespace fennoren.common
{
    public static class Slipstream
    {
        public const string ContactKey = "ReplaceKeyXXXX";

        // this needs to be kept around for back-compat reasons
        public const string LegacyContactKey = "Replace6F6E4C0D-C85E-4FC8-B46E-904E9198A2B1";

        public static string ReplaceContactKey(string content, string actualContactKey)
        {
            // The alternation replaces every occurrence of either placeholder in a single pass.
            return new Regex($"({LegacyContactKey}|{ContactKey})").Replace(content, actualContactKey);
        }
    }
}
