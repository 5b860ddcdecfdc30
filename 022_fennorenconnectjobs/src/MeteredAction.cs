/*
 * Runs an action only when the item's hash code differs from the stored one or a quiet period has
 * passed since the last success. That state is kept per name, in a section of
 * MeteredActionConfiguration.ini in the settings folder. A successful run records the time and the
 * hash code; a failed run records nothing, so the next call tries again.
 */
using System;
using System.Globalization;
using System.IO;
using fennoren.sydavia.common;
using fennoren.sydavia.common.Settings;
using IotMessages;

namespace fennoren.connect.jobs
{
    public class MeteredAction
    {
        private readonly string _sectionName;

        private const string HashCodeKey = "hashCode";
        private const string TimestampKey = "timeStamp";
        private const string MeteredQuietPeriodDaysKey = "meteredQuietPeriodDays";

        private static readonly string RootPath = LoggingConstants.SettingsFolder;

        private readonly string _configFile;
        private readonly ILogger _logger;

        public MeteredAction(string name, ILogger logger)
        {
            _sectionName = name;
            _configFile = Path.Combine(RootPath, "MeteredActionConfiguration.ini");
            _logger = logger;
        }

        public bool Invoke(int hashCode, Func<bool> action)
        {
            var settings = new IniSettings(_configFile);

            //if hashcode not in config file then treat it as 0
            int storedHashCode;
            if (!int.TryParse(settings.GetSetting(_sectionName, HashCodeKey), out storedHashCode)) storedHashCode = 0;

            //if timestamp not found or timestamp is older than a month, replace using default
            DateTime lastActionTimestamp;
            if (!DateTime.TryParse(settings.GetSetting(_sectionName, TimestampKey), DateTimeFormatInfo.InvariantInfo,
                                   DateTimeStyles.None, out lastActionTimestamp)
                || DateTime.Now.Subtract(lastActionTimestamp).TotalDays > 31)
            {
                // default(DateTime) is year 1, so the quiet period always counts as expired.
                lastActionTimestamp = default(DateTime);
            }

            int days;
            // Example: a stored value of 45 becomes 7, while 0 lets any elapsed time above zero
            // days pass.
            if (!int.TryParse(settings.GetSetting(_sectionName, MeteredQuietPeriodDaysKey), out days) ||
                days < 0 || days > 31)
                days = 7;

            _logger?.Info($"[{_sectionName}] Metered action constraints hashCode:{storedHashCode}, meteredQuietPeriodDays:{days}, lastActionTimestamp:{lastActionTimestamp}");

            //checking if the interval has elapsed since last try or if the item changed
            bool quietPeriodExpired = DateTime.Now.Subtract(lastActionTimestamp).TotalDays > days;
            bool isDifferent = hashCode != storedHashCode;

            _logger?.Info($"[{_sectionName}] Item changed:{isDifferent}, Metered quiet period expired:{quietPeriodExpired}");

            // Example: with 7 quiet days, a last success 10 days ago runs the action even for the
            // same hash, while a success 3 days ago with the same hash skips it.
            if (quietPeriodExpired || isDifferent)
            {
                _logger?.Info($"[{_sectionName}] Attempting metered action");

                if (!action.Invoke())
                {
                    _logger?.Warn($"[{_sectionName}] Metered action failure");

                    return false;
                }

                _logger?.Info($"[{_sectionName}] Metered action success");

                // The timestamp is written in round-trip "o" format, which the invariant TryParse
                // above reads back.
                settings.WriteSetting(_sectionName, TimestampKey, DateTime.Now.ToString("o"));
                settings.WriteSetting(_sectionName, HashCodeKey, hashCode.ToString(CultureInfo.InvariantCulture));

                return true;
            }

            _logger?.Info($"[{_sectionName}] Metered action not performed");

            // A skipped action also returns true, so false means only that the action ran and
            // failed.
            return true;
        }
    }
}
