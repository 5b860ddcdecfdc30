/*
 * Starts the WPF application inside a single-instance scope keyed by a fixed GUID. Arguments from
 * a second launch are handed to the running App's ProcessCommandLineArgs on its dispatcher, and
 * failures to deliver them are shown in a message box.
 */
namespace MileDex
{
    using MileDex.Properties;
    using System;
    using System.Windows;
    using WindowsRecipes.TaskbarSingleInstance;
    using WindowsRecipes.TaskbarSingleInstance.Wpf;

    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            // Run blocks until the application exits, so the manager is disposed only after the
            // message loop ends.
            using (SingleInstanceManager.Initialize(GetSingleInstanceManagerSetup()))
            {
                var application = new App();
                application.InitializeComponent();
                application.Run();
            }
        }

        private static SingleInstanceManagerSetup GetSingleInstanceManagerSetup()
        {
            return new SingleInstanceManagerSetup($"{{B0DAE5E4-18BB-4537-BE32-A948FD036B50}}")
            {
                ArgumentsHandler = args => ((App)Application.Current).ProcessCommandLineArgs(args),
                ArgumentsHandlerInvoker = new ApplicationDispatcherInvoker(),
                DelivaryFailureNotification = ex => MessageBox.Show(ex.Message, Resources.ErrorOccurred_txt)
            };
        }
    }
}
