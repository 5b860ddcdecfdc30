/*
 * Implements the window launcher without opening any windows: close and minimize do nothing, and
 * each launch method returns a task that completes with true on the thread pool.
 */
using System.Threading.Tasks;
using System.Windows;
using GarreNo.Interface;

namespace GarreNo.Design
{
    public class DesignWindowLauncher : IWindowLauncher
    {
        /// <summary>
        /// Only stored; nothing in this class reads it.
        /// </summary>
        public WindowState DefaultWindowState { get; set; }
        public void CloseMainWindow()
        {
            
        }

        public void MinimizeMainWindow()
        {
            
        }

        public Task<bool> TryLaunchRegistration()
        {
            return Task.Run(() => true);
        }

        public Task<bool> TryLaunchSettings()
        {
            return Task.Run(() => true);
        }

        public Task<bool> TryLaunchEula()
        {
            return Task.Run(() => true);
        }

        public Task<bool> TrayLaunchAutoDetection()
        {
            return Task.Run(() => true);
        }
    }
}
