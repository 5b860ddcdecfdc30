/*
 * Sets up the MVVM Light SimpleIoc container as the common service locator. A static constructor
 * registers the navigation service, the notice provider and the view models, so everything is
 * registered before any locator property is read. Navigation is built once around the frame named
 * "ContentFrame" and is given the monitor page before it is handed to the container.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using MileDex.Model;
using MileDex.ViewModel;

namespace MileDex
{
    /// <summary>
    /// Hands the views their view models (resource "Locator" in App.xaml). SimpleIoc keeps one
    /// instance of each for the application's lifetime.
    /// </summary>
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            // The provider is set first, so that ServiceLocator.Current resolves from
            // SimpleIoc.Default.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // Registers a factory for INavigationService, so the container calls ReleaseNavigation
            // instead of constructing a type itself.
            SimpleIoc.Default.Register(NavigationRegistration.ReleaseNavigation);
            SimpleIoc.Default.Register<INoticeProvider, NoticeProvider>();
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<MonitorViewModel>();
            SimpleIoc.Default.Register<AboutViewModel>();
            SimpleIoc.Default.Register<MonitorInformationViewModel>();
            SimpleIoc.Default.Register<GestureToolInformationViewModel>();
            SimpleIoc.Default.Register<ApplicationInformationViewModel>();
            SimpleIoc.Default.Register<NoticesViewModel>();
        }

        public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();

        public MonitorViewModel Monitor => ServiceLocator.Current.GetInstance<MonitorViewModel>();

        public AboutViewModel About => ServiceLocator.Current.GetInstance<AboutViewModel>();

        public MonitorInformationViewModel MonitorInformation => ServiceLocator.Current.GetInstance<MonitorInformationViewModel>();

        public ApplicationInformationViewModel AppInfo => ServiceLocator.Current.GetInstance<ApplicationInformationViewModel>();

        public NoticesViewModel Notices => ServiceLocator.Current.GetInstance<NoticesViewModel>();

        /// <summary>
        /// Static, because the broker messages that drive the practice (PolarisMonitor's
        /// MotionStatus, the commands SydaviaSubscriptionConverter forwards) reach it from outside
        /// the views.
        /// </summary>
        public static GestureToolInformationViewModel GestureTool => ServiceLocator.Current.GetInstance<GestureToolInformationViewModel>();
    }

    public static class NavigationRegistration
    {
        static NavigationRegistration()
        {
            GlobalNavigation = new NavigationService("ContentFrame");
        }

        /// <summary>
        /// This is the single shared instance; each ReleaseNavigation call adds the monitor page to
        /// this same object.
        /// </summary>
        private static readonly INavigationService GlobalNavigation;
        public static INavigationService ReleaseNavigation()
        {
            // If the service does not implement IMutableNavigationService, no page is added and
            // the factory returns null.
            var mutableService = GlobalNavigation as ViewModel.IMutableNavigationService;
            // Registers the page with the localized Navigation_MonitorPage resource string and an
            // empty second argument.
            mutableService?.AddPage<View.MonitorPage>(Properties.Resources.Navigation_MonitorPage, "");
            return mutableService as INavigationService;
        }
    }

    public static class NavigationConstants
    {
        /// <summary>
        /// nameof yields the bare type names, so these constants are "MonitorPage" and "AboutPage".
        /// </summary>
        public static readonly string Monitor = nameof(View.MonitorPage);
        public static readonly string About = nameof(View.AboutPage);
    }
}
