using System;
using System.Collections.Generic;
using fennoren.asdu.common.Enums;
using fennoren.scheduler.common;

namespace fennoren.asdu.common.Interfaces
{
    /// <summary>
    /// What the jobs see of the scheduler hub agent: its scheduler, the messages it receives and
    /// the replies it sends. context is the hub request a reply answers (null: none).
    /// </summary>
    public interface IASDUSchedulerAgent
    {
        IJobScheduler Scheduler { get; }

        event EventHandler<ReceivedMsgEventArgs> MessageReceived;

        void Progress(string jobId, string version, string componentId, int ePercentComplete, object context = null);
        void Error(string jobId, string componentId, string version, string eErrorMessage, object context = null);
        void SendNotification(string componentId, string componentVersion, SoftwareNotificationType type, string notification, string title, SoftwareTaskTypes nextTask, object context = null);
        void SoftwareStateChanged(string componentId, string componentVersion, SoftwareStates state, object context);
        void SendComponentList(IEnumerable<ISoftwareComponent> installList, object context);
        void SendRunInstaller(Guid componentId, string componentVersion, string filePath, string arguments, object context);
    }
}
