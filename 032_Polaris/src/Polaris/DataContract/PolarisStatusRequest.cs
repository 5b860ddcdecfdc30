/*
 * Defines the Status command message, which reports a detector event along with product id,
 * exception, error, a parameter, a sensor list and optional version information. The public
 * constructor starts Parameters and CommandTags as new, empty collections and then writes each
 * property as a string. Parse admits only requests whose Command is "Status", and the protected
 * constructor reads the keys back into typed properties.
 */
using NormeZo.DataContract;
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using static CommonData.PolarisImports;

namespace Polaris.DataContract
{
    public class PolarisStatusRequest : Request
    {

        public const string CommandToken = "Status";

        public CommonData.ProductId ProductId { get; set; }

        public string SerialNumber { get; set; }

        public string Param { get; set; }

        public CommonData.DetectorEvent Status { get; set; }

        public CommonData.ExceptionType Exception { get; set; }

        public CommonData.ErrorCode Error { get; set; }

        public List<PolarisSensor> SensorList { get; }

        public VersionInfo VersionInfo { get; set; }

        public PolarisStatusRequest(string serialNumber, CommonData.ProductId productId, CommonData.DetectorEvent status, int param, CommonData.ExceptionType exception, CommonData.ErrorCode error, List<PolarisSensor> sensorList, VersionInfo versionInfo)
        {
            APIKey = PolarisDataContract.Data.ApiKey;
            Command = CommandToken;

            SerialNumber = serialNumber;
            ProductId = productId;
            Status = status;
            Exception = exception;
            Error = error;
            // The integer parameter is kept as its invariant-culture string, so Param on a parsed
            // request holds the received text unchanged; e.g. 42 travels and returns as "42".
            Param = param.ToString(CultureInfo.InvariantCulture);
			// Fresh collections replace whatever the base class held, so these two lines must run
			// before any Parameters entry is written, or those entries would be lost.
			Parameters = new Dictionary<string, string>();
			CommandTags = new HashSet<string>();
            SensorList = sensorList;
            VersionInfo = versionInfo;

            Parameters["Sender"] = Sender;
            Parameters["SerialNumber"] = SerialNumber;
            Parameters["ProductId"] = ProductId.ToString();
            // The event is stored under the key "Status", which is the command token text, and is
            // read back through the CommandToken case.
            Parameters[CommandToken] = Status.ToString();
            Parameters["Param"] = Param;
            Parameters["Exception"] = Exception.ToString();
            Parameters["Error"] = Error.ToString();
            Parameters["SensorList"] = JsonConvert.SerializeObject(SensorList, new JsonSerializerSettings() { Culture = CultureInfo.InvariantCulture });
            // The VersionInfo key is written only when version data exists, so a parsed request
            // without that key keeps VersionInfo null.
            if (VersionInfo != null)
            {
                Parameters["VersionInfo"] = JsonConvert.SerializeObject(VersionInfo, new JsonSerializerSettings() { Culture = CultureInfo.InvariantCulture });
            }
        }

        public static PolarisStatusRequest Parse(IRequest request)
        {
            if (request == null)
                return null;

            if (request.Command != CommandToken)
                return null;

            return new PolarisStatusRequest(request);
        }

        public string StatusParameters { get; set; }

        /// <summary>
        /// Restores the typed fields from the keys the sending constructor writes.
        /// </summary>
        protected PolarisStatusRequest(IRequest commandRequest)
            : base(commandRequest)
        {
            if (commandRequest != null && commandRequest.Parameters.Count > 0)
            {
                // One settings instance serves both JSON reads in the loop, giving sensors and
                // version data the same invariant culture used when sending.
                var settings = new JsonSerializerSettings() { Culture = CultureInfo.InvariantCulture };
                foreach (KeyValuePair<string, string> pair in commandRequest.Parameters)
                {
                    switch (pair.Key)
                    {
                        // StatusParameters is set only if the sender supplied that key, which the
                        // public constructor does not write.
                        case "StatusParameters": StatusParameters = pair.Value; break;
                        case "SerialNumber": SerialNumber = pair.Value; break;
                        case "Param": Param = pair.Value; break;
                        // Unrecognized enum names leave the enum's zero value, and unknown keys
                        // such as Sender fall through the switch untouched.
                        case "ProductId": Enum.TryParse(pair.Value, out CommonData.ProductId productId); ProductId = productId; break;
                        case CommandToken: Enum.TryParse(pair.Value, out CommonData.DetectorEvent status); Status = status; break;
                        case "Exception": Enum.TryParse(pair.Value, out CommonData.ExceptionType exception); Exception = exception; break;
                        case "Error": Enum.TryParse(pair.Value, out CommonData.ErrorCode error); Error = error; break;
                        case "SensorList": SensorList = JsonConvert.DeserializeObject<List<PolarisSensor>>(pair.Value, settings); break;
                        case "VersionInfo": VersionInfo = JsonConvert.DeserializeObject<VersionInfo>(pair.Value, settings); break;
                    }
                }
            }
        }
    }
}
