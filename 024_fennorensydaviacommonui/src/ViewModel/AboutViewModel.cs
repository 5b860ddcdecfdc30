using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using fennoren.sydavia.common.ui.Model;
using fennoren.sydavia.common.ui.Properties;
using fennoren.sydavia.common.ui.View;
using GalaSoft.MvvmLight.CommandWpf;

namespace fennoren.sydavia.common.ui.ViewModel
{
    public class AboutViewModel : NavigableViewModel
    {
        public AboutViewModel()
        {
            // Subscribed first so that later changes to SelectedIndex rebuild the shown control.
            this.PropertyChanged += this.OnPropertyChanged;

            this.NavigationItems = this.CreateNavigationItems();
            // MvvmLight's Set raises no event when the value is unchanged, and 0 equals the
            // field's default, so this builds no control.
            this.SelectedIndex = 0;
        }

        #region Properties

        public int SelectedIndex
        {
            get => this._selectedIndex;
            set => this.Set(ref this._selectedIndex, value);
        }

        public UserControl CurrentNavigationControl
        {
            get => this._currentNavigationControl;
            private set => this.Set(ref this._currentNavigationControl, value);
        }

        public List<SimpleNavigationLocation> NavigationItems
        {
            get => this._navigationItems;
            private set { this.Set(ref this._navigationItems, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// List order defines the indexes: 0 is the about section, 1 the third-party notices; each
        /// factory creates a new control every time its entry is selected.
        /// </summary>
        private List<SimpleNavigationLocation> CreateNavigationItems()
        {
            return new List<SimpleNavigationLocation>
            {
                new SimpleNavigationLocation(
                    Resources.AboutView_ui_AboutHeader,
                    () => new ApplicationInformation()),
                new SimpleNavigationLocation(
                    Resources.AboutView_ui_ThirdPartySoftwareHeader,
                    () => new NoticesControl()),
            };
        }
        #endregion

        private ICommand _loadedCommand;
        private int _selectedIndex;
        private UserControl _currentNavigationControl;
        private List<SimpleNavigationLocation> _navigationItems;

        /// <summary>
        /// Created once on first access and then reused.
        /// </summary>
        public ICommand LoadedCommand => this._loadedCommand ?? (this._loadedCommand = new RelayCommand(this.SetCurrentNavigationControl));

        public string Copyright
        {
            get
            {
                var entryAssembly = Assembly.GetEntryAssembly();
                var customAttributes = entryAssembly?.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                return customAttributes?.Length > 0 ? ((AssemblyCopyrightAttribute)customAttributes[0]).Copyright : string.Empty;
            }
        }

        private void OnPropertyChanged(object s, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(this.SelectedIndex))
            {
                this.SetCurrentNavigationControl();
            }
        }

        private void SetCurrentNavigationControl()
        {
            // SelectedIndex must be between 0 and Count minus 1, since a value such as -1 makes
            // the indexer throw; an entry without a factory leaves the control null.
            this.CurrentNavigationControl = this.NavigationItems[this.SelectedIndex].ControlConstructor?.Invoke();
        }
    }
}
