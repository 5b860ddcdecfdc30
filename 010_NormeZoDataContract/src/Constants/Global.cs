/*
 * Shared defaults: the fallback port returned by DefaultPortResolver.GetPort and a date-time
 * pattern.
 */
namespace NormeZo.DataContract.Constants
{
    public static class Global
    {
        public const int DefaultPort = 9060;
        public const string DefaultDateTimeFormat = "dd/MM/yy HH:mm:ss.fffff";

    }
}
