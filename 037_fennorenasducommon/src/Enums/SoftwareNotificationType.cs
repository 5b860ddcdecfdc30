namespace fennoren.asdu.common.Enums
{
    /// <summary>
    /// Members take the values 0, 1 and 2 in order; inserting one shifts the later values.
    /// </summary>
    public enum SoftwareNotificationType
    {
        Notification,
        NewInstallOptions,
        Alert
    }
}
