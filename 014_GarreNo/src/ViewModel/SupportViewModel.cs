/*
 * Exposes support contacts from a provider as a list sorted by region, with the current culture's
 * region moved to the front. The list is built in the constructor and rebuilt on the UI thread
 * whenever the provider reports a change to SupportContacts. Each rebuild replaces the whole
 * collection, so bindings see a single property change.
 */
using GalaSoft.MvvmLight;
using GarreNo.Interface;
using GarreNo.Model;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Threading;

namespace GarreNo.ViewModel
{
    public class SupportViewModel : ViewModelBase
    {

        private ICollection<SupportContact> _supportContactCollection;
        private readonly ISupportContactInfoProvider _contactProvider;
        private readonly IOnUiThread onUIThread;

        public ICollection<SupportContact> SupportContactCollection
        {
            get => _supportContactCollection;
            set => Set(ref _supportContactCollection, value);
        }

        public SupportViewModel(ISupportContactInfoProvider contactProvider, IOnUiThread onUIThread)
        {
            _contactProvider = contactProvider;
            this.onUIThread = onUIThread;
            BuildContactList();
            _contactProvider.PropertyChanged += _contactProvider_PropertyChanged;
        }

        private void _contactProvider_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName=="SupportContacts")
            {
                onUIThread.Run(BuildContactList, DispatcherPriority.Normal);
            }
        }

        // Build the list of available contacts, putting the region of the current culture first
        private void BuildContactList()
        {
            List<SupportContact> supportContactList = new List<SupportContact>();
            RegionInfo regionInfo = new RegionInfo(CultureInfo.CurrentCulture.Name);

            ICollection<SupportContactInfo> contactList = _contactProvider.SupportContacts.OrderBy(i => i.Region).ToList();
            // use supportContact to build up list of SupportContact
            foreach (var contactInfo in contactList)
            {
                SupportContact supportContact = new SupportContact { Region = contactInfo.Region, PhoneNumber = contactInfo.PhoneNumber };
                // Regions are compared case-insensitively with the culture's two-letter ISO region
                // code, and each match is inserted at index 0. Example: with culture en-US and
                // sorted regions DE, GB, US, the list becomes US, DE, GB. If several entries
                // match, the last one in sorted order ends up first.
                if (string.Compare(regionInfo.TwoLetterISORegionName, supportContact.Region, true) == 0)
                {
                    supportContactList.Insert(0, supportContact);
                }
                else
                {
                    supportContactList.Add(supportContact);
                }

            }
            SupportContactCollection = supportContactList;
        }

        /// <summary>
        /// A bindable copy of one provider entry, holding its region and phone number.
        /// </summary>
        public class SupportContact : ObservableObject
        {
            private string _region;
            private string _phoneNumber;

            public string Region
            {
                get => _region;
                set => Set(ref _region, value);
            }

            public string PhoneNumber
            {
                get => _phoneNumber;
                set => Set(ref _phoneNumber, value);
            }
        }
    }
}
