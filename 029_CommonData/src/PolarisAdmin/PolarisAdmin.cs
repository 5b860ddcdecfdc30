using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceProcess;

using System.Net;
using DraraVan;

namespace PolarisAdmin
{
    public partial class PolarisAdmin : ServiceBase
    {
        #region Service Construction and Destruction

        /// <summary>
        /// Construct the Service Instance
        /// </summary>
        public PolarisAdmin()
        {
            InitializeComponent();

            // The flag file is checked once, at construction; creating or deleting it later has no
            // effect until the service is constructed again.
            noserviceFlag = File.Exists(noserviceFlagFile);

            if (System.Configuration.ConfigurationManager.AppSettings.HasKeys())
            {
                string val = System.Configuration.ConfigurationManager.AppSettings.GetValues("sslCertificate")?.FirstOrDefault();
                if (!String.IsNullOrWhiteSpace(val))
                    certificateFile = val;
            }
        }

        // Flag to indicate if service instance is disabled for admin access
        private bool noserviceFlag = false;
        /// <summary>
        /// Resolves under the machine-wide application data folder, so one flag file disables the
        /// service for every user.
        /// </summary>
        private string noserviceFlagFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Jalrotra Jallador", "Polaris", "NoService", "Noservice");

        #region Supporting Services
        /// <summary>
        /// Service used to manage persistent automation service
        /// subscription
        /// </summary>
        private PolarisAdminSubscriber subscriber = new PolarisAdminSubscriber(1);

        private BrokerServiceWrapper broker = new BrokerServiceWrapper();
        /// <summary>
        /// Default used unless the sslCertificate app setting holds a non-blank value.
        /// </summary>
        private string certificateFile = "NormeZoServerSSL.cer";

        #endregion

        #endregion

        #region Service Status

        #region Service Logic
        /// <summary>
        /// Run Time Entry Point
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            try
            {
                // A disabled instance stops itself at once, before the broker or subscriber start.
                if (noserviceFlag)
                {
                    Stop();
                    return;
                }

                // Asks the service control manager for ten more seconds, since broker and
                // subscriber startup may exceed the default start timeout.
                RequestAdditionalTime(10000);

                Start();

                base.OnStart(args);
            }
            catch (Exception ex)
            {
                // Any startup failure terminates the process outright instead of leaving a
                // half-started service running.
                Environment.FailFast("Failed to Start Polaris Admin", ex);
            }
        }

        // Actual service logic
        internal void Start()
        {

            // The broker starts before the subscriber, which connects to it over loopback.
            broker?.Start(null, false, (IPAddress)null);
            subscriber?.Start();
        }


        /// <summary>
        /// Entry point for exit
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                // A disabled instance started nothing, so it needs no extra stop time.
                if (!this.noserviceFlag)
                    RequestAdditionalTime(10000);

                // The subscriber stops before the broker it depends on; both are nulled so a
                // second stop call becomes a no-op through the null-conditional calls.
                subscriber?.Stop();
                subscriber = null;
                broker?.Stop();
                broker = null;

                base.OnStop();
            }
            catch (Exception ex)
            {
                Environment.FailFast("Failed to Stop Polaris Admin", ex);
            }

        }

        /// <summary>
        /// Perform graceful handling of system shutdown
        /// </summary>
        protected override void OnShutdown()
        {
            // Shutdown does not run OnStop here, so the broker and subscriber are not stopped
            // explicitly.
            base.OnShutdown();
        }
        #endregion
        #endregion

        #region Windows Service Boilerplate

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Dispose of any service resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
                components = null;
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ServiceName = "PolarisAdmin";
        }
        #endregion
        #endregion
    }
}
