using System;
using System.IO;
using System.ServiceProcess;
using log4net;

namespace PolarisAgent
{
    /// <summary>
    /// The Windows service "PolarisAgent": runs the PolarisAgentInterface (sensor SDK, TCP server,
    /// broker reports, gestures) and hands it the power events. PolarisAdmin starts and stops it.
    /// </summary>
    public class PolarisAgent : ServiceBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(PolarisAgent));

        /// <summary>
        /// The flag file of PolarisConfig -disable, as PolarisAdmin reads it.
        /// </summary>
        private readonly string noserviceFlagFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Jalrotra Jallador", "Polaris", "NoService", "Noservice");

        private PolarisAgentInterface.PolarisAgentInterface agent;

        public PolarisAgent()
        {
            ServiceName = "PolarisAgent";
            CanHandlePowerEvent = true;
            CanShutdown = true;
        }

        protected override void OnStart(string[] args)
        {
            if (File.Exists(noserviceFlagFile))
            {
                Stop();
                return;
            }

            agent = new PolarisAgentInterface.PolarisAgentInterface();
            if (!agent.Start())
                Log.Error("PolarisAgentInterface did not start.");
        }

        protected override void OnStop()
        {
            agent?.Stop();
            agent = null;
        }

        protected override void OnShutdown()
        {
            OnStop();
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            agent?.OnPowerEvent(powerStatus);
            return true;
        }
    }
}
