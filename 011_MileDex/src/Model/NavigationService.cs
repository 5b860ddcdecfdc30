using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MileDex.ViewModel;

namespace MileDex.Model
{
    /// <summary>
    /// Shows the pages registered with AddPage in the Frame named frameName. The frame is looked up
    /// on each navigation in the visual trees of the application's windows, because frames inside a
    /// Page have their own name scope. Each navigation creates a new page; its view model gets the
    /// parameter when it implements INavigationAwareViewModel.
    /// </summary>
    public class NavigationService : INavigationService, IMutableNavigationService
    {
        private readonly string _frameName;
        private readonly List<NavigationLocation> _locations = new List<NavigationLocation>();
        private readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();
        /// <summary>
        /// Keeps each page's parameter, so GoBack recreates a page with the parameter it was shown
        /// with.
        /// </summary>
        private readonly Stack<KeyValuePair<string, object>> _history = new Stack<KeyValuePair<string, object>>();

        public NavigationService(string frameName)
        {
            _frameName = frameName;
        }

        public string CurrentPageKey { get; private set; }

        public object Parameter { get; private set; }

        public IEnumerable<NavigationLocation> NavigableLocations
        {
            get { return _locations; }
        }

        /// <summary>
        /// The key is the type name; registering a key again replaces its entry.
        /// </summary>
        public void AddPage<T>(string localizedName = null, string icon = "") where T : class
        {
            AddPage<T>(typeof(T).Name, localizedName, icon);
        }

        public void AddPage<T>(string key, string localizedName, string icon = "") where T : class
        {
            _pages[key] = typeof(T);
            // Removes the old entry for this key so re-registering does not list it twice. The new
            // entry goes to the end.
            _locations.RemoveAll(l => l.SourceKey == key);
            _locations.Add(new NavigationLocation(key, localizedName, icon));
        }

        public void NavigateTo(string pageKey)
        {
            NavigateTo(pageKey, null);
        }

        public void NavigateTo(string pageKey, object parameter)
        {
            // Nothing is pushed before the first page, so GoBack from it does nothing.
            if (CurrentPageKey != null)
            {
                // Pushed before Show. If Show throws on an unknown key or missing frame, this
                // entry is already on the stack.
                _history.Push(new KeyValuePair<string, object>(CurrentPageKey, Parameter));
            }
            Show(pageKey, parameter);
        }

        public void GoBack()
        {
            if (_history.Count > 0)
            {
                var previous = _history.Pop();
                // The current page is not pushed, so there is no going forward again.
                Show(previous.Key, previous.Value);
            }
        }

        /// <summary>
        /// Shows a new instance of the current page with the same parameter and leaves history
        /// unchanged.
        /// </summary>
        public void Refresh()
        {
            if (CurrentPageKey != null)
            {
                Show(CurrentPageKey, Parameter);
            }
        }

        private void Show(string pageKey, object parameter)
        {
            // An unknown key throws before any state changes.
            if (!_pages.TryGetValue(pageKey, out var pageType))
            {
                throw new ArgumentException($"No page is registered under '{pageKey}'.", nameof(pageKey));
            }

            var frame = FindFrame() ?? throw new InvalidOperationException($"No frame named '{_frameName}' is shown.");
            // The page type needs a public parameterless constructor.
            var page = Activator.CreateInstance(pageType);
            CurrentPageKey = pageKey;
            Parameter = parameter;
            // DataContext is read right after construction, so only a view model set by the
            // constructor or its XAML gets the parameter.
            if ((page as FrameworkElement)?.DataContext is INavigationAwareViewModel navigationAware)
            {
                navigationAware.SetNavigationParameter(parameter);
            }
            frame.Navigate(page);
        }

        private Frame FindFrame()
        {
            var application = Application.Current;
            if (application == null)
            {
                return null;
            }

            // Searches the main window first, then the other windows in their collection order.
            var windows = application.Windows.OfType<Window>().OrderBy(w => w == application.MainWindow ? 0 : 1);
            foreach (var window in windows)
            {
                // FindName covers frames in the window's own name scope. The tree walk finds
                // frames inside pages.
                var frame = window.FindName(_frameName) as Frame ?? FindFrame(window, _frameName);
                if (frame != null)
                {
                    return frame;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first over the visual tree; the first match wins. Elements not yet built into the
        /// visual tree are not found.
        /// </summary>
        private static Frame FindFrame(DependencyObject parent, string name)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is Frame frame && frame.Name == name)
                {
                    return frame;
                }
                var result = FindFrame(child, name);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
    }
}
