/*
 * Watches one registry value in the hive of the user currently logged on to the machine, using WMI
 * events. GetSId looks up that user's security identifier. SubscribeForRegistryKeyChange uses that
 * identifier as the first segment of the key path under HKEY_USERS, then attaches the
 * constructor's handler to a started watcher. Dispose detaches and stops that watcher. Failures in
 * either step are logged rather than thrown.
 */
using System;
using System.Linq;
using System.Timers;
using System.Management;
using System.Security.Principal;
using log4net;
using System.Runtime;

namespace WMITools
{
    public class WMIRegistry : IDisposable
    {
        private ManagementEventWatcher _watcher;
        private EventArrivedEventHandler _handler;
        private static readonly ILog _log = LogManager.GetLogger(typeof(WMIRegistry));
        private bool IsDisposed;

        public WMIRegistry (EventArrivedEventHandler handler)
        {
            _handler = handler;
        }

        ~WMIRegistry()
        {
        }

        public string GetSId()
        {
            string sid = string.Empty;
            try
            {
                // UserName holds the interactive user as DOMAIN\name; when it is null or empty,
                // the method returns an empty SID.
                ManagementObjectSearcher ms = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem");

                ManagementBaseObject mu = ms.Get().Cast<ManagementBaseObject>().First();

                string user = mu["UserName"] as string;
                if (!string.IsNullOrEmpty(user))
                {
                    NTAccount currentUserNTAccount = new NTAccount(user);
                    sid = ((SecurityIdentifier)currentUserNTAccount.Translate(typeof(SecurityIdentifier))).Value;
                }
            }
            catch (Exception e)
            {
                _log.Error("GetSID: ", e);
            }
            return sid;
        }

        /// <summary>
        /// Subscribe for value change in registry using WMI event listener
        /// </summary>
        /// <param name="subKey">Registry subkey name</param>
        /// <param name="valueName">Registry key name</param>
        public void SubscribeForRegistryKeyChange(string subKey, string valueName)
        {
            try
            {
                string sid = GetSId();
                // The C# literal \\\\ yields two backslashes, which WQL reads as one, so KeyPath
                // becomes SID\subKey; EscapeQuotes keeps a quote inside a name from ending the WQL
                // string literal.
                WqlEventQuery query = new WqlEventQuery(String.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='HKEY_USERS' AND KeyPath='{0}\\\\{1}' AND ValueName='{2}'", EscapeQuotes(sid), EscapeQuotes(subKey), EscapeQuotes(valueName)));
                _watcher = new ManagementEventWatcher(query);
                _watcher.EventArrived += _handler;
                _watcher.Start();
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
        }

        private static string EscapeQuotes(string value)
        {
            // Null passes through unchanged; for example, O'Neil becomes O\'Neil.
            return value == null ? null : value.Replace("'", "\\'");
        }

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                // Only an explicit Dispose stops the watcher, and IsDisposed turns later calls
                // into no-ops.
                if (disposing)
                {
                    if (_watcher != null)
                    {
                        _watcher.EventArrived -= _handler;
                        _watcher.Stop();
                        _watcher = null;
                        _handler = null;
                    }
                }
                IsDisposed = true;
            }
        }
        #endregion
    }
}
