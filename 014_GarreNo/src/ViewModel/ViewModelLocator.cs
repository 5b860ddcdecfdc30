/*
 * Builds one static Ninject kernel the first time the class is used, loading the shared view-model
 * bindings plus either design-time or runtime service bindings, depending on whether the code runs
 * in a designer. Instance properties resolve objects from that kernel, so singleton-scoped
 * bindings return the same object on every read and transient ones a new one. The Launch methods
 * switch execution mode to command-line, set the launcher's window state and block on its task.
 * Cleanup stops the background watchers and then disposes the kernel.
 */
using System.IO;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GarreNo.Design;
using GarreNo.InterProcessComm;
using GarreNo.Interface;
using GarreNo.Model;
using GarreNo.Services;
using Microsoft.Win32;
using Ninject;
using Ninject.Modules;
using PhoneNumbers;

namespace GarreNo.ViewModel;

/// <summary>
///     This class contains static references to all the view models in the
///     application and provides an entrypoint for the bindings.
/// </summary>
public class ViewModelLocator
{
    /// <summary>
    /// Shared by every locator instance and assigned only in the static constructor.
    /// </summary>
    private static readonly IKernel Kernel;

    static ViewModelLocator()
    {
        // The second module decides which implementations back the service interfaces; the
        // view-model bindings are identical in both branches.
        Kernel = ViewModelBase.IsInDesignModeStatic
            ? new StandardKernel(new ViewModelModules(), new DesignModules())
            : new StandardKernel(new ViewModelModules(), new RuntimeModules());
        //Make sure this gets looaded
        PhoneNumberUtil.GetInstance();
    }

    /// <summary>
    /// Each read asks the kernel again; the binding scope decides the outcome, e.g. MainView yields
    /// the same MainViewModel every time while About yields a new AboutViewModel.
    /// </summary>
    public MainViewModel MainView => Kernel.Get<MainViewModel>();
    public ControlViewModel ControlView => Kernel.Get<ControlViewModel>();
    public AccountSettingsViewModel AccountView => Kernel.Get<AccountSettingsViewModel>();
    public KeycodeEntryViewModel KeycodeEntryView => Kernel.Get<KeycodeEntryViewModel>();
    public KeycodeViewModel KeycodeView => Kernel.Get<KeycodeViewModel>();
    public NotifyViewModel NotifyView => Kernel.Get<NotifyViewModel>();
    public IotMessages.IContactDataSerializer ContactSerializer => Kernel.Get<IotMessages.IContactDataSerializer>();
    public fennoren.sydavia.common.ILogger RegAppLogger => Kernel.Get<fennoren.sydavia.common.ILogger>();
    public AboutViewModel About => Kernel.Get<AboutViewModel>();
    public ApplicationInformationViewModel AppInfo => Kernel.Get<ApplicationInformationViewModel>();
    public NoticesViewModel Notices => Kernel.Get<NoticesViewModel>();
    public EulaViewModel Eula => Kernel.Get<EulaViewModel>();
    public IExecutionMode ExecutionMode => Kernel.Get<IExecutionMode>();
    public SupportViewModel SupportView => Kernel.Get<SupportViewModel>();
    public CountryCodeProvider CountryCodeProvider => Kernel.Get<CountryCodeProvider>();

    /// <summary>
    /// The command-line flag is set on the singleton execution mode before the launcher runs, and
    /// .Result blocks the caller until the launcher's task completes, returning its success flag.
    /// </summary>
    internal bool LaunchRegistration(bool isFullscreen = false)
    {
        ExecutionMode.IsCommandLineExecution = true;
        IWindowLauncher windowLauncher = Kernel.Get<IWindowLauncher>();
        windowLauncher.DefaultWindowState = isFullscreen ? WindowState.Maximized : WindowState.Normal;
        return windowLauncher.TryLaunchRegistration().Result;
    }

