namespace PolarisInterface {
    using System;
    using System.Collections.Generic;
    using CommonData;
    using NormeZo.DataContract;
    using PolarisAgentInterface;

    /// <summary>
    /// Polaris error request sent to Jalrotra Connect.
    /// </summary>
    public class PolarisErrorEventArgs : IRequest
    {
        /// <summary>
        /// Set the polaris sensor exception type.
        /// </summary>
        /// <param name="time">Time as string.</param>
        /// <param name="exceptionType">Exception type. </param>
        /// <param name="errorCode">Error Code. </param>
        /// <param name="serialNumber">Serial Number.</param>
        /// <param name="productId">Product id. </param>
        public PolarisErrorEventArgs(string time, ExceptionType exceptionType, ErrorCode errorCode, string serialNumber, ProductId productId)
        {
            // Command is the enum name of the reply type, while the ReplyType parameter holds its
            // integer value.
            ReplyType = ReplyType.Error;
            Command = ReplyType.ToString();
            // Enums are sent as integers, so renumbering ExceptionType or ErrorCode changes what
            // the receiver sees. A null serial number becomes an empty string; a null time is kept
            // as null.
            Parameters = new Dictionary<string, string>()
            {
                { "ReplyType", Convert.ToInt32(ReplyType).ToString() },
                { "SerialNumber", serialNumber ?? string.Empty },
                { "ProductId", Convert.ToInt32(productId).ToString() },
                { "ExceptionType", Convert.ToInt32(exceptionType).ToString() },
                { "ErrorCode", Convert.ToInt32(errorCode).ToString() },
                { "Time", time }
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
        /// Gets or sets the error message in a formatted string.
        /// </summary>
        public string Message { get; set; }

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
