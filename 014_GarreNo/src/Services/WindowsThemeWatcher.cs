/*
 * Tracks whether Windows apps use the light or dark theme. Start subscribes through WMI to changes
 * of the SystemUsesLightTheme registry value under the current user's SID in HKEY_USERS, then
 * reads the value once and raises OnThemeChanged. Each later change reads the value again and
 * raises the event on the WMI callback thread. If the watcher cannot be created or started, the
 * error is swallowed and only the initial reading is reported.
 */
using GarreNo.Enum;
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Management;
using System.Security.Principal;

namespace GarreNo.Services
{
    public class WindowsThemeWatcher
    {
        private const string RegistryKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";
        private const string RegistryValueName = "SystemUsesLightTheme";
        private ManagementEventWatcher _watcher;

        public event EventHandler<WindowsTheme> OnThemeChanged;
        public WindowsTheme CurrentTheme { get; private set; }

        public void Start()
        {
            var currentIdentity = WindowsIdentity.GetCurrent();
            // The WQL string needs backslashes doubled, hence the Replace and the escaped
            // separator between the SID and the key path.
            var query = string.Format(CultureInfo.InvariantCulture,
                "SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_USERS' AND KeyPath = '{0}\\\\{1}' AND ValueName = '{2}'",
                currentIdentity.User?.Value, RegistryKeyPath.Replace("\\", "\\\\"), RegistryValueName);

            try
            {
                _watcher = new ManagementEventWatcher(query);
                _watcher.EventArrived += (sender, args) =>
                {
                    CurrentTheme = GetWindowsTheme();
                    OnThemeChanged?.Invoke(this, CurrentTheme);
                };
                _watcher.Start();
            }
            catch (Exception)
            {
            }

            CurrentTheme = GetWindowsTheme();
            OnThemeChanged?.Invoke(this, CurrentTheme);
        }

        public void Stop()
        {
            _watcher?.Stop();
        }

        private WindowsTheme GetWindowsTheme()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath))
            {
                var registryValueObject = key?.GetValue(RegistryValueName);
                // A missing key or value is treated as the dark theme.
                if (registryValueObject == null)
                {
                    return WindowsTheme.Dark;
                }

                // The cast expects a DWORD value. A value of 1 means Light, and 0 means Dark.
                var registryValue = (int)registryValueObject;
                return registryValue > 0 ? WindowsTheme.Light : WindowsTheme.Dark;
            }
        }
    }
}
