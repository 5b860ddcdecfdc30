/*
 * Returns false for a blank contact key. Otherwise it asks the remote configuration store whether
 * "PrivacyPolicy/Index" holds the upper-cased key plus ".json", so "abc" looks for "ABC.json".
 */
using fennoren.cloud.common;
using fennoren.connect.jobs.Interfaces;

namespace fennoren.connect.jobs
{
    public static class UploadChecker
    {
        public static bool CanIUpload(this ICloudServiceProvider cloudService, IJalrotraConnectConfigurationService config, string key)
        {
            if (string.IsNullOrWhiteSpace(key)) {
                return false;
            }

            var checker = cloudService.CreateNewChecker(config.RemoteConfigurationSettings);

            return checker.FileExists("PrivacyPolicy/Index", key.ToUpper() + ".json");
        }
    }
}
