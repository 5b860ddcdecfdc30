/*
 * Saves an OptInMessage and reports success as a bool.
 */
using IotMessages;

namespace GarreNo.Interface
{
    public interface IOptInInformationManager
    {
        bool Save(OptInMessage optInInformation);
    }
}
