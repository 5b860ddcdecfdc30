/*
 * Declares registration of navigation pages by type T, restricted to reference types.
 */
using GalaSoft.MvvmLight.Views;

namespace MileDex.ViewModel
{
    /// <summary>
    ///     Enables registration of NavigationPages.
    /// </summary>
    public interface IMutableNavigationService
    {
        /// <summary>
        /// Overload without a key; display name defaults to null, icon to empty.
        /// </summary>
        void AddPage<T>(string localizedName = null, string icon = "") where T : class;
        void AddPage<T>(string key, string localizedName, string icon = "") where T : class;
    }
}
