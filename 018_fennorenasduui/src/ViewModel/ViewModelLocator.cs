/*
 * Builds one Ninject kernel for the whole app and hands out view models and services from it
 * through properties that XAML can bind to. The static constructor picks runtime or design-time
 * service bindings, each combined with the same view model bindings. Cleanup asks the kernel for
 * each main view model and calls its Cleanup.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using fennoren.asdu.common;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.ui.View;
using MessageHubCommon;
using Ninject;
using Ninject.Modules;
using Newtonsoft.Json;
using fennoren.asdu.ui.Model;
using fennoren.sydavia.common.ui.Model;
using fennoren.asdu.ui.ViewModel.Configuration;
using fennoren.asdu.ui.Design;
using fennoren.historianclient;
using MessageHubAgent.Messaging;
using fennoren.sydavia.common.ui.Design;

namespace fennoren.asdu.ui.ViewModel
{
    public class ViewModelLocator
    {
        /// <summary>
        /// Static, so every locator instance resolves from the same kernel and shares its
        /// singletons.
        /// </summary>
        private static readonly IKernel Kernel;
        /// <summary>
        /// Each property resolves on every access; singleton-scoped types return the same instance
        /// each time.
        /// </summary>
        public MainViewModel Main => Kernel.Get<MainViewModel>();

        public NotifyViewModel NotifyIcon => Kernel.Get<NotifyViewModel> ();

        public ConfigurationViewModel Configuration => Kernel.Get<ConfigurationViewModel>();

        public SettingsPageViewModel Settings => Kernel.Get<SettingsPageViewModel>();

        public SoftwarePageViewModel SoftwareSimple => Kernel.Get<SoftwarePageViewModel>();

        public PackagePageViewModel PackagePage => Kernel.Get<PackagePageViewModel>();

        public fennoren.sydavia.common.ui.ViewModel.AboutViewModel About => Kernel.Get<fennoren.sydavia.common.ui.ViewModel.AboutViewModel>();

        public fennoren.sydavia.common.ui.ViewModel.NoticesViewModel Notices => Kernel.Get<fennoren.sydavia.common.ui.ViewModel.NoticesViewModel>();

        public fennoren.sydavia.common.ui.ViewModel.ApplicationInformationViewModel AppInfo => Kernel.Get<fennoren.sydavia.common.ui.ViewModel.ApplicationInformationViewModel>();

        public IPackageInstaller PackageInstaller => Kernel.Get<IPackageInstaller>();

        /// <summary>
        /// EventViewerViewModel has no explicit binding, so Ninject self-binds it in transient
        /// scope and each access builds a new instance with its own subscriber.
        /// </summary>
        public EventViewerViewModel EventViewer => Kernel.Get<EventViewerViewModel>();

        static ViewModelLocator()
        {
            // In design mode, view models resolve against the design bindings instead of the
            // runtime ones.
            Kernel = ViewModelBase.IsInDesignModeStatic ? 
                new StandardKernel(new ViewModelModules(), new DesignModules()) :
                new StandardKernel(new ViewModelModules(), new RuntimeModules());
        }
        /// <summary>
        /// Resolving through the kernel here also creates any singleton that had not been built
        /// yet, before cleaning it up.
        /// </summary>
        public static void Cleanup()
        {
            Kernel.Get<NotifyViewModel>().Cleanup();
            Kernel.Get<MainViewModel>().Cleanup();
            Kernel.Get<ConfigurationViewModel>().Cleanup();
            Kernel.Get<SettingsPageViewModel>().Cleanup();
            Kernel.Get<EventViewerViewModel>().Cleanup();
            Kernel.Get<SoftwarePageViewModel>().Cleanup();
            Kernel.Get<PackagePageViewModel>().Cleanup();


        }
    }
    public class ViewModelModules : NinjectModule
    {
        public override void Load()
        {
            Bind<NotifyViewModel>().ToSelf().InSingletonScope();
            Bind<ConfigurationViewModel>().ToSelf().InSingletonScope();
            Bind<PackagePageViewModel>().ToSelf().InSingletonScope();
            Bind<SoftwarePageViewModel>().ToSelf().InSingletonScope();
            // Thread scope gives one instance per thread rather than one for the whole app.
            Bind<fennoren.sydavia.common.ui.ViewModel.AboutViewModel>().ToSelf().InThreadScope();
            Bind<fennoren.sydavia.common.ui.ViewModel.NoticesViewModel>().ToSelf().InThreadScope();
            Bind<fennoren.sydavia.common.ui.ViewModel.ApplicationInformationViewModel>().ToSelf().InThreadScope();
            Bind<SettingsPageViewModel>().ToSelf().InSingletonScope();
            Bind<MainViewModel>().ToSelf().InSingletonScope();
        }
    }

    public class RuntimeModules : NinjectModule
    {
        public override void Load()
        {
            // With singleton scope, ReleaseNavigation is called once, on the first request, and
            // that result is reused.
            Bind<INavigationService>().ToMethod(_ => NavigationRegistration.ReleaseNavigation()).InSingletonScope();
            Bind<INoticeProvider>().To<NoticeProvider>().InSingletonScope();
            // The factory itself is a singleton; each call with a name makes a new Logger.
            Bind<Func<string, ILogger>>()
                .ToMethod(ctx => name => new Logger(name))
                .InSingletonScope();
            Bind<IMessageClientFactory>().To<SignalRMessageClientFactory>().InSingletonScope();
            // Supplies this value to the constructor's string parameter.
            Bind<ISoftwareProvider>().To<SoftwareProvider>().InSingletonScope().WithConstructorArgument(typeof(string), "SoftwareProviderAgent");
            Bind<IPackageInstaller>().To<PackageInstaller>().InSingletonScope();
            Bind<ISchedulerConfigurationService>().To<IniSchedulerConfigurationService>().InSingletonScope();
            // No scope is given, so each resolve makes a new subscriber.
            Bind<IHistorianSubscriber>().To<HistorianSubscriber>().WithConstructorArgument(typeof(string), "HistorianDataAgent");
            Bind<IOnUiThread>().To<OnUiThread>();
        }
    }
    /// <summary>
    /// Design-time counterparts of the runtime services, used when the designer hosts the views.
    /// </summary>
    public class DesignModules : NinjectModule
    {
        public override void Load()
        {
            Bind<INavigationService>().To<DesignNavigationService>().InSingletonScope();
            Bind<INoticeProvider>().To<DesignNoticeProvider>().InSingletonScope();
            Bind<Func<string, ILogger>>()
                .ToMethod(ctx => name => new DesignLogger())
                .InSingletonScope();
            Bind<ISoftwareProvider>().To<DesignSoftwareProvider>().InSingletonScope();
            Bind<IPackageInstaller>().To<DesignPackageInstaller>().InSingletonScope();
            Bind<IHistorianSubscriber>().To<DesignHistorianClientAgent>().InSingletonScope();
            Bind<IOnUiThread>().To<OnUiThread>();
        }
    }
}
