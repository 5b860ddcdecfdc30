namespace GarreNo.Properties
{
    /// <summary>
    ///   Strongly typed access to Properties/Resources.resx (written by hand in the generator's form).
    /// </summary>
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal Resources()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("GarreNo.Properties.Resources", typeof(Resources).Assembly);

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string About => ResourceManager.GetString("About", Culture);
        public static string ThirdPartySoftware => ResourceManager.GetString("ThirdPartySoftware", Culture);
        public static string EULA_txt => ResourceManager.GetString("EULA_txt", Culture);
        public static string PracticeName => ResourceManager.GetString("PracticeName", Culture);
        public static string FirstNameLabel => ResourceManager.GetString("FirstNameLabel", Culture);
        public static string LastNameLabel => ResourceManager.GetString("LastNameLabel", Culture);
        public static string EMailLabel => ResourceManager.GetString("EMailLabel", Culture);
        public static string PhoneLabel => ResourceManager.GetString("PhoneLabel", Culture);
        public static string AddressLabel => ResourceManager.GetString("AddressLabel", Culture);
        public static string CityLabel => ResourceManager.GetString("CityLabel", Culture);
        public static string PostalCodeLabel => ResourceManager.GetString("PostalCodeLabel", Culture);
        public static string StateLabel => ResourceManager.GetString("StateLabel", Culture);
        public static string CountryLabel => ResourceManager.GetString("CountryLabel", Culture);
        public static string BenefitsOfLoggingText => ResourceManager.GetString("BenefitsOfLoggingText", Culture);
        public static string InvalidCode => ResourceManager.GetString("InvalidCode", Culture);
        public static string InvalidEmail_txt => ResourceManager.GetString("InvalidEmail_txt", Culture);
        public static string InvalidPhonenumber_txt => ResourceManager.GetString("InvalidPhonenumber_txt", Culture);
        public static string IsRequired_0_txt => ResourceManager.GetString("IsRequired_0_txt", Culture);
        public static string MaxCharacterLimit_0_1_txt => ResourceManager.GetString("MaxCharacterLimit_0_1_txt", Culture);
        public static string PrivacyUrl => ResourceManager.GetString("PrivacyUrl", Culture);
        public static string SuportPhoneNum => ResourceManager.GetString("SuportPhoneNum", Culture);
        public static string SupportEmail => ResourceManager.GetString("SupportEmail", Culture);
        public static string SupportTitle => ResourceManager.GetString("SupportTitle", Culture);
        public static string SupportUrl => ResourceManager.GetString("SupportUrl", Culture);
        public static string eula_designer => ResourceManager.GetString("eula_designer", Culture);
        public static string AppTitle => ResourceManager.GetString("AppTitle", Culture);
        public static string Version => ResourceManager.GetString("Version", Culture);
        public static string Privacy => ResourceManager.GetString("Privacy", Culture);
        public static string Close => ResourceManager.GetString("Close", Culture);
        public static string Minimize => ResourceManager.GetString("Minimize", Culture);
        public static string Exit => ResourceManager.GetString("Exit", Culture);
        public static string Home => ResourceManager.GetString("Home", Culture);
        public static string Settings => ResourceManager.GetString("Settings", Culture);
        public static string Support => ResourceManager.GetString("Support", Culture);
        public static string KeyCode => ResourceManager.GetString("KeyCode", Culture);
        public static string Join => ResourceManager.GetString("Join", Culture);
        public static string CreateAccount => ResourceManager.GetString("CreateAccount", Culture);
        public static string SignUp => ResourceManager.GetString("SignUp", Culture);
        public static string Copy => ResourceManager.GetString("Copy", Culture);
        public static string KeyCopied => ResourceManager.GetString("KeyCopied", Culture);
        public static string Edit => ResourceManager.GetString("Edit", Culture);
        public static string Save => ResourceManager.GetString("Save", Culture);
        public static string Cancel => ResourceManager.GetString("Cancel", Culture);
        public static string OptInLabel => ResourceManager.GetString("OptInLabel", Culture);
        public static string KeepSharing => ResourceManager.GetString("KeepSharing", Culture);
        public static string StopSharing => ResourceManager.GetString("StopSharing", Culture);
        public static string RegistrationCompleted => ResourceManager.GetString("RegistrationCompleted", Culture);
        public static string EulaNotAvailable => ResourceManager.GetString("EulaNotAvailable", Culture);
    }
}
