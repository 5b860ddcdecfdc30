using System;

namespace IotMessages
{
    /// <summary>
    /// Each device gets its own INI section holding a count and the day that count belongs to. A
    /// count from an earlier day reads as zero, but it stays in the file until the next write.
    /// </summary>
    public class IniAlertsDataSource : IniSerializerBase, IAlertCountDataSource
    {
        /// <summary>
        /// The default file name for the alerts settings.
        /// </summary>
        public const string AlertFileName = "AlertsConfig.ini";

        /// <summary>
        /// Section constant for the alert section of the file.
        /// </summary>
        protected const string AlertCount = "Count";
        /// <summary>
        /// Section constant for the alert section of the file.
        /// </summary>
        protected const string AlertDate = "Date";

        public IniAlertsDataSource()
            : base(LoggingConstants.SettingsFolder, AlertFileName )
        {
        }

        public IniAlertsDataSource(string settingsFolder, string settingsFilename )
            : base(settingsFolder, settingsFilename)
        {
        }

        public int ReadAlertCount(Guid productId, string serNum, DateTime date )
        {
            string section = CreateAlertSection(productId, serNum);

            var dateFound = this.ReadDateValue(section, AlertDate);

            //if the date is current then we can read the proper alert count, if not we need to start over at 0
            if (!dateFound.HasValue || dateFound.Value != date.Date ) return 0;

            // Reached only when the stored date matches the requested calendar day; a missing
            // count key reads as 0.
            return this.ReadIntValue(section, AlertCount, 0);
        }

        private static string CreateAlertSection(Guid productId, string serNum)
        {
            // The Guid uses its default hyphenated form, so a section looks like
            // "AlertsFor<guid>.SN42".
            return $"AlertsFor{productId}.{serNum}";
        }

        /// <summary>
        /// Reads the alert count for a device and increments it
        /// </summary>
        /// <param name="productId">Product Guid</param>
        /// <param name="serNum">device serial number</param>
        /// <param name="date">Date of the alert</param>
        public void AddOneToDeviceCount(Guid productId, string serNum, DateTime date)
        {
            string section = CreateAlertSection(productId, serNum);
            // Only year, month and day are compared, so the time of day carried by date never
            // resets the count.
            var dateFound = this.ReadDateValue(section, AlertDate);

            //if the date is current then we can read the proper alert count, if not we need to start over at 0
            int countFound = ((!dateFound.HasValue ||
                dateFound.Value.Year != date.Year ||
                dateFound.Value.Month != date.Month ||
                dateFound.Value.Day != date.Day) ? 0 :
                this.ReadIntValue(section, AlertCount, 0));

            // Unchecked means a count at int.MaxValue wraps to int.MinValue instead of throwing.
            this.WriteSetting(new SectAndValue(section, AlertCount), unchecked(countFound + 1));
            // The date is stored after the count, so the next call continues this day's count.
            this.WriteSetting(new SectAndValue(section, AlertDate), date);
        }

        public void ResetAlertDeviceCount( Guid productId, string serNum)
        {
            string section = CreateAlertSection(productId, serNum);

            //write out the section for reinitializing
            this.WriteSetting(new SectAndValue(section, AlertCount), 0);
            // This uses the local clock's day, so an alert dated any other day starts from zero
            // again.
            this.WriteSetting(new SectAndValue(section, AlertDate), DateTime.Now.Date);
        }
    }
}
