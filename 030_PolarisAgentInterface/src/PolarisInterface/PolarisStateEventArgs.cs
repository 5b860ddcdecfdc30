namespace PolarisInterface {
    using System;
    using System.Collections.Generic;
    using CommonData;
    using NormeZo.DataContract;
    using PolarisAgentInterface;

    /// <summary>
    /// Polaris state event sent to Jalrotra Connect.
    /// </summary>
    public class PolarisStateEventArgs : IRequest
    {
        /// <summary>
        /// Sets a new detector state.
        /// </summary>
        /// <param name="deviceId">The device's id.</param>
        /// <param name="polarisState">Polaris state as <see cref="DetectorState"/>.</param>
        /// <param name="serialNumber">Serial Number.</param>
        /// <param name="productId">Product id. </param>
        public PolarisStateEventArgs(ulong deviceId, DetectorState polarisState, string serialNumber, ProductId productId)
        {
            // Command is always "State" here, and the reply type goes into Parameters as an
            // integer.
            ReplyType = ReplyType.State;
            Command = ReplyType.ToString();
            // The device id is kept as a property and not placed in Parameters, so readers of
            // Parameters alone do not see it.
            DeviceId = deviceId;
            // The state is sent as an integer, so changing DetectorState values changes the
            // meaning on the receiving side.
            Parameters = new Dictionary<string, string>()
            {
                { "ReplyType", Convert.ToInt32(ReplyType).ToString() },
                { "SerialNumber", serialNumber ?? string.Empty },
                { "ProductId", Convert.ToInt32(productId).ToString() },
                { "PolarisState", Convert.ToInt32(polarisState).ToString() }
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
        /// Gets the device id.
        /// </summary>
        public ulong DeviceId { get; private set; }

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
