using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using fennoren.asdu.ui.View;

namespace fennoren.asdu.ui.ViewModel
{
    /// <summary>
    /// Drives the tray icon: opening the main window and exit. It holds the
    /// main view model, so the software provider and its hub connection start with the tray icon.
    /// </summary>
    public class NotifyViewModel : ViewModelBase
    {
        private readonly MainViewModel _main;

        public NotifyViewModel(MainViewModel main)
        {
            _main = main;
            OpenCommand = new RelayCommand(Open);
            ExitApplicationCommand = new RelayCommand(() => Application.Current.Shutdown());
        }

        public ICommand OpenCommand { get; }
        public ICommand ExitApplicationCommand { get; }

        /// <summary>
        /// The window is created on first use and again after it was closed.
        /// </summary>
        private void Open()
        {
            if (_main.Window == null)
            {
                _main.Window = new MainWindow();
                _main.Window.Closed += (s, e) => _main.Window = null;
            }

            _main.Window.Show();
            if (_main.Window.WindowState == WindowState.Minimized)
                _main.Window.WindowState = WindowState.Normal;
            _main.Window.Activate();
        }

        public override void Cleanup()
        {
            _main.Window?.Close();
            base.Cleanup();
        }
    }
}
