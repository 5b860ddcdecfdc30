/*
 * Extends the MVVM Light navigation service with the current parameter, the list of navigable
 * locations, and a refresh operation.
 */
using GalaSoft.MvvmLight.Views;
using System.Collections.Generic;
using fennoren.sydavia.common.ui.Model;

namespace fennoren.sydavia.common.ui.Model
{
    public interface INavigationService : GalaSoft.MvvmLight.Views.INavigationService
    {
        object Parameter { get; }
        IEnumerable<NavigationLocation> NavigableLocations { get; }
        void Refresh();
    }
}
