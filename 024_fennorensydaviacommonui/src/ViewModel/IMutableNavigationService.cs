using System.Windows.Controls;

namespace fennoren.sydavia.common.ui.ViewModel
{
    public interface IMutableNavigationService
    {
        /// <summary>
        /// T is only constrained to a reference type, and icon defaults to an empty string.
        /// </summary>
        void AddPage<T>(string key, string localizedName = null, string icon = "") where T : class;

        /// <summary>
        /// Registers T under its type name as the key.
        /// </summary>
        void AddPage<T>(string localizedName = null, string icon = "") where T : class;
    }
}
