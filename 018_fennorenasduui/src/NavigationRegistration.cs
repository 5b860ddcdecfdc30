using fennoren.sydavia.common.ui.Model;
using fennoren.sydavia.common.ui.ViewModel;

namespace fennoren.asdu.ui
{
    /// <summary>
    /// Hands out the one navigation service of the main window's "ContentFrame" with the software,
    /// package and configuration pages registered.
    /// </summary>
    public static class NavigationRegistration
    {
        static NavigationRegistration()
        {
            GlobalNavigation = new NavigationService("ContentFrame");
        }

        private static readonly INavigationService GlobalNavigation;

        public static INavigationService ReleaseNavigation()
        {
            var mutableService = GlobalNavigation as IMutableNavigationService;
            mutableService?.AddPage<View.SoftwarePage>("Software", "");
            mutableService?.AddPage<View.PackagePage>("Package", "");
            mutableService?.AddPage<View.ConfigurationPage>("Configuration", "");
            return GlobalNavigation;
        }
    }

    /// <summary>
    /// Page keys are the view type names. ViewEvents is the parameter that ConfigurationPage turns
    /// into its "EventViewerPage" tab.
    /// </summary>
    public static class NavigationConstants
    {
        public static readonly string Software = nameof(View.SoftwarePage);
        public static readonly string Package = nameof(View.PackagePage);
        public static readonly string Configuration = nameof(View.ConfigurationPage);
        public static readonly string ViewEvents = "EventViewer";
    }
}
