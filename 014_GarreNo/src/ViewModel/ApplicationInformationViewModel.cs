/*
 * Supplies read-only values for an application information screen: the entry assembly's version
 * and title, the current thread's culture name, and support and privacy details from resources.
 * Each property is recomputed on every read. AssemblyInfoReader does the assembly attribute
 * lookups.
 */
namespace GarreNo.ViewModel
{
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using GarreNo.Properties;

    public class ApplicationInformationViewModel : ViewModelBase
    {
        public string SoftwareVersion
        {
            get
            {
                var version = Assembly.GetEntryAssembly().GetName().Version;
                return $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
            }
        }

        public string CurrentCulture => Thread.CurrentThread.CurrentCulture.DisplayName;

        public string ApplicationName => AssemblyInfoReader.AssemblyTitle;

        public RelayCommand PrivacyClicked => new RelayCommand(PrivacyWasClicked);

        public string PhoneValue => Resources.SuportPhoneNum;

        public string EmailValue => Resources.SupportEmail;

        public string SupportTitle => Resources.SupportTitle;

        public string SupportValue => Resources.SupportUrl;

        /// <summary>
        /// Opens the privacy address through the shell. Any failure to launch is swallowed, so the
        /// click then does nothing.
        /// </summary>
        private static void PrivacyWasClicked()
        {
            try
            {
                _ = Process.Start(new ProcessStartInfo(Resources.PrivacyUrl) { UseShellExecute = true });
            }
            catch
            {
            }
        }
    }

    public static class AssemblyInfoReader
    {
        public static string AssemblyTitle
        {
            get
            {
                var attribute = Assembly.GetEntryAssembly().GetAssemblyAttribute<AssemblyTitleAttribute>();
                return attribute?.Title;
            }
        }

        public static string AssemblyProduct
        {
            get
            {
                var attribute = Assembly.GetEntryAssembly().GetAssemblyAttribute<AssemblyProductAttribute>();
                return attribute?.Product;
            }
        }

        /// <summary>
        /// Reads attributes declared directly on the assembly. It returns null when T is absent,
        /// and SingleOrDefault throws if more than one is present.
        /// </summary>
        private static T GetAssemblyAttribute<T>(this ICustomAttributeProvider provider) where T : System.Attribute
        {
            return provider.GetCustomAttributes(typeof(T), false).OfType<T>().SingleOrDefault();
        }
    }
}
