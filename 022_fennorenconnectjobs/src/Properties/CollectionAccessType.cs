/*
 * Flags for collection access; UpdatedContent is 6, so it includes ModifyExistingContent.
 */
#pragma warning disable 1591

namespace fennoren.connect.jobs.Properties
{
    [System.Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        UpdatedContent = ModifyExistingContent | 4
    }
}
