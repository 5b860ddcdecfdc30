/*
 * Defines the Error command message, which carries a serial number, exception type, error code,
 * detector status, an integer parameter and a sensor list. The public constructor builds an
 * outgoing request by setting the typed properties and copying each into the string Parameters
 * dictionary. Parse reverses this for a received IRequest whose Command is "Error". Enums travel
 * as names, the integer in invariant culture and the sensor list as JSON, so both ends must agree
 * on key names and formats.
 */
using NormeZo.DataContract;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using static CommonData.PolarisImports;

namespace Polaris.DataContract
{
    public class PolarisErrorRequest : Request
    {

        public const string CommandToken = "Error";

        public string SerialNumber { get; set; }

        public CommonData.ExceptionType ExceptionType { get; set; }

        public CommonData.ErrorCode ErrorCode { get; set; }


        public CommonData.DetectorEvent Status { get; set; }

        public int Param { get; set; }

        public List<PolarisSensor> SensorList { get; }

        public PolarisErrorRequest(string serialNumber, CommonData.ExceptionType exceptionType, CommonData.ErrorCode errorCode, CommonData.DetectorEvent status, int param, List<PolarisSensor> sensorList)
        {
            APIKey = PolarisDataContract.Data.ApiKey;
            Command = CommandToken;

            ExceptionType = exceptionType;
            ErrorCode = errorCode;
            SerialNumber = serialNumber;
            Status = status;
            Param = param;
            SensorList = sensorList;

            Parameters["Sender"] = Sender;
            Parameters["SerialNumber"] = SerialNumber;
            Parameters["ExceptionType"] = ExceptionType.ToString();
            Parameters["ErrorCode"] = ErrorCode.ToString();
            Parameters["Status"] = Status.ToString();
            Parameters["Param"] = Param.ToString(CultureInfo.InvariantCulture);
            // Invariant culture makes sensor numbers serialize the same way on any locale,
            // matching the settings the receiving constructor deserializes with.
            Parameters["SensorList"] = JsonConvert.SerializeObject(SensorList, new JsonSerializerSettings() { Culture = CultureInfo.InvariantCulture });
        }

        public string ErrorParameters { get; set; }

        /// <summary>
        /// Returns null rather than throwing when the request is missing or belongs to another
        /// command.
        /// </summary>
        public static PolarisErrorRequest Parse(IRequest request)
        {
            if (request == null)
                return null;

            if (request.Command != CommandToken)
                return null;

            return new PolarisErrorRequest(request);
        }

        /// <summary>
        /// Restores the typed fields from the keys the sending constructor writes.
        /// </summary>
        protected PolarisErrorRequest(IRequest commandRequest)
            : base(commandRequest)
        {
            if (commandRequest != null && commandRequest.Parameters.Count > 0)
            {
                foreach (KeyValuePair<string, string> pair in commandRequest.Parameters)
                {
                    switch (pair.Key)
                    {
                        // ErrorParameters is set only if the sender supplied that key, which the
                        // public constructor does not write.
                        case "ErrorParameters": ErrorParameters = pair.Value; break;
                        case "SerialNumber": SerialNumber = pair.Value; break;
                        // A failed TryParse leaves the enum's zero value, so an unknown name
                        // yields default(ExceptionType) instead of an exception; numeric strings
                        // are also accepted.
                        case "ExceptionType": System.Enum.TryParse(pair.Value, out CommonData.ExceptionType exceptionType); ExceptionType = exceptionType; break;
                        case "ErrorCode": System.Enum.TryParse(pair.Value, out CommonData.ErrorCode errorCode); ErrorCode = errorCode; break;
                        case "Status": System.Enum.TryParse(pair.Value, out CommonData.DetectorEvent status); Status = status; break;
                        // Invalid text falls back to 0, e.g. "12a" gives Param 0.
                        case "Param": int.TryParse(pair.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int param); Param = param; break;
                        case "SensorList": SensorList = JsonConvert.DeserializeObject<List<PolarisSensor>>(pair.Value, new JsonSerializerSettings() { Culture = CultureInfo.InvariantCulture }); break;
                    }
                }
            }
        }
    }
}
