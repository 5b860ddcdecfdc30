using System;
using fennoren.asdu.common.Enums;

namespace fennoren.asdu.common.Interfaces
{
    public interface ISoftwareComponent
    {
        Guid ComponentId { get; }
        string Title { get; }
        string Version { get; }
        string FileName { get; }
        SoftwareStates State { get; }
        bool Modifiable { get; }
    }
}
