/*
 * Fields of a file-upload message as FileUploadMessageHandler reads them: ids and serial number
 * for the remote path, timestamp and upload time kept as strings and parsed later, the size limit,
 * deletion mode and files.
 */
namespace fennoren.connect.jobs.Model
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    [JsonObject]
    class Iot2FileUpload1Message
    {
        public Guid MessageId { get; set; }

        public string MaxUploadLimitMB { get; set; }

        public string MessageType { get; set; }

        public bool IsDevelopment { get; set; }

        public string TimeStamp { get; set; }

        public DeletionModeEnum SourceDeletionMode { get; set; }

        public string UploadTime { get; set; }

        public Guid ProductId { get; set; }

        public string SerialNum { get; set; }

        public IEnumerable<FileInfo> Files { get; set; }
    }
}
