using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace fennoren.asdu.ui.Model
{
    public interface ISoftwareProvider : INotifyPropertyChanged
    {
        IEnumerable<SoftwareModel> GetSoftware();
        EventHandler<SoftwareListUpdateEventArg> SoftwareUpdatedEventHandler { get; set; }
        void CheckForUpdates(bool waitOnResponse);
        bool IsAvailable { get; }
        bool SendNotifications { get; set; }
    }

    public enum SoftwareListUpdateType
    {
        Add,
        State,
        UpdateCheck,
        UpdateCheckFailed
    }
}
