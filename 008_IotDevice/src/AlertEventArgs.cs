/*
 * Event data for an IoT alert message: it carries the raw alert string, a product id and groups of
 * file descriptors with their files, and handlers may change the raw string and record whether the
 * alert was sent.
 */
using System;
using System.Collections.Generic;

using IotMessages;

namespace IotDevice
{
    public class AlertEventArgs : EventArgs
    {
        public IotMessageBase Alert { get; }

        public string OriginalAlertString { get; set; }

        public Guid ProductId { get; }

        public IEnumerable<DescriptorAndFiles> FileList { get; }

        /// <summary>
        /// Starts false until a handler sets it.
        /// </summary>
        public bool AlertWasSent { get; set; }

        /// <summary>
        /// Takes the string before the Guid, unlike the four-argument constructor, and passes an
        /// empty list, so FileList is not null here.
        /// </summary>
        public AlertEventArgs(IotMessageBase alert, string originalMessage, Guid productId) : this(alert, productId, originalMessage, new List<DescriptorAndFiles>())
        {}

        public AlertEventArgs(IotMessageBase alert, Guid productId, string originalAlertString, IEnumerable<DescriptorAndFiles> fileList)
        {
            Alert = alert;
            OriginalAlertString = originalAlertString;
            ProductId = productId;
            FileList = fileList;
        }
    }

    /// <summary>
    /// Pairs one descriptor message with its list of file strings.
    /// </summary>
    public class DescriptorAndFiles
    {
        public IotMessageBase FileDescriptor { get; }

        public IEnumerable<string> FileList { get; }

        public DescriptorAndFiles(IotMessageBase fileDescriptor, IEnumerable<string> fileList)
        {
            FileDescriptor = fileDescriptor;

            FileList = fileList;
        }        
    }
}
