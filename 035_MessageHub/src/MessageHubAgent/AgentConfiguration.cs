using System;
using System.Configuration;

namespace MessageHubAgent
{
    /// <summary>
    /// Name of an agent and where its hub is. The hub address is the setting MESSAGEHUB_URL
    /// (environment variable), else appSettings "MessageHubUrl" of the program's config file, else
    /// the local hub at http://127.0.0.1:5080/messagehub.
    /// </summary>
    public class AgentConfiguration
    {
        public const string HubUrlSetting = "MESSAGEHUB_URL";
        public const string HubUrlAppSetting = "MessageHubUrl";
        public const string DefaultHubUrl = "http://127.0.0.1:5080/messagehub";

        public AgentConfiguration(string name)
            : this(name, null)
        {
        }

        public AgentConfiguration(string name, string configFile)
        {
            Name = name;
            ConfigFile = configFile;
        }

        public string Name { get; }

        /// <summary>The service's own settings file, kept for the agent that owns it.</summary>
        public string ConfigFile { get; }

        public string HubUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable(HubUrlSetting);
                if (string.IsNullOrWhiteSpace(url)) url = ConfigurationManager.AppSettings[HubUrlAppSetting];
                return string.IsNullOrWhiteSpace(url) ? DefaultHubUrl : url;
            }
        }
    }
}
