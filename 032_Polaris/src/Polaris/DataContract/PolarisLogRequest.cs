/*
 * Defines the Log command message, which carries a serial number, a timestamp and log text as
 * plain strings in Parameters. The public constructor fills both the properties and the
 * dictionary. Parse accepts only requests whose Command is "Log" and hands them to the protected
 * constructor.
 */
using NormeZo.DataContract;
using System.Collections.Generic;

namespace Polaris.DataContract
{
    public class PolarisLogRequest : Request
    {

        public const string CommandToken = "Log";

        public string SerialNumber { get; set; }

        public string TimeStamp { get; set; }

        public string LogMessage { get; set; }

        public PolarisLogRequest(string serialNumber, string timeStamp, string logMessage)
        {
            APIKey = PolarisDataContract.Data.ApiKey;
            Command = CommandToken;
            SerialNumber = serialNumber;
            TimeStamp = timeStamp;
            LogMessage = logMessage;

            Parameters["Sender"] = Sender;
            Parameters["SerialNumber"] = SerialNumber;
            Parameters["LogMessage"] = LogMessage;
            // The timestamp string is passed through exactly as given, with no formatting applied.
            Parameters["TimeStamp"] = TimeStamp;
        }

        public string LogParameters { get; set; }

        public static PolarisLogRequest Parse(IRequest request)
        {
            if (request == null)
                return null;

            if (request.Command != CommandToken)
                return null;

            return new PolarisLogRequest(request);
        }

        /// <summary>
        /// Reads only the LogParameters key, so SerialNumber, TimeStamp and LogMessage stay null on
        /// a parsed request even when their keys are present.
        /// </summary>
        protected PolarisLogRequest(IRequest commandRequest)
            : base(commandRequest)
        {
            if (commandRequest != null && commandRequest.Parameters.Count > 0)
            {
                foreach (KeyValuePair<string, string> pair in commandRequest.Parameters)
                {
                    if (pair.Key == "LogParameters")
                    {
                        LogParameters = pair.Value;
                    }
                }
            }
        }
    }

}
