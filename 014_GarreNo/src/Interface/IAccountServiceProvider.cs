/*
 * Contract for account data: generating and checking a contact keycode, finding, saving and
 * syncing the current OptInMessage, and raising property-change notifications.
 */
using System.ComponentModel;
using IotMessages;
using GarreNo.Model;

namespace GarreNo.Interface
{
    public interface IAccountServiceProvider : INotifyPropertyChanged
    {
        void GenerateKeycode(OptInMessage accountInfo);
        bool IsContactKeyValid(string keycode);
        bool TryFindingLocalAccountInfo();
        void SyncAccountSettings();
        void Save(OptInMessage accountInfo);
        OptInMessage CurrentAccountInfo { get; set; }
        bool IsSignUpNeeded { get; set; }
        void PopulateAccountInfo(ref OptInMessage accountInfo);
    }
}
