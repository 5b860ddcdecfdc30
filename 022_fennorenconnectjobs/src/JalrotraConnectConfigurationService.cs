/*
 * Builds the cloud access settings for configuration downloads and for uploads from
 * iotuploader.ini in the settings folder. Both settings share the credentials profiles file. A
 * TestFolder entry under Uploads selects the test profile and a test upload location that ends in
 * that folder. Otherwise, a DevelopmentConfiguration.ini beside the executing assembly, if
 * present, supplies the profile and locations, and without it the built-in production values are
 * used. The job schedule is set the same way in every case.
 */
using System.IO;
using System.Reflection;
using fennoren.cloud.common;
using fennoren.sydavia.common;
using fennoren.sydavia.common.Settings;
using IotMessages;
using Quartz.Util;
using fennoren.connect.jobs.Interfaces;

namespace fennoren.connect.jobs
{
    [ServiceProvider]
    public class JalrotraConnectConfigurationService : IJalrotraConnectConfigurationService
    {
        public FileAccessConfiguration RemoteConfigurationSettings { get; } = new FileAccessConfiguration();

        public FileAccessConfiguration RemoteUploaderSettings { get; } = new FileAccessConfiguration();
        public JalrotraConnectJobConfiguration JobSchedule { get; set; } = new JalrotraConnectJobConfiguration();

        private static readonly string RootPath = LoggingConstants.SettingsFolder;

        private static readonly string ConfigFile = Path.Combine(RootPath, "iotuploader.ini");

        public JalrotraConnectConfigurationService()
        {
            var configReader = new IniSettings(ConfigFile);

            var testFolder = configReader.GetSetting("Uploads", "TestFolder", "");

            RemoteConfigurationSettings.CredentialsFile = RemoteUploaderSettings.CredentialsFile = LoggingConstants.CredentialsProfilesFile;

            // An empty TestFolder, including the empty default passed to GetSetting, leads to the
            // non-test branches.
            if (testFolder.IsNullOrWhiteSpace())
            {
                // The current directory is used when the assembly location has no directory part.
                var devConfigPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? ".", "DevelopmentConfiguration.ini");

		if (File.Exists(devConfigPath))
		{
                    var devConfig = new IniSettings(devConfigPath);

                    RemoteConfigurationSettings.CredentialsName = RemoteUploaderSettings.CredentialsName = devConfig.GetSetting("JalrotraConnect", "RemoteProfile", "");
                    RemoteUploaderSettings.CloudAddress = devConfig.GetSetting("JalrotraConnect", "RemoteLocation", "");
                    RemoteConfigurationSettings.CloudAddress = devConfig.GetSetting("JalrotraConnect", "RemoteConfigLocation", "");
	        }
		else
		{
	             RemoteConfigurationSettings.CredentialsName = RemoteUploaderSettings.CredentialsName = "DORBEFEN_Production";
                     RemoteUploaderSettings.CloudAddress = "example-uploads";
                     RemoteConfigurationSettings.CloudAddress = "example-masterconfig";
		}
            }
            else
            {
                RemoteConfigurationSettings.CredentialsName = RemoteUploaderSettings.CredentialsName = "DORBEFEN_Test";
                // Example: a TestFolder of abc gives the upload location example-test-uploads/abc.
                RemoteUploaderSettings.CloudAddress = $"example-test-uploads/{testFolder}";
                RemoteConfigurationSettings.CloudAddress = "example-test-masterconfig";
            }

            // new TimeSpan(1, 2, 0, 0) is one day and two hours.
            JobSchedule.StartTime = new System.TimeSpan(1, 2, 0, 0);
            JobSchedule.RepeatInterval = 24;
            JobSchedule.Repeats = -1;
        }
    }
}
