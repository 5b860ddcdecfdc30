/*
 * Keeps one MotionDescriptor per eligible sensor in MotionList. Each descriptor gets its own
 * long-running task that calls Motion.MotionData with that descriptor. The tasks are steered
 * through three per-descriptor events: MotionShutdown, MotionSuspend and StopRecognition. Sensors
 * enter through AppendAll, which fills an empty list, or through Append, which replaces one
 * sensor's entry; both apply the same simulator, 9D-presence and product/license filters. A
 * gestures switch in the current user's registry is read at construction and watched through
 * WMIRegistry, and its changes suspend or resume every descriptor. All list access locks
 * MotionList, and Dispose stops only the registry watcher, so Stop is needed to release the
 * descriptors.
 */
using CommonData;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using WMITools;
using Microsoft.Win32;

namespace PolarisAgentInterface
{
    public class MotionDispatcher : IDisposable
    {
        private WMIRegistry registry;
        private List<MotionDescriptor> MotionList { get; } = new List<MotionDescriptor>();
        private static readonly ILog _log = LogManager.GetLogger(typeof(MotionDispatcher));
        public static ManualResetEvent MotionShutdown = new ManualResetEvent(false);
        private const string GesturesSubKey = "Jalrotra Jallador\\\\Automation";
        private const string AcquisitionSubKey = "Jalrotra Jallador\\\\Polaris";
        private const string GesturesEnabledName = "IsGesturesEnabled";
        private const string AcquisitionEnabledName = "IsAcquisitionEnabled";
        private const string SimulatorSerialNumber = "99999999";
        private const ushort ProductId9D = 24609;
        private const ushort CerberusProductId = 22099;
        private const ushort RufusProductId = 20534;
        private bool IsDisposed = false;
        private bool gesturesEnabled;

        public MotionDispatcher()
        {
            // The registry helper must exist before IsGesturesEnabled runs, because that method
            // takes the user SID from it.
            registry = new WMIRegistry(OnGestureRegistryKeyValueChanged);
            // The switch is read before subscribing, so gesturesEnabled holds the starting state that
            // later change events compare against.
            gesturesEnabled = IsGesturesEnabled();
            _log.Info(gesturesEnabled ? "Gestures enabled" : "Gestures disabled");
            registry.SubscribeForRegistryKeyChange(GesturesSubKey, GesturesEnabledName);
        }

        ~MotionDispatcher()
        {
            // Cleanup is handled in Dispose
        }

        /// <summary>
        /// Runs on the WMI event callback. The value is re-read from the registry rather than taken
        /// from the event, and the cached gesturesEnabled makes only real transitions act, so
        /// repeated events with the same value change nothing. Enabling goes through
        /// ResumeRecognition and so blocks this callback for about 100 ms.
        /// </summary>
        private void OnGestureRegistryKeyValueChanged(object sender, EventArrivedEventArgs e)
        {
            if (e.NewEvent.ClassPath.ClassName != "RegistryValueChangeEvent")
                return;

            bool enabled = IsGesturesEnabled();
            if (enabled != gesturesEnabled)
            {
                gesturesEnabled = enabled;
                if (enabled)
                {
                    ResumeRecognition();
                    _log.Info("Gestures enabled");
                }
                else
                {
                    SuspendRecognition();
                    _log.Info("Gestures disabled");
                }
            }
        }

        public int MotionListSize()
        {
            return MotionList.Count;
        }

        /// <summary>
        /// Reads the value from the 32-bit view of HKEY_USERS under the SID from WMIRegistry. It
        /// falls back to true in several cases: a missing key leaves value and keyValExists at
        /// true. Text that bool.TryParse rejects, such as "0", makes TryParse return false, and
        /// value is reset to true. A missing value makes ToString throw before value is touched, so
        /// the catch logs it and true is returned. Only "True" or "False", in any case, gives the
        /// stored result.
        /// </summary>
        public bool IsGesturesEnabled()
        {
            RegistryKey rk = null;
            bool value = true;
            string sid = registry.GetSId();
            string keyName = sid + "\\" + GesturesSubKey;
            try
            {
                bool keyValExists = true;
                rk = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry32).OpenSubKey(keyName);
                if (rk != null)
                {
                    keyValExists = Boolean.TryParse(rk.GetValue(GesturesEnabledName).ToString(), out value);
                }
                if (!keyValExists)
                {
                    value = true;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failed to check gesture Enabled / Disabled, returning Gestures enabled", ex);
            }
            finally
            {
                rk?.Close();
            }
            return value;
        }

        /// <summary>
        /// Removing all descriptors sets each one's events and empties the list; the registry
        /// subscription stays active until Dispose.
        /// </summary>
        public void Stop()
        {
            RemoveAll();
        }

