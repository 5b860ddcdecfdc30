/*
 * Runs one JalrotraMessageBroker on a background long-running task so the caller is not blocked by
 * the broker's accept loop. Start sets debug logging and the certificate path before launching.
 * The broker is created on the first start and then reused. Stop stops it, drops the reference and
 * closes the debug logger.
 */
using NormeZo.Logging;
using SymeNex;
using System;
using System.Net;
using System.Threading.Tasks;

namespace DraraVan
{
    public class BrokerServiceWrapper
    {

        public BrokerServiceWrapper()
        {

        }

        public void Start(string certificateFile = null, bool enableDebug = false, IPAddress ipAddress = null)
        {
            DebugLogger.Instance.Enabled = enableDebug;
            // A null argument keeps the path that was already set, which at first is the field's
            // default file name.
            _certificateFile = certificateFile ?? _certificateFile;
            this.Start(ipAddress);
        }

        private void Start(IPAddress ipAddress = null)
        {
            DebugLogger.Instance.WriteLine(_certificateFile, "Start");
            var task = new Task(() =>
            {
                try
                {
                    if (broker == null)
                    {
                        broker = new JalrotraMessageBroker();
                    }
                    // Without an explicit address the broker binds to loopback, so only local
                    // clients can connect. Exceptions from the broker are logged and not rethrown.
                    broker.Start(_certificateFile, ipAddress ?? IPAddress.Loopback);
                }
                catch (Exception ex)
                {
                    DebugLogger.Instance.WriteLine(ex, "Service Start");
                }

            }, TaskCreationOptions.LongRunning);
            task.Start(TaskScheduler.Default);
        }

        private JalrotraMessageBroker broker;

        public void Stop()
        {
            StopBroker();

        }


        private void StopBroker()
        {
            if (broker != null)
            {
                broker.Stop();
                broker = null;
            }
            DebugLogger.Instance.Close();
        }
        private string _certificateFile = "NormeZoServerSSL.cer";
    }
}
