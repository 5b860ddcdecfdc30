using System;
using System.IO;
using System.IO.Pipes;
using fennoren.sydavia.common;
using GarreNo.Interface;
using IotMessages;
using Newtonsoft.Json;

namespace GarreNo.InterProcessComm
{
    /// <summary>
    /// Hands the opt-in to the connect service, which talks to the cloud, over the service's IoT
    /// message pipe: a line-framed exchange of OPEN, one single-line JSON message, then CLOSE.
    /// </summary>
    public class CloudInformationManager : IOptInInformationManager
    {
        private const string PipeName = "dorbefen-iot_{ABD34522-FE06-47BB-A118-11B333C4146C}";
        private const int PipeTimeoutMs = 500;
        private readonly ILogger _logger;

        public CloudInformationManager(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// False when the connect service is not listening; the local and shared copies are saved
        /// either way.
        /// </summary>
        public bool Save(OptInMessage optInInformation)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
                {
                    client.Connect(PipeTimeoutMs);
                    var writer = new StreamWriter(client) { AutoFlush = true };
                    writer.WriteLine("OPEN");
                    writer.WriteLine(JsonConvert.SerializeObject(optInInformation, Formatting.None, IotJsonSerialization.Settings));
                    writer.WriteLine("CLOSE");
                }

                return true;
            }
            catch (Exception e)
            {
                _logger?.Warn($"Contact info not handed to the connect service: {e.Message}");
                return false;
            }
        }
    }
}
