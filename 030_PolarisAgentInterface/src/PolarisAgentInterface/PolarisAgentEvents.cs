/*
 * Turns detector notifications into queued events for PolarisAgentInterface and into reports for
 * an AutomationAgent, and keeps gesture recognition in the MotionDispatcher in step with sensor
 * states. The four delegate fields look up the reporting sensor in PolarisImports.SensorList under
 * a lock when that list is set, build an event-args object, enqueue it on _responseQueue and then
 * set _responseAvailable. The status, state and error handlers then send the automation agent a
 * copy of the sensor list taken under the same lock. EnumerateSensors rebuilds SensorList from the
 * library and runs first in several status cases and in the state handler, so later lookups see
 * current data. GDMList, VersionInfoDic and _armedId carry state from one notification to the
 * next.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using CommonData;
using log4net;
using PolarisInterface;
using static CommonData.PolarisImports;

namespace PolarisAgentInterface
{
    /// <summary>
    /// Holds only static members, so every handler shares one set of GDMList, VersionInfoDic and
    /// _armedId values across all sensors.
    /// </summary>
    public class PolarisAgentEvents
    {
        /// <summary>
        /// Sensor ids recorded by an AsyncStopReason event with parameter 0. An entry leaves the
        /// list on AsyncStop, on SensorDetected, or once it has been reported after a SensorRemoved
        /// event. Handlers lock on the list instance itself.
        /// </summary>
        public static List<ulong> GDMList { get; set; } = new List<ulong>();

        public static PolarisSensorHealthInfo[] HealthInfo =
            new PolarisSensorHealthInfo[0];

        /// <summary>
        /// Version details per device id. SetVersionInfo fills it on ExposureReady, PrepareReady
        /// and SensorDetected, RemoveVersionInfo clears an entry on AsyncStop, and the status
        /// handler reads it for the automation report.
        /// </summary>
        public static ConcurrentDictionary<ulong, VersionInfo> VersionInfoDic =
            new ConcurrentDictionary<ulong, VersionInfo>();

        /// <summary>
        /// Id of the device whose state last became Armed, or 0 when none is pending. When that
        /// device later reaches Monitoring with gestures enabled, recognition resumes for all
        /// sensors and the value is reset to 0. Any other device resumes only its own recognition.
        /// </summary>
        private static ulong _armedId;

        private static readonly ILog _log = LogManager.GetLogger(
            typeof(PolarisAgentEvents));


        /// <summary>
        /// Handles status events. It resolves the sensor and its serial number, runs the per-event
        /// bookkeeping in the switch, and queues the event. After a SensorRemoved event it
        /// re-announces the remaining sensors, and it finishes by sending a status report to the
        /// automation agent.
        /// </summary>
        public static DetectorEventCallback StatusEventCb = delegate (ulong deviceId, DetectorEvent statusEvent, int param)
        {
            PolarisStatusEventArgs polarisStatusEventArgs = null;
            PolarisImports.PolarisSensor polarisSensor = PolarisAgentInterface.PolarisId2PolarisSensor(deviceId);
            // A zero SensorId is replaced by deviceId, so the GDMList, GetSensorInfo and _armedId
            // steps below still work with the reporting device.
            if (polarisSensor.SensorId == 0UL)
            {
                polarisSensor.SensorId = deviceId;
            }
            AutomationAgent automationAgent = new AutomationAgent();
            // The serial number starts empty and is filled from the sensor list, or from the
            // device id when no list exists.
            polarisStatusEventArgs = new PolarisStatusEventArgs("", polarisSensor.ProductId, statusEvent, param);
            if (PolarisImports.SensorList != null)
            {
                lock (PolarisImports.SensorList)
                {
                    // Only the first match is used. Without a match the event keeps an empty
                    // serial number, which the write-back after the switch then writes back onto the local sensor.
                    foreach (PolarisImports.PolarisSensor listedSensor in from Sensor in PolarisImports.SensorList
                                                                            where Sensor.SensorId == deviceId
                                                                            select Sensor)
                    {
                        polarisStatusEventArgs.Parameters["ProductId"] = Convert.ToInt32(listedSensor.ProductId).ToString();
                        polarisStatusEventArgs.Parameters["SerialNumber"] = listedSensor.SerialNumber;
                        polarisSensor = listedSensor;
                        break;
                    }
                }
            }
            else
            {
                // With no sensor list, the decimal device id becomes the serial number, padded
                // with zeros to at least 8 digits. For example, 1234 becomes "00001234". Longer
                // ids are kept whole.
                polarisStatusEventArgs.Parameters["SerialNumber"] = deviceId.ToString().PadLeft(8, '0');
            }
            switch (statusEvent)
            {
                case DetectorEvent.AsyncStop:
                    {
                        // The stopping sensor is taken out of gesture handling, the pending
                        // GDMList entry and the version cache, after the list has been refreshed.
                        EnumerateSensors();
                        PolarisAgentInterface.MotionDispatcher?.Remove(deviceId);
                        // The list reference is read once so that the lock and the operations
                        // inside it use the same instance.
                        List<ulong> gdmlist = GDMList;
                        lock (gdmlist)
                        {
                            if (GDMList.Count > 0)
                            {
                                // Clears any pending entry for a sensor that stops, so the SensorRemoved report below
                                // cannot report it later.
                                GDMList.Remove(polarisSensor.SensorId);
                            }
                        }
                        RemoveVersionInfo(polarisSensor.SensorId);
                        break;
                    }
                case DetectorEvent.ExposureReady:
                    {
                        // Refreshes the list and caches the sensor's version details under
                        // deviceId.
                        EnumerateSensors();
                        PolarisImports.PolarisSensorInfo sensorInfo;
                        PolarisImports.GetSensorInfo(polarisSensor.SensorId, out sensorInfo);
                        SetVersionInfo(sensorInfo, deviceId);
                        break;
                    }
                case DetectorEvent.PrepareReady:
                    {
                        EnumerateSensors();
                        PolarisImports.PolarisSensorInfo sensorInfo;
                        PolarisImports.GetSensorInfo(polarisSensor.SensorId, out sensorInfo);
                        SetVersionInfo(sensorInfo, deviceId);
                        break;
                    }
                case DetectorEvent.SerialNumberChanged:
                    EnumerateSensors();
                    // The length argument is the count of decimal digits in deviceId; for example,
                    // an id of 1234 passes 4.
                    polarisStatusEventArgs.Parameters["SerialNumber"] = PolarisAgentInterface.SerNum2String(deviceId, deviceId.ToString().Length);
                    break;
                case DetectorEvent.SensorDetected:
                    // Refreshes the list first so that the newly detected sensor can be found in
                    // SensorList below.
                    EnumerateSensors();
                    {
                        PolarisImports.PolarisSensorInfo sensorInfo;
                        PolarisImports.GetSensorInfo(polarisSensor.SensorId, out sensorInfo);
                        SetVersionInfo(sensorInfo, deviceId);
                        if (PolarisImports.SensorList != null)
                        {
                            lock (PolarisImports.SensorList)
                            {
                                foreach (PolarisImports.PolarisSensor detectedSensor in from Sensor in PolarisImports.SensorList
                                                                                        where Sensor.SensorId == deviceId
                                                                                        select Sensor)
                                {
                                    polarisStatusEventArgs.Parameters["ProductId"] = Convert.ToInt32(detectedSensor.ProductId).ToString();
                                    polarisStatusEventArgs.Parameters["SerialNumber"] = detectedSensor.SerialNumber;
                                    // Copies the listed values onto the local sensor, so the
                                    // product check below and the dispatcher append use the
                                    // product and serial number from the list.
                                    polarisSensor.SerialNumber = detectedSensor.SerialNumber;
                                    polarisSensor.ProductId = detectedSensor.ProductId;
                                    break;
                                }
                            }
                            // Set whether or not a match was found, so the GDMList removal and the
                            // dispatcher append use the reporting device's id.
                            polarisSensor.SensorId = deviceId;
                        }
                        List<ulong> gdmlist = GDMList;
                        lock (gdmlist)
                        {
                            if (GDMList.Count > 0)
                            {
                                GDMList.Remove(polarisSensor.SensorId);
                            }
                        }
                        // Only Sydavia 9000 sensors go to the motion dispatcher; other products
                        // are reported but not added to gesture handling.
                        if (polarisSensor.ProductId != ProductId.PolarisSydavia9000)
                        {
                            break;
                        }

                        PolarisAgentInterface.MotionDispatcher?.Append(polarisSensor);
                        break;
                    }
                case DetectorEvent.StateChanged:
                    if (polarisSensor.ProductId == ProductId.PolarisSydavia9000)
                    {
                        // The state read here is written into the local sensor. It also decides,
                        // after the switch, whether the last error event is read for the
                        // automation report.
                        GetSensorState(polarisSensor.SensorId, out polarisSensor.DetectorState);
                        if (polarisSensor.DetectorState == DetectorState.Monitoring)
                        {
                            PolarisAgentInterface.MotionDispatcher?.Append(polarisSensor);
                        }

                        // With gestures enabled, recognition resumes after a 100 ms pause. It
                        // resumes for all sensors when this device was the last armed one, and for
                        // this device alone otherwise. With gestures disabled or no dispatcher,
                        // recognition is suspended for all sensors.
                        if ((PolarisAgentInterface.MotionDispatcher != null) &&
                            (PolarisAgentInterface.MotionDispatcher.IsGesturesEnabled()))
                        {
                            // Blocks the calling thread for 100 ms before recognition is resumed.
                            Thread.Sleep(100);
                            if (polarisSensor.SensorId == _armedId)
                            {
                                PolarisAgentInterface.MotionDispatcher?.ResumeRecognition();
                                _armedId = 0;
                            }
                            else
                            {
                                PolarisAgentInterface.MotionDispatcher?.ResumeRecognitionId(deviceId);
                            }
                        }
                        else
                        {
                            PolarisAgentInterface.MotionDispatcher?.SuspendRecognition();
                        }
                    }
                    break;

                case DetectorEvent.DeviceArmed:
                    // Arming a device suspends recognition on every other device, and disarming
                    // suspends it on all of them.
                    PolarisAgentInterface.MotionDispatcher?.SuspendRecognitionExcept(deviceId);

                    break;

                case DetectorEvent.DeviceDisarmed:
                    PolarisAgentInterface.MotionDispatcher?.SuspendRecognition();

                    break;

                case DetectorEvent.AsyncStopReason:
                    // Only a zero parameter records the sensor in GDMList; the SensorRemoved report below reports such
                    // sensors later, after a sensor is removed.
                    if (param == 0)
                    {
                        List<ulong> gdmlist = GDMList;
                        lock (gdmlist)
                        {
                            GDMList.Add(polarisSensor.SensorId);
                        }
                    }

                    break;
            }
            // Copies the serial number chosen for the event back onto the local sensor, so the
            // automation report below carries the same serial number as the queued event.
            polarisSensor.SerialNumber = polarisStatusEventArgs.Parameters["SerialNumber"];
            // The item is enqueued before the signal is set, so a consumer woken by
            // _responseAvailable finds it in the queue.
            PolarisAgentInterface._responseQueue.Enqueue(polarisStatusEventArgs);
            PolarisAgentInterface._responseAvailable.Set();
            // After a removal, each remaining sensor is announced again according to its state. A
            // sensor neither in Standby nor in Monitoring gets a state event. A Monitoring sensor
            // gets a Monitoring state event and then a SensorDetected status with parameter -1. A
            // Standby sensor gets a pending AsyncStopReason report only if it is in GDMList.
            if (statusEvent == DetectorEvent.SensorRemoved)
            {
                lock (PolarisImports.SensorList)
                {
                    foreach (PolarisImports.PolarisSensor remainingSensor in PolarisImports.SensorList)
                    {
                        DetectorState detectorState = remainingSensor.DetectorState;
                        if (detectorState != DetectorState.Standby)
                        {
                            if (detectorState != DetectorState.Monitoring)
                            {
                                PolarisInterface.PolarisStateEventArgs polarisStateEventArgs = new PolarisInterface.PolarisStateEventArgs(remainingSensor.SensorId, remainingSensor.DetectorState, remainingSensor.SerialNumber, remainingSensor.ProductId);
                                PolarisAgentInterface._responseQueue.Enqueue(polarisStateEventArgs);
                                PolarisAgentInterface._responseAvailable.Set();
                            }
                            else
                            {
                                // Built before the state event but enqueued after it, so consumers
                                // see the Monitoring state first and then SensorDetected, with one
                                // signal for both.
                                PolarisStatusEventArgs sensorDetectedArgs = new PolarisStatusEventArgs(remainingSensor.SerialNumber, remainingSensor.ProductId, DetectorEvent.SensorDetected, -1);
                                PolarisInterface.PolarisStateEventArgs monitoringStateArgs = new PolarisInterface.PolarisStateEventArgs(remainingSensor.SensorId, DetectorState.Monitoring, remainingSensor.SerialNumber, remainingSensor.ProductId);
                                PolarisAgentInterface._responseQueue.Enqueue(monitoringStateArgs);
                                PolarisAgentInterface._responseQueue.Enqueue(sensorDetectedArgs);
                                PolarisAgentInterface._responseAvailable.Set();
                            }
                        }
                        else
                        {
                            if (GDMList.Count > 0 && GDMList.Contains(remainingSensor.SensorId))
                            {
                                PolarisStatusEventArgs asyncStopArgs = new PolarisStatusEventArgs(remainingSensor.SerialNumber, remainingSensor.ProductId, DetectorEvent.AsyncStopReason, 0);
                                PolarisAgentInterface._responseQueue.Enqueue(asyncStopArgs);
                                PolarisAgentInterface._responseAvailable.Set();
                                // Removing the id after reporting it means a later removal does
                                // not report the same sensor again.
                                GDMList.Remove(remainingSensor.SensorId);
                            }
                        }
                    }
                }
            }
            // Exceptions from here on are only logged. By this point the event is already in the
            // queue, so a failed automation report does not affect consumers of _responseQueue.
            try
            {
                VersionInfo versionInfo = new VersionInfo();
                // When the dictionary has entries but none for deviceId, TryGetValue sets
                // versionInfo to default(VersionInfo) in place of the new instance. Only an empty
                // dictionary leads to the new instance carrying the local serial number.
                if (VersionInfoDic.Count > 0)
                {
                    VersionInfoDic.TryGetValue(deviceId, out versionInfo);
                }
                else
                {
                    versionInfo.SerialNumber = polarisSensor.SerialNumber;
                }
                int lastErrorCode = 0;
                int lastExceptionType = -1;
                // The last error is read only in these four states. Otherwise lastExceptionType stays -1
                // and lastErrorCode stays 0.
                if (polarisSensor.DetectorState == DetectorState.EnableRetry ||
                    polarisSensor.DetectorState == DetectorState.Idle ||
                    polarisSensor.DetectorState == DetectorState.Armed ||
                    polarisSensor.DetectorState == DetectorState.Monitoring)
                {
                    GetLastErrorEvent(deviceId, out lastExceptionType, out lastErrorCode);
                }
                lock (PolarisImports.SensorList)
                {
                    // A disconnect with no recorded error code is reported with error code 1004
                    // and exception type 2 in place of the zero code.
                    if (statusEvent == DetectorEvent.DeviceDisconnected && lastErrorCode == 0)
                    {
                        lastErrorCode = 1004;
                        lastExceptionType = 2;
                    }
                    // The sensor list is copied with ToList while the lock is held, so the agent
                    // receives a snapshot that later enumerations cannot change.
                    automationAgent.Status(polarisSensor.SerialNumber, polarisSensor.ProductId, statusEvent, param, (ExceptionType)lastExceptionType, (ErrorCode)lastErrorCode, (from Sensor in PolarisImports.SensorList
                                                                                                                                                                            select Sensor).ToList<PolarisSensor>(), versionInfo);
                }
            }
            catch (Exception exception)
            {
                _log.Error(exception);
            }
        };


        /// <summary>
        /// Handles state changes. It refreshes and searches the sensor list, queues a state event,
        /// updates gesture recognition according to the new state, and reports the state with the
        /// last status and error events to the automation agent.
        /// </summary>
        public static StateChangeCallback StateEventCb = delegate (ulong deviceId, DetectorState stateEvent)
        {
            EnumerateSensors();
            PolarisSensor polarisSensor = default(PolarisSensor);
            if (PolarisImports.SensorList != null)
            {
                lock (PolarisImports.SensorList)
                {
                    foreach (PolarisSensor listedSensor in from Sensor in PolarisImports.SensorList
                                                             where Sensor.SensorId == deviceId
                                                             select Sensor)
                    {
                        polarisSensor = listedSensor;
                        break;
                    }
                }
            }
            // Set after the search, so a device that is not in the list still reports its own id.
            // Its serial number and product stay at their default values.
            polarisSensor.SensorId = deviceId;
            PolarisStateEventArgs polarisStateEventArgs = new PolarisStateEventArgs(deviceId, stateEvent, polarisSensor.SerialNumber, polarisSensor.ProductId);
            // The dispatcher is told of every state change before the per-state handling below
            // runs.
            PolarisAgentInterface.MotionDispatcher?.UpdateState(deviceId, stateEvent);
            switch (stateEvent)
            {
                case DetectorState.Armed:
                    // Remembered so that the same device reaching Monitoring resumes recognition
                    // for all sensors.
                    _armedId = deviceId;
                    break;
                case DetectorState.Monitoring:
                    if (PolarisAgentInterface.MotionDispatcher != null &&
                        PolarisAgentInterface.MotionDispatcher.IsGesturesEnabled())
                    {
                        // SensorId was set to deviceId above, so this compares the reporting
                        // device with the last armed one. Unlike the StateChanged status path, no
                        // pause comes before resuming.
                        if (polarisSensor.SensorId == _armedId)
                        {
                            PolarisAgentInterface.MotionDispatcher?.ResumeRecognition();
                            _armedId = 0;
                        }
                        else
                        {
                            PolarisAgentInterface.MotionDispatcher?.ResumeRecognitionId(deviceId);
                        }
                    }
                    break;
                case DetectorState.Inactive:
                    // An inactive device has only its own recognition suspended; other sensors
                    // keep theirs.
                    PolarisAgentInterface.MotionDispatcher?.SuspendRecognitionId(deviceId);
                    break;
                case DetectorState.Standby:
                    break;
                case DetectorState.Idle:
                    break;
            }
            PolarisAgentInterface._responseQueue.Enqueue(polarisStateEventArgs);
            PolarisAgentInterface._responseAvailable.Set();
            AutomationAgent automationAgent = new AutomationAgent();
            int lastEvent = 0;
            int lastEventParam = 0;
            int lastErrorCode = 0;
            int lastExceptionType = -1;
            // The state tested here is the one held in the refreshed list, not stateEvent. Outside
            // these four states the report carries event 0, parameter 0, exception type -1 and
            // error code 0.
            if (polarisSensor.DetectorState == DetectorState.Armed ||
                polarisSensor.DetectorState == DetectorState.Monitoring ||
                polarisSensor.DetectorState == DetectorState.Idle ||
                polarisSensor.DetectorState == DetectorState.EnableRetry)
            {
                GetLastStatusEvent(deviceId, out lastEvent, out lastEventParam);
                GetLastErrorEvent(deviceId, out lastExceptionType, out lastErrorCode);
            }
            // An implausible-image status with no recorded error is reported as
            // POLARIS_IMAGE_NOT_PLAUSIBLE with exception type 2.
            if (lastEvent == (int)DetectorEvent.EXPOSED_IMAGE_NOT_PLAUSIBLE_EVENT && lastErrorCode == 0)
            {
                lastErrorCode = (int)ErrorCodeEx.POLARIS_IMAGE_NOT_PLAUSIBLE;
                lastExceptionType = 2;
            }
            lock (PolarisImports.SensorList)
            {
                automationAgent.State(polarisSensor.SerialNumber, polarisSensor.ProductId, stateEvent, (from Sensor in PolarisImports.SensorList
                                                                                                        select Sensor).ToList<PolarisSensor>(), (DetectorEvent)lastEvent, lastEventParam, (ExceptionType)lastExceptionType, (ErrorCode)lastErrorCode);
            }
        };


        /// <summary>
        /// Handles error events. It builds a sensor record from the device id, with DetectorState
        /// and ModelName copied from the list, queues an error event and reports it to the
        /// automation agent. A fatal error also removes the sensor from gesture handling.
        /// </summary>
        public static ErrorEventCallback ErrorEventCb = delegate (ulong deviceId, ExceptionType errorEvent, ErrorCode errorCode)
        {
            string text = "";
            // Here the serial number is the plain decimal device id, without the 8-digit padding
            // used by the status handler.
            PolarisSensor polarisSensor = new PolarisSensor
            {
                SerialNumber = deviceId.ToString(),
                SensorId = deviceId
            };
            if (PolarisImports.SensorList != null)
            {
                lock (PolarisImports.SensorList)
                {
                    foreach (PolarisImports.PolarisSensor listedSensor in PolarisImports.SensorList)
                    {
                        if (listedSensor.SensorId == deviceId)
                        {
                            polarisSensor.DetectorState = listedSensor.DetectorState;
                            polarisSensor.ModelName = listedSensor.ModelName;
                            break;
                        }
                    }
                }
            }
            // The text is a product prefix plus a severity word. For example, a Sydavia 9000 with
            // a Fatal error gives "SYDAVIA sensor: Fatal Error". Info keeps only the prefix, and
            // an unknown exception type replaces the whole text with "Undefined".
            switch (polarisSensor.ProductId)
            {
                case ProductId.PolarisVision2200:
                case ProductId.PolarisFocus2300:
                    text = "JalroTra Sensor: ";
                    break;

                case ProductId.PolarisSydavia9000:
                    text = "SYDAVIA sensor: ";
                    break;
            }
            switch (errorEvent)
            {
                case ExceptionType.Fatal:
                    PolarisAgentInterface.MotionDispatcher?.Remove(polarisSensor.SensorId);
                    text += "Fatal Error";
                    break;

                case ExceptionType.Warning:
                    text += "warning";
                    break;

                case ExceptionType.Error:
                    text += "error";
                    break;

                case ExceptionType.Info:
                    break;

                default:
                    text = "Undefined";
                    break;
            }
            // The timestamp uses the invariant culture, so its format does not depend on the
            // machine's regional settings.
            PolarisErrorEventArgs polarisErrorEventArgs = new PolarisErrorEventArgs(DateTime.Now.ToString(CultureInfo.InvariantCulture), errorEvent, errorCode, polarisSensor.SerialNumber, polarisSensor.ProductId);
            PolarisAgentInterface._responseQueue.Enqueue(polarisErrorEventArgs);
            PolarisAgentInterface._responseAvailable.Set();
            AutomationAgent automationAgent = new AutomationAgent();
            int lastEvent = 0;
            int lastEventParam = 0;
            // The last status event is read only for these four list states; otherwise the report
            // carries event 0 with parameter 0.
            if (polarisSensor.DetectorState == DetectorState.Armed ||
                polarisSensor.DetectorState == DetectorState.Monitoring ||
                polarisSensor.DetectorState == DetectorState.Idle ||
                polarisSensor.DetectorState == DetectorState.EnableRetry)
            {
                GetLastStatusEvent(deviceId, out lastEvent, out lastEventParam);
            }
            lock (PolarisImports.SensorList)
            {
                automationAgent.Error(polarisSensor.SerialNumber, polarisSensor.ProductId, errorEvent, errorCode, (DetectorEvent)lastEvent, lastEventParam, (from Sensor in PolarisImports.SensorList
                                                                                                                                                        select Sensor).ToList<PolarisSensor>());
            }
        };

        /// <summary>
        /// Handles log messages. It tags each message with the sensor's serial number and product
        /// and queues it; no automation report is sent.
        /// </summary>
        public static LogCallback LogEventCb = delegate (ulong deviceId, string timeStamp, string logMessage)
        {
            PolarisSensor polarisSensor = default(PolarisSensor);
            if (PolarisImports.SensorList != null)
            {
                lock (PolarisImports.SensorList)
                {
                    PolarisSensor[] sensorList = PolarisImports.SensorList;
                    // Matching is skipped for an empty list. The id fallback below then still
                    // gives the event the reporting device's id.
                    if (sensorList != null && sensorList.Length != 0)
                    {
                        foreach (PolarisSensor listedSensor in from Sensor in PolarisImports.SensorList
                                                                 where Sensor.SensorId == deviceId
                                                                 select Sensor)
                        {
                            polarisSensor = listedSensor;
                            break;
                        }
                    }
                    // The fallback runs only when SensorList is set. With no list, the sensor
                    // keeps all default values, including a zero id.
                    if (polarisSensor.SensorId == 0UL)
                    {
                        polarisSensor.SensorId = deviceId;
                    }
                }
            }
            PolarisLogEventArgs polarisLogEventArgs = new PolarisLogEventArgs(timeStamp, logMessage, polarisSensor.SerialNumber, polarisSensor.ProductId);
            PolarisAgentInterface._responseQueue.Enqueue(polarisLogEventArgs);
            PolarisAgentInterface._responseAvailable.Set();
        };

        /// <summary>
        /// Rebuilds SensorList from the library's sensor count. The list is replaced only when the
        /// count call returns Ok and a list already exists; a null SensorList is left null. A count
        /// of 0 leaves an empty array and returns Ok. A count above 0 returns the result of the
        /// enumeration call that fills the new array.
        /// </summary>
        public static ErrorCode EnumerateSensors()
        {
            var errorCode =
                GetSensorCount(out var sensorCount);
            var sensorList = SensorList;
            if ((errorCode == ErrorCode.Ok) & (sensorList != null))
            {
                lock (sensorList)
                {
                    // A fresh array is sized to the reported count, so stale entries from the
                    // previous list cannot remain.
                    SensorList = new PolarisSensor[sensorCount];
                    if (sensorCount > 0)
                    {
                        errorCode = PolarisImports.EnumerateSensors(SensorList, out sensorCount);
                    }
                }
            }

            return errorCode;
        }

        /// <summary>
        /// Builds a VersionInfo from the library's sensor info and stores it under devId, replacing
        /// any earlier entry. A zero devId stores nothing.
        /// </summary>
        private static void SetVersionInfo(PolarisImports.PolarisSensorInfo sensorInfo, ulong devId)
        {
            var tmpVersion = new VersionInfo
            {
                SerialNumber = sensorInfo.SerialNumber,
                ModelName = sensorInfo.ModelName,
                FirmwareVersion = sensorInfo.FirmwareVersion,
                APIVersion = sensorInfo.APIVersion,
                DriverVersion = sensorInfo.DriverVersion,
                LibraryVersion = sensorInfo.LibraryVersion,
                HardwareVersion = sensorInfo.HardwareVersion,
                ManufacturerName = sensorInfo.ManufacturerName,
                GestureCap = false
            };

            if (devId != 0)
            {
                // Gesture capability requires both the Sydavia 9000 product id and a true result
                // from Is9DPresent for the device.
                tmpVersion.GestureCap = sensorInfo.ProductID == (int)ProductId.PolarisSydavia9000 && PolarisAgentInterface.Is9DPresent(devId);
                VersionInfoDic.AddOrUpdate(devId, tmpVersion,
                    (key, value) => tmpVersion);
            }
        }

        /// <summary>
        /// Returns true only if an entry for devId existed and was removed.
        /// </summary>
        private static bool RemoveVersionInfo(ulong devId)
        {
            return VersionInfoDic.TryRemove(devId, out _);
        }
    }
}