        /// <summary>
        /// Removes motion thread descriptor.
        /// </summary>
        /// <param name="id"></param>
        public void Remove(ulong id)
        {
            // Monitor locks are re-entrant, so Append and UpdateMotionListLicense can call this
            // while they already hold the MotionList lock. Only the first descriptor with the id
            // is removed, and a missing id does nothing.
            lock (MotionList)
            {
                int indexToRemove = MotionList.FindIndex(md => md.SensorId == id);
                if (indexToRemove != -1)
                {
                    // All three events are set before the entry is dropped, so whatever waits on
                    // any of them is released for this sensor.
                    MotionList[indexToRemove].MotionShutdown?.Set();
                    MotionList[indexToRemove].MotionSuspend?.Set();
                    MotionList[indexToRemove].StopRecognition?.Set();
                    MotionList[indexToRemove].Motion = null;
                    MotionList[indexToRemove] = null;
                    MotionList.RemoveAt(indexToRemove);
                }
            }
        }

        /// <summary>
        /// Removes all motion thread descriptors
        /// </summary>
        public void RemoveAll()
        {
            lock (MotionList)
            {
                // Same teardown as Remove, applied to every entry before the list is cleared in
                // one step.
                for (var i = 0; i < MotionList.Count; i++)
                {
                    MotionList[i].MotionShutdown?.Set();
                    MotionList[i].MotionSuspend?.Set();
                    MotionList[i].StopRecognition?.Set();
                    MotionList[i].Motion = null;
                    MotionList[i] = null;
                }
                MotionList.Clear();
            }
        }

        /// <summary>
        /// add all or updated sensor from sensor list.
        /// </summary>
        public void AppendAll()
        {
            // SensorList is locked for the whole pass, then MotionList is locked around each check
            // and add. The early return means this only fills an empty list; later updates go
            // through Append.
            lock (CommonData.PolarisImports.SensorList)
            {
                lock (MotionList)
                {
                    if (MotionList.Count > 0)
                        return;
                }

                foreach (CommonData.PolarisImports.PolarisSensor sensor in CommonData.PolarisImports.SensorList)
                {
                    if (sensor.SerialNumber == SimulatorSerialNumber)
                        continue;

                    bool isSimulator;
                    CommonData.PolarisImports.IsSimulator(sensor.SensorId, out isSimulator);
                    if (isSimulator)
                        continue;

                    if (PolarisAgentInterface.Is9DPresent(sensor.SensorId) == false)
                        continue;

                    // Product 9D is always kept, and any other product only when AppLicense equals
                    // LicenseMaintenance. For example, ProductId 22099 under any other license is
                    // skipped.
                    if ((ushort)sensor.ProductId != ProductId9D && PolarisAgentInterface.AppLicense != CommonData.PolarisImports.LicenseMaintenance)
                        continue;

                    MotionDescriptor md = new MotionDescriptor()
                    {
                        Motion = new Motion(),
                        SerialNumber = sensor.SerialNumber,
                        ModelName = sensor.ModelName,
                        SensorId = sensor.SensorId,
                        ProductId = sensor.ProductId,
                        State = sensor.DetectorState,
                    };

                    // The suspend event is set before the task starts, so it is already set when
                    // MotionData first runs while gestures are off.
                    if (!IsGesturesEnabled())
                        md.MotionSuspend.Set();

                    lock (MotionList)
                    {
                        MotionList.Add(md);

                        // The task is started inside the lock after Add, so the descriptor is
                        // already listed when MotionData begins. LongRunning asks the default
                        // scheduler for a dedicated thread instead of a pool thread.
                        new Task(() =>
                        {
                            md.Motion.MotionData(md);
                        }, TaskCreationOptions.LongRunning).Start(TaskScheduler.Default);
                    }
                }
            }
        }

