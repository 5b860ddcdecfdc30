// Stand-in for the unserved WindowsRecipes.TaskbarSingleInstance library (WPF part): runs the
// argument handler on the application's UI thread.
using System;
using System.Windows;

namespace WindowsRecipes.TaskbarSingleInstance.Wpf
{
    public class ApplicationDispatcherInvoker : IArgumentsHandlerInvoker
    {
        public void Invoke(Action<string[]> handler, string[] args)
        {
            Application.Current?.Dispatcher.BeginInvoke(handler, new object[] { args });
        }
    }
}
