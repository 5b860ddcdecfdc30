/*
 * Declares the software source the UI works with: a SoftwareModel list, update checks,
 * availability, starting and cancelling actions, and a settable change handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using fennoren.asdu.common.Enums;

namespace fennoren.asdu.ui.Model
{
    public interface ISoftwareProvider : INotifyPropertyChanged
    {
        IEnumerable<SoftwareModel> GetSoftware();
        EventHandler<SoftwareListUpdateEventArg> SoftwareUpdatedEventHandler { get; set; }
        void CheckForUpdates(bool waitOnResponse);
        bool IsAvailable { get; }
        bool SendNotifications { get; set; }
        void BeginSoftwareAction(Guid componentId, string componentVersion, SoftwareTaskTypes actionType);
        void CancelSoftwareAction(Guid actionId);
    }

    /// <summary>
    /// In SoftwareProvider, Add follows every list merge and State follows a single component's
    /// state change. UpdateCheck marks a check being sent, and UpdateCheckFailed marks one that
    /// could not be sent or that the service reported as failed.
    /// </summary>
    public enum SoftwareListUpdateType
    {
        Add,
        State,
        UpdateCheck,
        UpdateCheckFailed
    }
}
