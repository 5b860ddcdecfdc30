using System;
using GalaSoft.MvvmLight;

namespace fennoren.sydavia.common.ui.ViewModel
{
    /// <summary>
    ///     Base view model for all navigable views, implements <seealso cref="INavigationAwareViewModel" /> and
    ///     <seealso cref="IDisposable" />.
    /// </summary>
    public abstract class NavigableViewModel : ViewModelBase, IDisposable, INavigationAwareViewModel
    {
        /// <summary>
        ///     Gets the navigation parameter for a view.
        /// </summary>
        protected object NavigationParameter;

        /// <inheritdoc />
        public void Dispose()
        {
            // Runs MVVM Light Cleanup, which unregisters this instance from its messenger. Derived
            // classes override Cleanup to release more.
            this.Cleanup();
        }

        /// <inheritdoc />
        public virtual void SetNavigationParameter(object parameter)
        {
            // Stores the value for derived classes. Override to react when it arrives.
            this.NavigationParameter = parameter;
        }
    }
}
