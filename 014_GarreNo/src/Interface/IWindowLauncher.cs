/*
 * Opens, minimizes and closes app windows; each launch method runs asynchronously and yields a
 * bool result.
 */
using System.Threading.Tasks;
using System.Windows;

namespace GarreNo.Interface
{
    public interface IWindowLauncher
    {
        WindowState DefaultWindowState { get; set; }
        Task<bool> TryLaunchRegistration();
        Task<bool> TryLaunchSettings();
        void CloseMainWindow();
        void MinimizeMainWindow();
        Task<bool> TryLaunchEula();
        Task<bool> TrayLaunchAutoDetection();
    }
}
