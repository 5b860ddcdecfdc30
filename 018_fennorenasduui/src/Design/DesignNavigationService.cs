/*
 * Implements INavigationService with navigation methods that do nothing. Its three get-only
 * properties are never assigned, so they always return null.
 */
using System.Collections.Generic;
using fennoren.sydavia.common.ui.Model;

namespace fennoren.asdu.ui.Design
{
    public class DesignNavigationService : INavigationService
    {
        public void GoBack()
        {
        }

        public void NavigateTo(string pageKey)
        {
        }

        public void NavigateTo(string pageKey, object parameter)
        {
        }

        public string CurrentPageKey { get; }
        public object Parameter { get; }
        public IEnumerable<NavigationLocation> NavigableLocations { get; }
        public void Refresh()
        {
        }
    }
}
