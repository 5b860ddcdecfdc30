using System.Collections.Generic;
using System.ComponentModel;
using GarreNo.Interface;
using GarreNo.Model;
using IotMessages;

namespace GarreNo.Design
{
    /// <summary>
    /// Design-time account service: a registered sample account; saving only replaces it in memory.
    /// </summary>
    public class DesignAccountServiceProvider : IAccountServiceProvider
    {
        public DesignAccountServiceProvider(IContactDataSerializer contactDataSerializer)
        {
            // The sample account is read once, at construction.
            CurrentAccountInfo = contactDataSerializer.Read();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public OptInMessage CurrentAccountInfo { get; set; }

        public bool IsSignUpNeeded { get; set; }

        public void GenerateKeycode(OptInMessage accountInfo)
        {
        }

        public bool IsContactKeyValid(string keycode)
        {
            // Always valid, so design views show the accepted-keycode path.
            return true;
        }

        public bool TryFindingLocalAccountInfo()
        {
            // Always found, so design views show an existing account.
            return true;
        }

        public void SyncAccountSettings()
        {
        }

        public void Save(OptInMessage accountInfo)
        {
            CurrentAccountInfo = accountInfo;
            // Only Save raises the change notification. Setting CurrentAccountInfo directly does
            // not refresh bound views.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentAccountInfo)));
        }

        public void PopulateAccountInfo(ref OptInMessage accountInfo)
        {
        }
    }

    /// <summary>
    /// Design-time support numbers.
    /// </summary>
    public class DesignSupportContactInfoProvider : ISupportContactInfoProvider
    {
        public ICollection<SupportContactInfo> SupportContacts { get; } = new List<SupportContactInfo>
        {
            new SupportContactInfo { Region = "US", PhoneNumber = "1(800) 555 0100" },
            new SupportContactInfo { Region = "DE", PhoneNumber = "+49 30 / 555 - 0" }
        };

#pragma warning disable CS0067 // the design list never changes
        /// <summary>
        /// Required by the interface but never raised.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
#pragma warning restore CS0067
    }
}
