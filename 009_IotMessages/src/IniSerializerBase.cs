/*
 * Reads and writes typed settings in an INI-style file through the native GetPrivateProfileString
 * and WritePrivateProfileString calls. The constructor fixes the file path, using either the
 * LoggingConstants contact data file or a given folder and file name. Typed reads go through the
 * string read and parse the result, falling back to the given default when parsing fails. Writes
 * create the settings folder first, and dates are written in the invariant culture so
 * ReadDateValue can parse them back.
 */
using System.Globalization;
using System.IO;
using System.Text;
using fennoren.common;

namespace IotMessages
{
    /// <summary>
    /// Base logic for reading windows Ini like serialized files
    /// </summary>
    public abstract class IniSerializerBase
    {
        /// <summary>
        /// This folder is created on demand before each write.
        /// </summary>
        private readonly string _settingsFolder;
        private readonly string _settingsFilePath;

        /// <summary>
        /// The default constructor points at LoggingConstants.ContactDataFile inside
        /// LoggingConstants.SettingsFolder.
        /// </summary>
        protected IniSerializerBase()
        {
            _settingsFolder = LoggingConstants.SettingsFolder;
            _settingsFilePath = LoggingConstants.ContactDataFile;
        }

        protected IniSerializerBase( string settingsFolder, string settingsFilename )
        {
            _settingsFolder = settingsFolder;
            _settingsFilePath = Path.Combine(settingsFolder, settingsFilename);
        }

        /// <summary>
        /// Value holds the key name within the section, not the stored data.
        /// </summary>
        protected class SectAndValue
        {
            public SectAndValue(string section, string value)
            {
                Section = section;
                Value = value;
            }

            public string Section { get; }
            public string Value { get; }
        }

        protected string ReadValue(SectAndValue sectAndVal, string defaultValue)
        {
            // Uses a 1024-character buffer, so longer stored values come back truncated.
            var returnValue = new StringBuilder(1024);
            // A return of zero means nothing was copied, which happens for an empty value or a
            // missing key with an empty default. In that case this overload returns an empty
            // string rather than the default.
            if( NativeMethods.GetPrivateProfileString(sectAndVal.Section, sectAndVal.Value, defaultValue, returnValue, (uint)returnValue.Capacity, _settingsFilePath) == 0 )
            {
                // error
                return string.Empty;
            }
            return returnValue.ToString();
        }

        protected bool ReadValue(SectAndValue sectAndVal, bool defaultValue)
        {
            // A stored "True" or "false" parses; anything else, such as "yes", gives defaultValue.
            return bool.TryParse(ReadValue(sectAndVal, defaultValue.ToString()), out var retVal) ? retVal : defaultValue;
        }

        protected int ReadValue(SectAndValue sectAndVal, int defaultValue)
        {
            // A stored "12a" fails to parse and yields defaultValue.
            return int.TryParse(ReadValue(sectAndVal, defaultValue.ToString()), out var retVal) ? retVal : defaultValue;
        }

        protected bool WriteSetting(SectAndValue sectAndVal, string newValue)
        {
            // The folder is created first so the native write has a directory to put the file in.
            if (!Directory.Exists(_settingsFolder))
            {
                Directory.CreateDirectory(_settingsFolder);
            }
            return NativeMethods.WritePrivateProfileString(sectAndVal.Section, sectAndVal.Value, newValue, _settingsFilePath);
        }

        protected bool WriteSetting(SectAndValue sectAndVal, bool newValue)
        {
            return WriteSetting(sectAndVal, newValue.ToString());
        }

        protected int ReadIntValue(string section, string valueName, int defaultValue)
        {
            var returnValue = new StringBuilder(1024);

            // Unlike the string overload, a zero-length result here gives back defaultValue.
            if (NativeMethods.GetPrivateProfileString(section, valueName, defaultValue.ToString(), returnValue,
                    (uint) returnValue.Capacity, _settingsFilePath) == 0)
            {
                // error
                return defaultValue;
            }

            if (!int.TryParse(returnValue.ToString(), out var retVal))
            {
                return defaultValue;
            }

            return retVal;
        }

        protected System.DateTime? ReadDateValue(string section, string valueName)
        {
            var returnValue = new StringBuilder(1024);

            // A null default means a missing key produces zero characters, so the method returns
            // null.
            if (NativeMethods.GetPrivateProfileString(section, valueName, null, returnValue,
                    (uint)returnValue.Capacity, _settingsFilePath) == 0)
            {
                // error
                return null;
            }

            // Parses in the invariant culture to match the DateTime WriteSetting overload;
            // returning .Date drops the time of day.
            if (!System.DateTime.TryParse(returnValue.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var retVal))
            {
                return null;
            }

            return retVal.Date;
        }

        protected bool WriteSetting(SectAndValue sectAndVal, int newValue)
        {
            return WriteSetting(sectAndVal, newValue.ToString());
        }

        protected void WriteSetting(SectAndValue sectAndVal, System.DateTime newValue)
        {
            // The invariant-culture text includes the time of day, but ReadDateValue keeps only
            // the date part.
            WriteSetting(sectAndVal, newValue.ToString(CultureInfo.InvariantCulture));
        }
    }
}
