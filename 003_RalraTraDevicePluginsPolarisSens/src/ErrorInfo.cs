/*
 * Builds error text from a title, an optional device serial number and, for nonzero devices, the
 * last error code the native library reports for that device.
 */
using System;
using RalraTra.DevicePlugins.PolarisSensors.CommonData;
using RalraTra.DevicePlugins.PolarisSensors.Properties;

namespace RalraTra.DevicePlugins.PolarisSensors
{
    internal static class ErrorInfo
    {
        /// <summary>
        /// Codes of zero or below, or 1000 and up, count as library codes: -5 and 1000 qualify, 500
        /// does not.
        /// </summary>
        private static bool IsPolarisErrorCode(int errorCode)
        {
            return errorCode <= 0 || errorCode >= 1000;
        }

        public static string GetErrorMessage(ulong deviceId, int result, string messageTitle)
        {
            var title = $"{Environment.NewLine}{Resources.StringErrorCode} {result}";

            // Because title already begins with a newline, a zero device id leaves a blank line
            // before the code text.
            if (deviceId == 0)
                messageTitle += Environment.NewLine + title;
            else
            {
                messageTitle += $"{Environment.NewLine}{Environment.NewLine}{Resources.StringSerNum}: {deviceId},{title}";

                if (IsPolarisErrorCode(result))
                {
                    // Example: result 1002 with a last error of 7 ends the message with "1002-7".
                    PolarisImports.GetLastErrorEvent(deviceId, out _, out var lastErrorCode);

                    if (lastErrorCode != 0)
                    {
                        messageTitle += $"-{lastErrorCode}";
                    }
                }
            }

            return messageTitle;
        }

        public static string GetErrorMessage(ulong deviceId, string messageTitle)
        {
            var title = Environment.NewLine + Resources.StringErrorCode;

            if (deviceId == 0)
                messageTitle += Environment.NewLine + title;
            else
            {
                messageTitle += $"{Environment.NewLine}{Environment.NewLine}{Resources.StringSerNum}: {deviceId},{title}";
                // With no result number, the last error is queried for every nonzero device and
                // appended straight after the code text with no separator.
                PolarisImports.GetLastErrorEvent(deviceId, out _, out var lastErrorCode);

                if (lastErrorCode != 0)
                {
                    messageTitle += $"{lastErrorCode}";
                }
            }

            return messageTitle;
        }
    }
}
