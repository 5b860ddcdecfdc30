/*
 * Keeps one per-user automation flag, whether gestures are enabled, in memory and mirrors it in
 * the 32-bit view of the current user's registry. The constructor reads the stored value once
 * through GetRegistryKey. The property setter writes back through SetKey only when the value
 * actually changes. Both helpers print and swallow any exception, so a failed read falls back to
 * the default and a failed write leaves only the in-memory value updated.
 */
using System;
using Microsoft.Win32;

namespace MileDex
{
    public class BridgeUserConfigurationManager
    {
        private const string _subKey = @"Jalrotra Jallador\Automation\";
        private const string _gesturesEnabledName = "IsGesturesEnabled";
        private const string _serviceRunningName = "IsServiceRunning";

        private bool _isGesturesEnabled = true;

        public BridgeUserConfigurationManager()
        {
            // A missing key or value gives null, so bool.Parse throws and the catch returns the
            // default true; a stored "False" string gives false.
            _isGesturesEnabled = GetRegistryKey(RegistryHive.CurrentUser, _subKey, _gesturesEnabledName, true, i => bool.Parse((string)i));
        }

        public bool IsGesturesEnabled
        {
            get { return _isGesturesEnabled; }
            set 
            {
                if (_isGesturesEnabled != value)
                {
                    _isGesturesEnabled = value;
                    SetKey(RegistryHive.CurrentUser, _subKey, _gesturesEnabledName, value);
                }
            }
        }

        /// <summary>
        /// Opens the hive and subkey, then converts the raw value and closes the subkey on every
        /// path. Any exception, including one from converter, is printed and defaultValue is
        /// returned.
        /// </summary>
        private T GetRegistryKey<T>(RegistryHive registryHive, string subKey, string name, T defaultValue = default(T),
            Func<object, T> converter = null)
        {
            RegistryKey registryKey = null;
            try
            {
                registryKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry32).OpenSubKey(subKey);
                object o = registryKey?.GetValue(name);
                if (converter == null)
                {
                    return (T)o;
                }
                return converter(o);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                registryKey?.Close();
            }
            return defaultValue;
        }

        private void SetKey<T>(RegistryHive registryHive, string subKey, string name, T value)
        {
            RegistryKey subKeyCreated = null;
            RegistryKey mainKey = null;
            try
            {
                mainKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry32);
                subKeyCreated = mainKey.CreateSubKey(subKey, true);

                // A bool boxed as object is stored in its string form, "True" or "False", which is
                // what the constructor's bool.Parse reads back.
                subKeyCreated.SetValue(name, value);
                return;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                subKeyCreated?.Close();
                mainKey?.Close();
            }
        }
    }
}
