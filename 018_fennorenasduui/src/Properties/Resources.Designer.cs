namespace fennoren.asdu.ui.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("fennoren.asdu.ui.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string CriticalEventCategoryString {
            get {
                return ResourceManager.GetString("CriticalEventCategoryString", resourceCulture);
            }
        }
        
        public static string DebugEventCategoryString {
            get {
                return ResourceManager.GetString("DebugEventCategoryString", resourceCulture);
            }
        }
        
        public static string ErrorEventCategoryString {
            get {
                return ResourceManager.GetString("ErrorEventCategoryString", resourceCulture);
            }
        }
        
        public static string InfoEventCategoryString {
            get {
                return ResourceManager.GetString("InfoEventCategoryString", resourceCulture);
            }
        }
        
        public static string NoneEventCategoryString {
            get {
                return ResourceManager.GetString("NoneEventCategoryString", resourceCulture);
            }
        }
        
        public static string WarningEventCategoryString {
            get {
                return ResourceManager.GetString("WarningEventCategoryString", resourceCulture);
            }
        }
        
        public static string SettingsPageViewModel_ExecuteOpenDownloadsFolder_Configuration_Error {
            get {
                return ResourceManager.GetString("SettingsPageViewModel_ExecuteOpenDownloadsFolder_Configuration_Error", resourceCulture);
            }
        }
        
        public static string SettingsPageViewModel_ExecuteOpenDownloadsFolder_Error_creating_download_location {
            get {
                return ResourceManager.GetString("SettingsPageViewModel_ExecuteOpenDownloadsFolder_Error_creating_download_location", resourceCulture);
            }
        }
        
        public static string SoftwarePageViewModel_StatusText_Downloading {
            get {
                return ResourceManager.GetString("SoftwarePageViewModel_StatusText_Downloading", resourceCulture);
            }
        }
        
        public static string SoftwarePageViewModel_StatusText_Installed {
            get {
                return ResourceManager.GetString("SoftwarePageViewModel_StatusText_Installed", resourceCulture);
            }
        }
        
        public static string SoftwarePageViewModel_StatusText_Installing {
            get {
                return ResourceManager.GetString("SoftwarePageViewModel_StatusText_Installing", resourceCulture);
            }
        }
        
        public static string SoftwarePageViewModel_UpdateCheckFailed {
            get {
                return ResourceManager.GetString("SoftwarePageViewModel_UpdateCheckFailed", resourceCulture);
            }
        }
        
        public static string SoftwarePageViewModel_UpdateCheckFailed_Caption {
            get {
                return ResourceManager.GetString("SoftwarePageViewModel_UpdateCheckFailed_Caption", resourceCulture);
            }
        }
        
        public static string SoftwareProvider_RunInstaller_Invalid_signing_certificate_ {
            get {
                return ResourceManager.GetString("SoftwareProvider_RunInstaller_Invalid_signing_certificate_", resourceCulture);
            }
        }
        
        public static string SoftwareProvider_SoftwareActionError____see_event_viewer_for_details {
            get {
                return ResourceManager.GetString("SoftwareProvider_SoftwareActionError____see_event_viewer_for_details", resourceCulture);
            }
        }
        
        public static string SoftwareViewModel_ActionText_Download {
            get {
                return ResourceManager.GetString("SoftwareViewModel_ActionText_Download", resourceCulture);
            }
        }
        
        public static string SoftwareViewModel_ActionText_Install {
            get {
                return ResourceManager.GetString("SoftwareViewModel_ActionText_Install", resourceCulture);
            }
        }
        
        public static string SoftwareViewModel_ActionText_Run {
            get {
                return ResourceManager.GetString("SoftwareViewModel_ActionText_Run", resourceCulture);
            }
        }
        
        public static string SoftwareViewModel_ActionText_Update {
            get {
                return ResourceManager.GetString("SoftwareViewModel_ActionText_Update", resourceCulture);
            }
        }
    }
}
