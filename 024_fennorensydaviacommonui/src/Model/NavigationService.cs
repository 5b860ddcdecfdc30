using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using fennoren.sydavia.common.ui.ViewModel;

namespace fennoren.sydavia.common.ui.Model
{
    /// <summary>
    /// Navigates the Frame named frameName in the application's windows to pages registered with
    /// AddPage. A page is created anew on every navigation, and the parameter is handed to its
    /// view model when that implements INavigationAwareViewModel.
    /// </summary>
    public class NavigationService : INavigationService, IMutableNavigationService
    {
        private readonly string _frameName;
        private readonly List<NavigationLocation> _locations = new List<NavigationLocation>();
        private readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();
        /// <summary>
        /// Each entry keeps both key and parameter, so GoBack shows the earlier page with the same
        /// parameter.
        /// </summary>
        private readonly Stack<KeyValuePair<string, object>> _history = new Stack<KeyValuePair<string, object>>();

        public NavigationService(string frameName)
        {
            this._frameName = frameName;
        }

        public string CurrentPageKey { get; private set; }

        public object Parameter { get; private set; }

        public IEnumerable<NavigationLocation> NavigableLocations => this._locations;

        /// <summary>
        /// Registering a key again replaces its page.
        /// </summary>
        public void AddPage<T>(string key, string localizedName = null, string icon = "") where T : class
        {
            // The indexer overwrites, so re-registering a key is allowed and the last type wins.
            this._pages[key] = typeof(T);
            // This keeps exactly one navigable location per key.
            this._locations.RemoveAll(l => l.SourceKey == key);
            this._locations.Add(new NavigationLocation(key, null, localizedName, icon));
        }

        /// <summary>
        /// Pages added this way are keyed by their type name, e.g. "SettingsPageView".
        /// </summary>
        public void AddPage<T>(string localizedName = null, string icon = "") where T : class
        {
            this.AddPage<T>(typeof(T).Name, localizedName, icon);
        }

        public void NavigateTo(string pageKey)
        {
            this.NavigateTo(pageKey, null);
        }

        public void NavigateTo(string pageKey, object parameter)
        {
            // The first navigation has no current page, so nothing is pushed.
            if(this.CurrentPageKey != null)
            {
                this._history.Push(new KeyValuePair<string, object>(this.CurrentPageKey, this.Parameter));
            }

            this.Show(pageKey, parameter);
        }

        public void GoBack()
        {
            if(this._history.Count == 0)
            {
                return;
            }

            var previous = this._history.Pop();
            // GoBack pushes nothing. History only shrinks here, and there is no forward
            // navigation.
            this.Show(previous.Key, previous.Value);
        }

        public void Refresh()
        {
            if(this.CurrentPageKey != null)
            {
                // Refresh builds a fresh page with the same parameter and adds no history entry.
                this.Show(this.CurrentPageKey, this.Parameter);
            }
        }

        private void Show(string pageKey, object parameter)
        {
            // Both checks run before CurrentPageKey and Parameter change, so a failed call leaves
            // them as they were.
            if(!this._pages.TryGetValue(pageKey, out var pageType))
            {
                throw new ArgumentException($"No page is registered under '{pageKey}'.", nameof(pageKey));
            }

            var frame = this.FindFrame()
                        ?? throw new InvalidOperationException($"No frame named '{this._frameName}' is shown.");

            // This needs a public parameterless constructor. A new instance each time means no
            // page state survives navigation.
            var page = Activator.CreateInstance(pageType);
            this.CurrentPageKey = pageKey;
            this.Parameter = parameter;
            // Only a DataContext already set during construction is seen. The parameter reaches it
            // before the frame shows the page.
            if((page as FrameworkElement)?.DataContext is INavigationAwareViewModel navigationAware)
            {
                navigationAware.SetNavigationParameter(parameter);
            }

            frame.Navigate(page);
        }

        /// <summary>
        /// Frames inside pages have their own name scope, so the visual tree of every window is
        /// searched, the main window first.
        /// </summary>
        private Frame FindFrame()
        {
            var application = Application.Current;
            // Without a WPF Application there is no window to search, and Show then throws
            // InvalidOperationException.
            if(application == null)
            {
                return null;
            }

            var windows = new List<Window>();
            if(application.MainWindow != null)
            {
                windows.Add(application.MainWindow);
            }

            // The MainWindow is excluded here because it was already added first.
            windows.AddRange(application.Windows.OfType<Window>().Where(w => w != application.MainWindow));
            foreach(var window in windows)
            {
                // FindName covers only the window's own name scope. The tree walk finds frames
                // inside pages and templates.
                var frame = window.FindName(this._frameName) as Frame ?? FindFrame(window, this._frameName);
                if(frame != null)
                {
                    return frame;
                }
            }

            return null;
        }

        private static Frame FindFrame(DependencyObject parent, string name)
        {
            // The walk is depth-first and the first frame with the name wins. Only elements
            // already in the visual tree are found.
            for(int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if(child is Frame frame && frame.Name == name)
                {
                    return frame;
                }

                var result = FindFrame(child, name);
                if(result != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
