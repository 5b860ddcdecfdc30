/*
 * Extends the MVVM Light navigation service with the current navigation parameter, an enumerable
 * of reachable locations and a Refresh call.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Views;

namespace MileDex.Model
{
    /// <summary>
    ///     Enables GoBack and GoForward Navigation.
    /// </summary>
    public interface INavigationService : GalaSoft.MvvmLight.Views.INavigationService
    {
        object Parameter { get; }

        IEnumerable<NavigationLocation> NavigableLocations { get; }

        void Refresh();
    }
}
