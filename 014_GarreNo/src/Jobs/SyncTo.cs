/*
 * Names the direction of a sync: to local storage or to the cloud.
 */
namespace GarreNo.Jobs
{
    public enum SyncTo
    {
        Local, Cloud
    }
}
