/*
 * Registration state of the application: unknown, registered or unregistered.
 */
namespace GarreNo.Model
{
    public enum ApplicationStatus
    {
        Unknown, Registered, Unregistered
    }
}
