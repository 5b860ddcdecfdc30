using GarreNo.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace GarreNo.View
{
    /// <summary>
    ///     Interaction logic for KeyCodeEntryView.xaml
    /// </summary>
    public partial class KeyCodeEntryView : UserControl
    {
        public KeyCodeEntryView()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// The property name comes from nameof, so it follows a rename of Keycode. The cast needs a
        /// KeycodeEntryViewModel DataContext.
        /// </summary>
        private void OnKeycodeFocused(object sender, RoutedEventArgs e)
        {
            ((KeycodeEntryViewModel)this.DataContext).ResetValidationErrorsCommand.Execute(nameof(KeycodeEntryViewModel.Keycode));
        }
    }
}
