namespace MileDex.ViewModel
{
    /// <summary>
    ///     Provides an interface for viewmodels who wish to have a parameter on Page Load.
    /// </summary>
    public interface INavigationAwareViewModel
    {
        /// <summary>
        /// Receives the navigation parameter when the page loads; it may be null.
        /// </summary>
        void SetNavigationParameter(object parameter);
    }
}
