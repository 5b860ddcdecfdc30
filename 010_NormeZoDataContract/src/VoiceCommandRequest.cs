/*
 * Carries voice command text as the VoiceParameters entry of Parameters. The OnSerializing
 * callback copies the property into Parameters, and Parse together with the protected constructor
 * reads it back.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace NormeZo.DataContract
{
    public class VoiceCommandRequest : Request
    {
        public const string CommandToken = "voiceCommand";

        /// <summary>
        /// This property has no JsonIgnore, so its value is written both as its own JSON property
        /// and as the Parameters entry.
        /// </summary>
        public string VoiceParameters { get; set; }

        public VoiceCommandRequest(string apiKey)
        {
            APIKey = apiKey;
            Command = CommandToken;
        }

        public static VoiceCommandRequest Parse(IRequest request)
        {
            if (request.Command != CommandToken)
                return null;

            return new VoiceCommandRequest(request);
        }

        protected VoiceCommandRequest(IRequest commandRequest) : base(commandRequest)
        {
            if (commandRequest.Parameters.Count > 0)
            {
                foreach (var kvp in commandRequest.Parameters)
                {
                    switch (kvp.Key)
                    {
                        case "VoiceParameters":
                            this.VoiceParameters = kvp.Value;
                            break;
                    }
                }
            }
        }

        // This method is called during serialization.
        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            this.SetRequestParameters();
        }

        /// <summary>
        /// Clears Parameters so it holds only this key, even when the value is null.
        /// </summary>
        private void SetRequestParameters()
        {
            this.Parameters.Clear();
            this.Parameters["VoiceParameters"] = this.VoiceParameters;
        }
    }
}
