using GalaSoft.MvvmLight.Ioc;
using MileDex.Model;

namespace MileDex
{
    public static class NavigationRegistration
    {
        static NavigationRegistration()
        {
            GlobalNavigation = new NavigationService("ContentFrame");
        }

        private static readonly INavigationService GlobalNavigation;
        /// <summary>
        /// Each call registers the monitor page again on the one shared service.
        /// </summary>
        public static INavigationService ReleaseNavigation()
        {
            var mutableService = GlobalNavigation as ViewModel.IMutableNavigationService;
            mutableService?.AddPage<View.MonitorPage>(Properties.Resources.Navigation_MonitorPage, "");
            // Returns null if the shared service does not implement IMutableNavigationService.
            return mutableService as INavigationService;
        }
    }

    /// <summary>
    /// Page keys are the view type names, so they follow a class rename.
    /// </summary>
    public static class NavigationConstants
    {
        public static readonly string Monitor = nameof(View.MonitorPage);
        public static readonly string About = nameof(View.AboutPage);
    }
}
