using System;

namespace fennoren.connect.jobs
{
    /// <summary>
    /// A device log copied out for upload: where it is and what it belongs to.
    /// </summary>
    public class UploadFilesEventArgs : EventArgs
    {
        public string Uri { get; set; }

        public Guid ProductId { get; set; }

        public string SerialNum { get; set; }

        public DateTime LogFileDate { get; set; }

        public string ContactKey { get; set; }
    }
}
