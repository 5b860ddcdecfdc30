/*
 * Carries an "acquire image" command whose sensor type, serial number, resolution mode and
 * workflow travel as string entries of the inherited Parameters dictionary. The typed properties
 * are kept out of JSON. Just before Json.NET serializes an instance, the OnSerializing callback
 * rebuilds Parameters from them and turns the workflow enum into a fixed phrase. On the receiving
 * side, Parse checks the command token and the protected constructor reads the same keys back,
 * mapping each phrase to its enum value, so both sides must agree on key names and phrases.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace NormeZo.DataContract
{
    public class AcquireImageRequest : Request
    {
        /// <summary>
        /// Parse compares Command with this using exact, case-sensitive string equality.
        /// </summary>
        public const string CommandToken = "acquire image";

        /// <summary>
        /// FullSeries has the same value as FullMouth, so it is written out as "full mouth" and
        /// read back as FullMouth.
        /// </summary>
        public enum AcquisitionWorkflow
        {
            None,
            BitewingVertical,
            BitewingHorizontal,
            FullMouth,
            FullSeries = FullMouth,
            TilesOnly,
            FreeRun,
            BufferTilesOnly,
            Null
        }

        /// <summary>
        /// Sender keeps the machine name set by the base constructor unless a non-empty sender is
        /// given; Parameters stays empty until serialization fills it.
        /// </summary>
        public AcquireImageRequest(string apiKey, string sensorType, string serialNumber, string resolutionMode = null,
            AcquisitionWorkflow imageType = AcquisitionWorkflow.None, string sender = null)
        {
            APIKey = apiKey;
            Command = CommandToken;
            Workflow = imageType;
            if (!string.IsNullOrEmpty(sender))
            {
                Sender = sender;
            }
            SensorType = sensorType;
            SerialNumber = serialNumber;
            ResolutionMode = resolutionMode;
        }
        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            this.SetRequestParameters();
        }

        public static AcquireImageRequest Parse(IRequest request)
        {
            // A request with any other command yields null instead of an exception.
            if (request.Command != CommandToken)
                return null;

            return new AcquireImageRequest(request);
        }

        /// <summary>
        /// The base constructor shares the source's Parameters dictionary. Unknown keys are
        /// ignored, and a missing Workflow key leaves the enum at its default, None.
        /// </summary>
        protected AcquireImageRequest(IRequest commandRequest) : base(commandRequest)
        {
            if (commandRequest.Parameters.Count > 0)
            {
                foreach (var kvp in commandRequest.Parameters)
                {
                    switch (kvp.Key)
                    {
                        case "SensorType":
                            this.SensorType = kvp.Value;
                            break;
                        case "Workflow":
                            this.SetWorkflow(kvp.Value);
                            break;
                        case "SerialNumber":
                            this.SerialNumber = kvp.Value;
                            break;
                        case "ResolutionMode":
                            this.ResolutionMode = kvp.Value;
                            break;                       
                    }
                }
            }
        }

        [JsonIgnore]
        public AcquisitionWorkflow Workflow { get; set; }

        [JsonIgnore]
        public string SerialNumber { get; set; }

        [JsonIgnore]
        public string SensorType { get; set; }

        [JsonIgnore]
        public string ResolutionMode { get; set; }   

        /// <summary>
        /// Clears Parameters first, so only these four keys remain. A parsed instance shares the
        /// dictionary with its source request, so the source sees the change too. A null property
        /// is stored as a null value rather than left out.
        /// </summary>
        private void SetRequestParameters()
        {
            this.Parameters.Clear();
            this.Parameters["SensorType"] = this.SensorType;
            this.Parameters["SerialNumber"] = this.SerialNumber;
            this.Parameters["ResolutionMode"] = this.ResolutionMode;

            // Stays empty for a value outside the enum, such as an integer cast to it; SetWorkflow
            // later maps that empty string to None.
            string workflowParam = string.Empty;
            switch (this.Workflow)
            {
                case AcquisitionWorkflow.FullMouth:
                    workflowParam = "full mouth";
                    break;
                case AcquisitionWorkflow.BitewingVertical:
                    workflowParam = "bitewing vertical";
                    break;
                case AcquisitionWorkflow.BitewingHorizontal:
                    workflowParam = "bitewing horizontal";
                    break;
                case AcquisitionWorkflow.None:
                    workflowParam = "none";
                    break;
                case AcquisitionWorkflow.TilesOnly:
                    workflowParam = "tiles only";
                    break;
                case AcquisitionWorkflow.FreeRun:
                    workflowParam = "free run";
                    break;
                case AcquisitionWorkflow.BufferTilesOnly:
                    workflowParam = "buffer tiles only";
                    break;
                case AcquisitionWorkflow.Null:
                    workflowParam = "null";
                    break;
            }
            this.Parameters["Workflow"] = workflowParam;   
        }

        /// <summary>
        /// Reverses the mapping in SetRequestParameters, matching exactly and case-sensitively.
        /// "none", an empty string and any unknown phrase fall to the default case; for example,
        /// "Full Mouth" yields None, not FullMouth.
        /// </summary>
        private void SetWorkflow(string parameter)
        {
            switch (parameter)
            {
                case "full mouth":
                    this.Workflow = AcquisitionWorkflow.FullMouth;
                    break;
                case "bitewing vertical" :
                    this.Workflow = AcquisitionWorkflow.BitewingVertical;
                    break;
                case "bitewing horizontal":
                    this.Workflow = AcquisitionWorkflow.BitewingHorizontal;
                    break;
                case "tiles only":
                    this.Workflow = AcquisitionWorkflow.TilesOnly;
                    break;
                case "free run":
                    this.Workflow = AcquisitionWorkflow.FreeRun;
                    break;
                case "buffer tiles only":
                    this.Workflow = AcquisitionWorkflow.BufferTilesOnly;
                    break;
                case "null":
                    this.Workflow = AcquisitionWorkflow.Null;
                    break;
                default:
                    this.Workflow = AcquisitionWorkflow.None;
                    break;
            }
        }
    }
}
