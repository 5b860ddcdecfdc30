/*
 * Stores opt-in messages through the injected contact-data serializer. Save always reports true,
 * and any exception from Write reaches the caller instead of producing false.
 */
using IotMessages;
using GarreNo.Interface;

namespace GarreNo.Services
{
    public class LocalInformationManager : IOptInInformationManager
    {
        private readonly IContactDataSerializer _contactDataSerializer;

        public LocalInformationManager(IContactDataSerializer contactDataSerializer)
        {
            _contactDataSerializer = contactDataSerializer;
        }

        public bool Save(OptInMessage optInMessage)
        {
            _contactDataSerializer.Write(optInMessage);
            return true;
        }
    }
}
