/*
 * Contract for view models that accept a navigation parameter object.
 */
namespace fennoren.sydavia.common.ui.ViewModel
{
    public interface INavigationAwareViewModel
    {
        void SetNavigationParameter(object parameter);
    }
}