    /// <summary>
    /// Same sequence as LaunchRegistration, using the launcher's auto-detection entry point.
    /// </summary>
    internal bool LaunchAutoDetection(bool isFullscreen = false)
    {
        ExecutionMode.IsCommandLineExecution = true;
        IWindowLauncher windowLauncher = Kernel.Get<IWindowLauncher>();
        windowLauncher.DefaultWindowState = isFullscreen ? WindowState.Maximized : WindowState.Normal;
        return windowLauncher.TrayLaunchAutoDetection().Result;
    }

    /// <summary>
    /// Unlike the other Launch methods, isFullscreen has no default here, so every caller must pass
    /// it.
    /// </summary>
    internal bool LaunchEula(bool isFullscreen)
    {
        ExecutionMode.IsCommandLineExecution = true;
        IWindowLauncher windowLauncher = Kernel.Get<IWindowLauncher>();
        windowLauncher.DefaultWindowState = isFullscreen ? WindowState.Maximized : WindowState.Normal;
        return windowLauncher.TryLaunchEula().Result;
    }

    /// <summary>
    /// Same sequence again, opening the settings window.
    /// </summary>
    internal bool LaunchEditSettings(bool isFullscreen = false)
    {
        ExecutionMode.IsCommandLineExecution = true;
        IWindowLauncher windowLauncher = Kernel.Get<IWindowLauncher>();
        windowLauncher.DefaultWindowState = isFullscreen ? WindowState.Maximized : WindowState.Normal;
        return windowLauncher.TryLaunchSettings().Result;
    }

    /// <summary>
    /// Goes through the NotifyViewModel singleton and leaves the execution mode unchanged.
    /// </summary>
    internal void LaunchSystemTray()
    {
        NotifyView.LoadSystemTray();
    }

    /// <summary>
    /// Stops the theme watcher and the scheduler before disposing the kernel; the cast relies on
    /// IJobScheduler resolving to QuartzScheduler as RuntimeModules binds it.
    /// </summary>
    public static void Cleanup()
    {
        Kernel.Get<WindowsThemeWatcher>().Stop();
        ((QuartzScheduler)Kernel.Get<IJobScheduler>()).Stop();
        Kernel.Dispose();
    }

    /// <summary>
    /// Blocks the calling thread and reports the outcome only through the logger, returning nothing
    /// either way.
    /// </summary>
    internal void WaitForSync()
    {
        ExecutionMode.IsCommandLineExecution = true;
        IAccountServiceProvider accountServiceProvider = Kernel.Get<IAccountServiceProvider>();
        fennoren.sydavia.common.ILogger logger = Kernel.Get<fennoren.sydavia.common.ILogger>();
        if (!accountServiceProvider.IsSignUpNeeded)
        {
            logger.Info("Found Valid Shared Keycode - Syncing...");
            // Six attempts (i = 0 to 5) with a 1.5 s sleep after each miss, so about 9 s pass
            // before the abort is logged.
            for (int i = 0; i <= 5; i++)
            {
                if (accountServiceProvider.TryFindingLocalAccountInfo())
                {
                    logger.Info("Synced Shared and Local Keycodes");
                    return;
                }

                Thread.Sleep(1500);
            }

            logger.Error("Aborted Keycode Syncing.");
        }
        else
        {
            logger.Info("No shared keycodes found");
        }
    }

    #region NinjectContainer

    /// <summary>
    /// Shared by design and runtime kernels; the theme watcher is a singleton so Cleanup stops the
    /// same instance the views use, while About, Notices and Eula are transient and rebuilt on each
    /// access.
    /// </summary>
    private class ViewModelModules : NinjectModule
    {
        public override void Load()
        {
            Bind<MainViewModel>().ToSelf().InSingletonScope();
            Bind<NotifyViewModel>().ToSelf().InSingletonScope();
            Bind<ControlViewModel>().ToSelf().InSingletonScope();
            Bind<AccountSettingsViewModel>().ToSelf().InSingletonScope();
            Bind<KeycodeViewModel>().ToSelf().InSingletonScope();
            Bind<KeycodeEntryViewModel>().ToSelf().InSingletonScope();
            Bind<ApplicationInformationViewModel>().ToSelf().InSingletonScope();
            Bind<WindowsThemeWatcher>().ToSelf().InSingletonScope();
            Bind<SupportViewModel>().ToSelf().InSingletonScope();
            Bind<AboutViewModel>().ToSelf().InTransientScope();
            Bind<NoticesViewModel>().ToSelf().InTransientScope();
            Bind<EulaViewModel>().ToSelf().InTransientScope();
        }
    }

