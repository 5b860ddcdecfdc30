/*
 * A whitespace-only string test placed in namespace System, so callers need no extra using.
 */
namespace System
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(string value)
        {
            return string.IsNullOrEmpty(value) || value.Trim().Length == 0;
        }
    }
}
