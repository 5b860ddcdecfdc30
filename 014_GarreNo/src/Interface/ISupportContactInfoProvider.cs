/*
 * Exposes support contacts and a PropertyChanged event, declared directly rather than by
 * inheriting INotifyPropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GarreNo.Model;

namespace GarreNo.Interface
{
    public interface ISupportContactInfoProvider
    {
        ICollection<SupportContactInfo> SupportContacts { get; }
        event PropertyChangedEventHandler PropertyChanged;
    }
}
