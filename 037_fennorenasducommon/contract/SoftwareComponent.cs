using System;
using fennoren.asdu.common.Enums;
using fennoren.asdu.common.Interfaces;

namespace fennoren.asdu.contract
{
    /// <summary>
    /// One component version as the service reports it to the UI.
    /// </summary>
    public class SoftwareComponent : ISoftwareComponent
    {
        public Guid ComponentId { get; set; }
        public string Title { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string FindOutMore { get; set; }
        public string ReleaseNotes { get; set; }
        public string Company { get; set; }
        public SoftwareStates State { get; set; }
        public string FileName { get; set; }
        public bool Modifiable { get; set; }

        /// <summary>
        /// Key of the component version in the UI's list and in the messages about it.
        /// </summary>
        public string Id => $"{ComponentId}_{Version}";
    }
}
