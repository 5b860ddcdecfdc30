namespace PolarisInterface {
    using System;
    using System.Collections.Generic;
    using CommonData;
    using NormeZo.DataContract;
    using PolarisAgentInterface;

    /// <summary>
    /// Polaris status event sent to Jalrotra Connect.
    /// </summary>
    public class PolarisStatusEventArgs : IRequest
    {
        /// <summary>
        /// Sets a new Polaris status event for Jalrotra Connect.
        /// </summary>
        /// <param name="serialNumber">Serial Number.</param>
        /// <param name="productId">Product id. </param>
        /// <param name="polarisStatus">Polaris status as a <see cref="DetectorEvent"/>.</param>
        /// <param name="param">Polaris status param.</param>
        public PolarisStatusEventArgs(string serialNumber, ProductId productId, DetectorEvent polarisStatus, int param)
        {
            // Command is always "Status" here, and the reply type goes into Parameters as an
            // integer.
            ReplyType = ReplyType.Status;
            Command = ReplyType.ToString();
            // Param is formatted with the current culture; a null serial number becomes an empty
            // string so the value is never null.
            Parameters = new Dictionary<string, string>()
            {
                { "ReplyType", Convert.ToInt32(ReplyType).ToString() },
                { "SerialNumber", serialNumber ?? string.Empty },
                { "ProductId", Convert.ToInt32(productId).ToString() },
                { "PolarisStatus", Convert.ToInt32(polarisStatus).ToString() },
                { "Param", param.ToString() }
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
