/*
 * Code-behind for a progress window exposing bindable percent, header and footer properties, with
 * a close guard that only ForceClose removes and show/hide helpers that marshal to the UI thread.
 */
using System.ComponentModel;
using System.Windows;

namespace RalraTra.DevicePlugins.PolarisSensors.Views
{
    public partial class ProgressWindow
    {
        /// <summary>
        /// Registered names must match the CLR property names so XAML bindings and
        /// GetValue/SetValue refer to the same property.
        /// </summary>
        private static readonly DependencyProperty PercentCompleteProperty =
            DependencyProperty.Register("PercentComplete", typeof(double), typeof(ProgressWindow));

        public double PercentComplete
        {
            get => (double)GetValue(PercentCompleteProperty);
            set => SetValue(PercentCompleteProperty, value);
        }

        private static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(ProgressWindow));

        public string Footer
        {
            get => (string) GetValue(FooterProperty);
            set => SetValue(FooterProperty, value);
        }

        private static readonly DependencyProperty FooterProperty =
            DependencyProperty.Register("Footer", typeof(string), typeof(ProgressWindow));

        public string Header
        {
            get => (string) GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        /// <summary>
        /// Once set by ForceClose, ShowWindow and HideWindow do nothing, so a queued show cannot
        /// reappear on a closing window.
        /// </summary>
        private bool isClosing = false;

        public ProgressWindow()
        {
            InitializeComponent();
            // Starts collapsed and transparent until ShowWindow is called.
            HideWindow();
        }

        public void DisableClosing()
        {
            // Each call adds another handler and ForceClose removes just one, so an unmatched
            // second call keeps cancelling every close.
            Closing += WindowOnClosing;
        }

        public void EnableClosing()
        {
            Closing -= WindowOnClosing;
        }

        public void ForceClose()
        {
            isClosing = true;
            EnableClosing();
            Close();
        }

        private static void WindowOnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            cancelEventArgs.Cancel = true;
        }

        public void ShowWindow()
        {
            if (isClosing)
                return;

            // Off the UI thread, the call reruns itself synchronously through Dispatcher.Invoke.
            if (Dispatcher.CheckAccess())
            {
                Visibility = Visibility.Visible;
                Opacity = .9;
            }
            else
                Dispatcher.Invoke(ShowWindow);
        }

        public void HideWindow()
        {
            if (isClosing)
                return;

            if (Dispatcher.CheckAccess())
            {
                Visibility = Visibility.Collapsed;
                Opacity = 0;
            }
            else
                Dispatcher.Invoke(HideWindow);
        }
    }
}
