/*
 * Asks to open an image for a tooth notation, sent as the ToothNotation entry of Parameters. The
 * typed property is excluded from JSON; the OnSerializing callback copies it into Parameters, and
 * Parse together with the protected constructor reads it back.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace NormeZo.DataContract
{
    public class OpenImageRequest : Request
    {
        public const string CommandToken = "open image";

        public OpenImageRequest(string apiKey, string toothNotation, string sender = null)
        {
            APIKey = apiKey;
            Command = CommandToken;
            this.ToothNotation = toothNotation;
            if (!string.IsNullOrEmpty(sender))
            {
                Sender = sender;
            }
        }

        [JsonIgnore]
        public string ToothNotation { get; set; }

        /// <summary>
        /// Clears Parameters, dropping any other keys, and stores the notation even when it is
        /// null.
        /// </summary>
        private void SetRequestParameters()
        {
            this.Parameters.Clear();
            this.Parameters["ToothNotation"] = this.ToothNotation;
        }

        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            this.SetRequestParameters();
        }

        public static OpenImageRequest Parse(IRequest request)
        {
            if (request.Command != CommandToken)
                return null;

            return new OpenImageRequest(request);
        }

        /// <summary>
        /// Shares the source's Parameters dictionary through the base constructor. Keys other than
        /// ToothNotation are ignored, and the property stays null when that key is absent.
        /// </summary>
        protected OpenImageRequest(IRequest commandRequest) : base(commandRequest)
        {
            if (commandRequest.Parameters.Count > 0)
            {
                foreach (var kvp in commandRequest.Parameters)
                {
                    switch (kvp.Key)
                    {
                        case "ToothNotation":
                            this.ToothNotation = kvp.Value;
                            break;
                    }
                }
            }
        }
    }
}
