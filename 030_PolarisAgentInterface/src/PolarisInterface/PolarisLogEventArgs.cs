namespace PolarisInterface {
    using System;
    using System.Collections.Generic;
    using CommonData;
    using NormeZo.DataContract;
    using PolarisAgentInterface;

    /// <summary>
    /// Polaris log request sent to Jalrotra Connect.
    /// </summary>
    public class PolarisLogEventArgs : IRequest
    {
        /// <summary>
        /// Set the polaris sensor log for Jalrotra Connect.
        /// </summary>
        /// <param name="time">Time as string. </param>
        /// <param name="message">Message as JSON string.</param>
        /// <param name="serialNumber">Serial Number.</param>
        /// <param name="productId">Product Id. </param>
        public PolarisLogEventArgs(string time, string message, string serialNumber, ProductId productId)
        {
            // Command is always "Log" here; ReplyType is read-only and fixed by the constructor.
            ReplyType = ReplyType.Log;
            Command = ReplyType.ToString();
            // The message is stored as given, already serialized, and a null message or time is
            // kept as null.
            Parameters = new Dictionary<string, string>()
            {
                { "ReplyType", Convert.ToInt32(ReplyType).ToString() },
                { "SerialNumber", serialNumber ?? string.Empty },
                { "ProductId", Convert.ToInt32(productId).ToString() },
                { "Time", time },
                { "Message", message }
            };
        }

        /// <summary>
        /// Gets or sets the API key.
        /// </summary>
        public string APIKey { get; set; }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// Gets or sets the sender.
        /// </summary>
        public string Sender { get; set; }

        /// <summary>
        /// Gets or sets the command tags.
        /// </summary>
        public HashSet<string> CommandTags { get; set; }

        /// <summary>
        /// Gets the type of reply to Jalrotra Connect.
        /// </summary>
        public ReplyType ReplyType { get; }

        /// <summary>
        /// Gets or sets parameters using a dictionary key value pairs.
        /// </summary>
        public IDictionary<string, string> Parameters { get; set; }
    }
}
