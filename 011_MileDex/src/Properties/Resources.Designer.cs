namespace MileDex.Properties {
    using System;

    /// <summary>
    /// Strongly typed access to Resources.resx; the state keys that StateToString builds at run
    /// time are read through ResourceManager only.
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("MileDex.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ErrorOccurred_txt {
            get { return ResourceManager.GetString("ErrorOccurred_txt", resourceCulture); }
        }

        internal static string Navigation_MonitorPage {
            get { return ResourceManager.GetString("Navigation_MonitorPage", resourceCulture); }
        }

        internal static string NoSensors {
            get { return ResourceManager.GetString("NoSensors", resourceCulture); }
        }

        internal static string ServiceStopped {
            get { return ResourceManager.GetString("ServiceStopped", resourceCulture); }
        }

        internal static string GestureYes {
            get { return ResourceManager.GetString("GestureYes", resourceCulture); }
        }

        internal static string GestureNo {
            get { return ResourceManager.GetString("GestureNo", resourceCulture); }
        }

        internal static string AboutView_ui_AboutHeader {
            get { return ResourceManager.GetString("AboutView_ui_AboutHeader", resourceCulture); }
        }

        internal static string AboutView_ui_Notices {
            get { return ResourceManager.GetString("AboutView_ui_Notices", resourceCulture); }
        }

        internal static string MonitorHeader {
            get { return ResourceManager.GetString("MonitorHeader", resourceCulture); }
        }

        internal static string GestureToolHeader {
            get { return ResourceManager.GetString("GestureToolHeader", resourceCulture); }
        }

        internal static string AboutView_ui_Phone_Value {
            get { return ResourceManager.GetString("AboutView_ui_Phone_Value", resourceCulture); }
        }

        internal static string AboutView_ui_email_Value {
            get { return ResourceManager.GetString("AboutView_ui_email_Value", resourceCulture); }
        }

        internal static string AboutView_ui_support_title {
            get { return ResourceManager.GetString("AboutView_ui_support_title", resourceCulture); }
        }

        internal static string AboutView_ui_support_Value {
            get { return ResourceManager.GetString("AboutView_ui_support_Value", resourceCulture); }
        }

        internal static string AboutView_ui_sydavia_title {
            get { return ResourceManager.GetString("AboutView_ui_sydavia_title", resourceCulture); }
        }

        internal static string AboutView_ui_sydavia_Value {
            get { return ResourceManager.GetString("AboutView_ui_sydavia_Value", resourceCulture); }
        }

        internal static string AboutView_ui_how_to_title {
            get { return ResourceManager.GetString("AboutView_ui_how_to_title", resourceCulture); }
        }

        internal static string AboutView_ui_how_to_Value {
            get { return ResourceManager.GetString("AboutView_ui_how_to_Value", resourceCulture); }
        }

        internal static string SelectGestureIconInstruction {
            get { return ResourceManager.GetString("SelectGestureIconInstruction", resourceCulture); }
        }

        internal static string HoldSensorInstruction {
            get { return ResourceManager.GetString("HoldSensorInstruction", resourceCulture); }
        }

        internal static string CorrectGestureInstruction {
            get { return ResourceManager.GetString("CorrectGestureInstruction", resourceCulture); }
        }

        internal static string WrongGestureInstruction {
            get { return ResourceManager.GetString("WrongGestureInstruction", resourceCulture); }
        }

        internal static string CalibrationMessage {
            get { return ResourceManager.GetString("CalibrationMessage", resourceCulture); }
        }
    }
}
