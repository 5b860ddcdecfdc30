/*
 * Implements the contact-data serializer and the notice provider in memory with fixed values, so
 * code that depends on these interfaces can run without any storage. The serializer always reports
 * that data exists, returns the same OptInMessage instance from every Read, and accepts every
 * Write without keeping it. The notice provider builds a new two-entry set on each call.
 */
using System.Collections.Generic;
using IotMessages;
using GarreNo.Interface;
using GarreNo.Model;
using GarreNo.Model.EULA;
using GarreNo.Properties;

namespace GarreNo.Design
{
    public class DesignDataSource : IContactDataSerializer
    {
        /// <summary>
        /// Built once per instance and returned by reference from Read, so a caller that edits the
        /// returned object changes what later Read calls return.
        /// </summary>
        private readonly OptInMessage _info = new OptInMessage
                                          {
                                              Address          = "100 Sample Street",
                                              City             = "Springfield",
                                              ContactKey       = "123-123-1234",
                                              ContactName      = "John Doe",
                                              ContactFirstName = "John",
                                              ContactLastName  = "Doe",
                                              ContactPhone     = "555-555-5555",
                                              Country          = "",
                                              ContactEmail     = "john.doe@practice.example",
                                              OptIn            = true,
                                              PracticeName     = "Harry's Dental Emporium",
                                              LegalRepName     = "John Doe",
                                              State            = "PA",
                                              Zip              = "00000"
                                          };

        public bool Exists
        {
            get { return true; }
        }

        public OptInMessage Read()
        {
            return _info;
        }

        /// <summary>
        /// Discards the argument and reports success, so a later Read still returns the original
        /// values.
        /// </summary>
        public bool Write(OptInMessage info)
        {
            return true;
        }
    }

    public class DesignNoticeProvider : INoticeProvider
    {
        public ICollection<NoticeInfo> GetNotices()
        {
            // A new HashSet is created on each call. NoticeInfo defines no equality override, so
            // membership uses reference equality and both entries are kept.
            return new HashSet<NoticeInfo>
                   {
                       new NoticeInfo
                       {
                           // This entry sets no Version, so that property stays null.
                           Name = "JalroTra Open Source"
                       },
                       new NoticeInfo
                       {
                           Name = "Designer Notice",
                           Version = "1.2.3"
                       }
                   };
        }
    }
}
