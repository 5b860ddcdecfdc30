/*
 * Defines the State command message, which reports a detector's state together with its status
 * event, status parameter, exception, error, product id and sensor list. The public constructor
 * sets the typed properties and writes each to Parameters as a string: enums by name, the status
 * parameter as an invariant-culture integer and the sensors as JSON. Parse admits only requests
 * whose Command is "State", and the protected constructor rebuilds the properties from the same
 * keys.
 */
using NormeZo.DataContract;
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using static CommonData.PolarisImports;

namespace Polaris.DataContract
{
    public class PolarisStateRequest : Request
    {

        public const string CommandToken = "State";

        public CommonData.ProductId ProductId { get; set; }

        public string SerialNumber { get; set; }

        public string Param { get; set; }

        public CommonData.DetectorState State { get; set; }

        public CommonData.DetectorEvent Status { get; set; }

        public int StatusParam { get; set; }

        public CommonData.ExceptionType Exception { get; set; }

        public CommonData.ErrorCode Error { get; set; }

        public List<PolarisSensor> SensorList { get; }

        public IDictionary<string, PolarisSensorInfo> SensorInfo { get; }

        public PolarisStateRequest(string serialNumber, CommonData.ProductId productiD, CommonData.DetectorState state, List<PolarisSensor> sensorList, CommonData.DetectorEvent status, int statusParam, CommonData.ExceptionType exception, CommonData.ErrorCode error)
        {
            APIKey = PolarisDataContract.Data.ApiKey;
            Command = CommandToken;

            SerialNumber = serialNumber;
            ProductId = productiD;
            State = state;
            SensorList = sensorList;
            Status = status;
            StatusParam = statusParam;
            Exception = exception;
            Error = error;

            Parameters["Sender"] = Sender;
            Parameters["SerialNumber"] = SerialNumber;
            Parameters["ProductId"] = ProductId.ToString();
            // The detector state is stored under the key "State", the same text as the command
            // token, and the receiving switch matches it through CommandToken, so changing the
            // token renames this key on both sides.
            Parameters[CommandToken] = State.ToString();
            Parameters["Status"] = Status.ToString();
            // Invariant culture keeps the integer free of locale-specific signs, so the receiver's
            // invariant int.TryParse reads it back; e.g. -5 round-trips as "-5".
            Parameters["StatusParam"] = StatusParam.ToString(CultureInfo.InvariantCulture);
            Parameters["Exception"] = Exception.ToString();
            Parameters["Error"] = Error.ToString();
            Parameters["SensorList"] = JsonConvert.SerializeObject(SensorList, new JsonSerializerSettings() { Culture = CultureInfo.InvariantCulture });
        }

        public static PolarisStateRequest Parse(IRequest request)
        {
            if (request == null)
                return null;

            if (request.Command != CommandToken)
                return null;

            return new PolarisStateRequest(request);
        }

        /// <summary>
        /// Restores the typed fields from the keys the sending constructor writes.
        /// </summary>
        protected PolarisStateRequest(IRequest commandRequest)
            : base(commandRequest)
        {
            if (commandRequest != null && commandRequest.Parameters.Count > 0)
            {
                foreach (KeyValuePair<string, string> pair in commandRequest.Parameters)
                {
                    switch (pair.Key)
                    {
                        // StateParameters is read only when the sender included it; the public
                        // constructor never writes that key.
                        case "StateParameters": StateParameters = pair.Value; break;
                        case "SerialNumber": SerialNumber = pair.Value; break;
                        // Each failed enum parse stores the enum's zero value, and keys not listed
                        // here, including Sender, are ignored.
                        case "ProductId": Enum.TryParse(pair.Value, out CommonData.ProductId productId); ProductId = productId; break;
                        case CommandToken: Enum.TryParse(pair.Value, out CommonData.DetectorState state); State = state; break;
                        case "Status": Enum.TryParse(pair.Value, out CommonData.DetectorEvent status); Status = status; break;
                        case "StatusParam": int.TryParse(pair.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int statusParam); StatusParam = statusParam; break;
                        case "Exception": Enum.TryParse(pair.Value, out CommonData.ExceptionType exception); Exception = exception; break;
                        case "Error": Enum.TryParse(pair.Value, out CommonData.ErrorCode error); Error = error; break;
                        // The deserialized list replaces the whole SensorList, and a missing key
                        // leaves it null.
                        case "SensorList": SensorList = JsonConvert.DeserializeObject<List<PolarisSensor>>(pair.Value, new JsonSerializerSettings() { Culture = CultureInfo.InvariantCulture }); break;
                    }
                }
            }
        }

        public string StateParameters { get; set; }

    }
}
