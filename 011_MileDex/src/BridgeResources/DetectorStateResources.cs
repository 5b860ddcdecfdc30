using System;
using CommonData;

namespace MileDex.BridgeResources
{
    /// <summary>
    /// Maps a detector state to the status icon shown for a sensor and on the tray icon.
    /// </summary>
    public static class DetectorStateResources
    {
        private const string IconFolder = "pack://application:,,,/MileDex;component/src/Icon/";

        /// <summary>
        /// The groups are those PolarisMonitor ranks sensors by: Ready/SteadyState/Exposed show the
        /// ready icon, Developed and Idle/Connected the busy icon, Unconfigure/Error the error icon,
        /// and Stopped or any other state the stopped icon. CommonData gives some of these names
        /// one value, so the first group that names a value decides.
        /// </summary>
        public static Uri ToResourceUri(this DetectorState state)
        {
            string icon = "sensor_stopped.ico";
            if (state == DetectorState.Ready || state == DetectorState.SteadyState || state == DetectorState.Exposed)
                icon = "sensor_ready.ico";
            else if (state == DetectorState.Developed || state == DetectorState.Idle || state == DetectorState.Connected)
                icon = "sensor_busy.ico";
            else if (state == DetectorState.Unconfigure || state == DetectorState.Error)
                icon = "sensor_error.ico";
            return new Uri(IconFolder + icon, UriKind.Absolute);
        }
    }
}