    private class RuntimeModules : NinjectModule
    {
        public override void Load()
        {
            // No scope is given, so Ninject's default transient scope builds a new Logger with
            // this constructor argument on each resolution.
            Bind<fennoren.sydavia.common.ILogger>().To<fennoren.sydavia.common.Logger>()
                .WithConstructorArgument("DORBEFENControlCenter");
            Bind<IotMessages.IContactDataSerializer>().To<IotMessages.JsonContactDataSerializer>()
                .InSingletonScope();
            // Three implementations share one interface; Ninject can inject them together as a
            // collection, while a single Get of the interface finds several matching bindings.
            Bind<IOptInInformationManager>().To<LocalInformationManager>().InSingletonScope();
            Bind<IOptInInformationManager>().To<SharedInformationManager>().InSingletonScope();
            Bind<IOptInInformationManager>().To<CloudInformationManager>().InSingletonScope();
            Bind<IAccountServiceProvider>().To<AccountServiceProvider>().InSingletonScope();
            Bind<INoticeProvider>().To<NoticeProvider>().InSingletonScope();
            Bind<IWindowLauncher>().To<WindowLauncherHelper>().InSingletonScope();
            // No scope, so every request gets a fresh OnUiThread.
            Bind<IOnUiThread>().To<OnUiThread>();
            Bind<IJobScheduler>().To<QuartzScheduler>().InSingletonScope();
            Bind<ISupportContactInfoProvider>().To<SupportContactInfoProvider>().InSingletonScope();
            // The culture is read when the module loads, i.e. when the kernel is built, not when
            // the provider is first requested.
            Bind<IEulaProvider>().To<EulaProvider>().InSingletonScope()
                .WithConstructorArgument("dorbefenAppDataPath", (object)IotMessages.LoggingConstants.DorbefenAppDataFolder)
                .WithConstructorArgument("currentCultureInfo", (object)System.Globalization.CultureInfo.CurrentUICulture);
            Bind<IExecutionMode>().To<ExecutionModeProvider>().InSingletonScope();
            // countries.json is expected beside the executing assembly; if no directory can be
            // found, Path.Combine with an empty string leaves the bare name, resolved against the
            // current directory.
            Bind<CountryCodeProvider>().ToSelf().InSingletonScope()
                .WithConstructorArgument(Path.Combine(
                    Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ??
                    string.Empty, "countries.json"));
        }
    }

    /// <summary>
    /// Design-time replacements for a subset of the runtime services; interfaces such as
    /// IJobScheduler and IExecutionMode have no binding in this module.
    /// </summary>
    private class DesignModules : NinjectModule
    {
        public override void Load()
        {
            Bind<IotMessages.IContactDataSerializer>().To<DesignDataSource>().InSingletonScope();
            Bind<INoticeProvider>().To<DesignNoticeProvider>().InSingletonScope();
            Bind<IAccountServiceProvider>().To<DesignAccountServiceProvider>().InSingletonScope();
            Bind<IOnUiThread>().To<OnUiThread>();
            // Unscoped, so each request builds a new DesignWindowLauncher, unlike the runtime
            // singleton.
            Bind<IWindowLauncher>().To<DesignWindowLauncher>();
            Bind<ISupportContactInfoProvider>().To<DesignSupportContactInfoProvider>().InSingletonScope();
            Bind<IEulaProvider>().To<DesignEulaProvider>().InSingletonScope();
        }
    }

    #endregion
}