        /// <summary>
        /// Processes one sensor and replaces any entry for the same SensorId. Any exception is
        /// logged and swallowed, so a failing sensor leaves the rest of the list as it was.
        /// </summary>
        public void Append(CommonData.PolarisImports.PolarisSensor sensor)
        {
            if (sensor.SerialNumber == SimulatorSerialNumber)
                return;

            try
            {
                bool isSimulator;
                CommonData.PolarisImports.IsSimulator(sensor.SensorId, out isSimulator);
                if (isSimulator)
                    return;

                if (PolarisAgentInterface.Is9DPresent(sensor.SensorId) == false)
                    return;

                lock (MotionList)
                {
                    // An existing entry is removed before the license check, so a sensor that no
                    // longer passes the check is taken out and not re-added.
                    if (MotionList.Count > 0)
                    {
                        MotionDescriptor md = MotionList.FirstOrDefault(ml => ml.SensorId == sensor.SensorId);
                        if (md != null)
                        {
                            Remove(sensor.SensorId);
                        }
                    }

                    if ((ushort)sensor.ProductId != ProductId9D && PolarisAgentInterface.AppLicense != CommonData.PolarisImports.LicenseMaintenance)
                        return;

                    MotionDescriptor msd = new MotionDescriptor()
                    {
                        Motion = new Motion(),
                        SerialNumber = sensor.SerialNumber,
                        ModelName = sensor.ModelName,
                        SensorId = sensor.SensorId,
                        ProductId = sensor.ProductId,
                        State = sensor.DetectorState,
                    };

                    if (!IsGesturesEnabled())
                        msd.MotionSuspend.Set();

                    MotionList.Add(msd);

                    new Task(() =>
                    {
                        msd.Motion.MotionData(msd);
                    }, TaskCreationOptions.LongRunning).Start(TaskScheduler.Default);
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        /// <summary>
        /// Enable motion data recognition.
        /// </summary>
        public void EnableRecognition()
        {
            lock (MotionList)
            {
                foreach (MotionDescriptor m in MotionList)
                {
                    m.MotionShutdown?.Reset();
                }
            }
        }

        /// <summary>
        /// Disable motion data recognition.
        /// </summary>
        public void DisableRecognition()
        {
            lock (MotionList)
            {
                foreach (MotionDescriptor m in MotionList)
                {
                    m.MotionShutdown?.Set();
                }
            }
        }

        /// <summary>
        /// Disable motion data recognition except for given device.
        /// </summary>
        public void DisableRecognitionExcept(ulong exceptId)
        {
            lock (MotionList)
            {
                // This sets StopRecognition, not MotionShutdown, for every other sensor. Because
                // nothing here resets that event, undoing it takes a Remove and a fresh Append.
                foreach (MotionDescriptor m in MotionList.Where(ml => ml.SensorId != exceptId))
                {
                    m.StopRecognition?.Set();
                }
            }
        }

        public void UpdateState(ulong sensorId, DetectorState state)
        {
            lock (MotionList)
            {
                // The break limits the update to the first descriptor with the id.
                foreach (MotionDescriptor m in MotionList.Where(ml => ml.SensorId == sensorId))
                {
                    m.State = state;
                    break;
                }
            }
        }

        public void ResumeRecognition()
        {
            // sleep a little to let status changed event complete processing
            Thread.Sleep(100);
            lock (MotionList)
            {
                foreach (MotionDescriptor m in MotionList)
                {
                    // Clears suspension on every descriptor, including ones suspended singly
                    // through SuspendRecognitionId or SuspendRecognitionExcept.
                    m.MotionSuspend?.Reset();
                }
            }
        }

        public void ResumeRecognitionId(ulong deviceId)
        {
            // sleep a little to let status changed event complete processing
            Thread.Sleep(100);
            lock (MotionList)
            {
                foreach (MotionDescriptor m in MotionList.Where(ml => ml.SensorId == deviceId))
                {
                    m.MotionSuspend?.Reset();
                }
            }
        }

        public void SuspendRecognition()
        {
            lock (MotionList)
            {
                foreach (MotionDescriptor m in MotionList)
                {
                    m.MotionSuspend?.Set();
                }
            }
        }

        /// <summary>
        /// Suspends every sensor except the given one and leaves that one's suspend event as it
        /// was.
        /// </summary>
        public void SuspendRecognitionExcept(ulong exceptDeviceId)
        {
            lock (MotionList)
            {
                foreach (MotionDescriptor m in MotionList.Where(ml => ml.SensorId != exceptDeviceId))
                {
                    m.MotionSuspend?.Set();
                }
            }
        }

        public void SuspendRecognitionId(ulong deviceId)
        {
            lock (MotionList)
            {
                foreach (MotionDescriptor m in MotionList.Where(ml => ml.SensorId == deviceId))
                {
                    m.MotionSuspend?.Set();
                }
            }
        }

        /// <summary>
        /// Runs in two phases. First, CerberusProductId and RufusProductId descriptors are removed
        /// when the license is not maintenance. Then each given sensor is re-appended, which
        /// replaces its entry and applies the filters again. ToList iterates over a copy, because
        /// Remove changes MotionList and enumerating the live list would throw. For example,
        /// without a maintenance license, a descriptor with ProductId 20534 is removed, and Append
        /// then returns at its license check for that sensor.
        /// </summary>
        public void UpdateMotionListLicense(CommonData.PolarisImports.PolarisSensor[] sensorList)
        {
            lock (sensorList)
            {
                lock (MotionList)
                {
                    foreach (MotionDescriptor d in MotionList.ToList())
                    {
                        if (((ushort)d.ProductId == CerberusProductId || (ushort)d.ProductId == RufusProductId) &&
                            PolarisAgentInterface.AppLicense != CommonData.PolarisImports.LicenseMaintenance)
                        {
                            Remove(d.SensorId);
                        }
                    }
                }

                foreach (CommonData.PolarisImports.PolarisSensor sensor in sensorList)
                {
                    Append(sensor);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases only the managed WMIRegistry watcher; a second call does nothing. Motion tasks
        /// keep running unless Stop or RemoveAll was called.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    registry.Dispose();
                    registry = null;
                }
                IsDisposed = true;
            }
        }
    }
}
