/*
 * Shows modal Xceed Toolkit message boxes styled with brushes and button styles from the
 * application's resources. One has a single OK button; the other has Yes/No buttons and returns
 * the choice. IsShowing is a static flag that is true only while one of these dialogs is open.
 * Both methods clear it in finally, even when building or showing the box throws.
 */
namespace GarreNo.ViewModel
{
    using System.Windows;
    using System.Windows.Controls;
    using Xceed.Wpf.Toolkit;
    using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

    public static class JalroTraMessageBox
    {
        public static bool IsShowing { get; set; }

        public static void Show(string caption, string message)
        {
            IsShowing = true;
            try
            {
                // An indexer lookup cast with as gives null when a key is missing or holds another
                // type, so the box then gets null for that value.
                var primaryGrey = Application.Current.Resources["JalroTraBlueBrush"] as System.Windows.Media.Brush;
                var primaryWhite = Application.Current.Resources["JalroTraWhiteBrush"] as System.Windows.Media.Brush;
                var roundedButtonStyle = Application.Current.Resources["JalrotraRoundedButtonStyle"] as Style;

                var msg = new MessageBox()
                {
                    Caption = caption,
                    WindowBackground = primaryGrey,
                    CaptionForeground = primaryWhite,
                    OkButtonStyle = roundedButtonStyle,
                    Text = message
                };

                msg.ShowDialog();
            }
            finally
            {
                IsShowing = false;
            }
        }

        /// <summary>
        /// Returns true only when MessageBoxResult is Yes after the dialog closes.
        /// </summary>
        public static bool Show(string caption, string message, string yesBtn, string noBtn)
        {
            try
            {
                IsShowing = true;
                var primaryGrey = Application.Current.Resources["JalroTraDarkBrush"] as System.Windows.Media.Brush;
                var primaryWhite = Application.Current.Resources["JalroTraWhiteBrush"] as System.Windows.Media.Brush;
                var roundedButtonStyle = Application.Current.Resources["JalrotraButtonStyle"] as Style;

                var msg = new YesNoMessageBox()
                {
                    Caption = caption,
                    CaptionForeground = primaryWhite,
                    WindowBackground = primaryGrey,
                    YesButtonStyle = roundedButtonStyle,
                    YesButtonContent = new TextBlock { Text = yesBtn, FontSize = 13, Margin = new Thickness(15, 3, 15, 3) },
                    NoButtonStyle = roundedButtonStyle,
                    NoButtonContent = new TextBlock { Text = noBtn, FontSize = 13, Margin = new Thickness(15, 3, 15, 3) },
                    Text = message
                };

                msg.ShowDialog();

                return msg.MessageBoxResult == MessageBoxResult.Yes;
            }
            finally
            {
                IsShowing = false;
            }
        }

        /// <summary>
        /// Sets up Yes/No buttons with Yes as the default result. It hides the close button with a
        /// style that disables it and makes it fully transparent.
        /// </summary>
        private class YesNoMessageBox : MessageBox
        {
            public YesNoMessageBox() : base()
            {
                InitializeMessageBox(null, System.IntPtr.Zero, null, null, MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.Yes);

                Style closeButtonStyle = new Style(typeof(Button));
                closeButtonStyle.Setters.Add(new Setter(Button.IsEnabledProperty, false));
                closeButtonStyle.Setters.Add(new Setter(Button.OpacityProperty, 0d));

                Style messageBoxStyle = new Style(typeof(MessageBox));
                messageBoxStyle.Setters.Add(new Setter(MessageBox.CloseButtonStyleProperty, closeButtonStyle));

                this.Style = messageBoxStyle;
            }

            /// <summary>
            /// Marking the click handled, without calling the base method, keeps a close-button
            /// click from closing the box.
            /// </summary>
            protected override void OnCloseButtonClicked(RoutedEventArgs e)
            {
                e.Handled = true;
            }
        }
    }
}
