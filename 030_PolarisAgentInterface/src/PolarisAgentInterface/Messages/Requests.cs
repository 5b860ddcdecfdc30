namespace PolarisAgentInterface.Messages
{
    /// <summary>
    /// The commands of the agent's TCP protocol; a request's Command is parsed by name.
    /// </summary>
    public enum Requests
    {
        Initialize,
        Release,
        EnumerateSensors,
        GetSensorCount,
        GetSensorInformation,
        GetSensorInformationRes,
        GetSensorHealthInformation,
        GetSensorState,
        ArmSensor,
        DisarmSensor,
        AbortCommand,
        ErrorRecover,
        GetImageDimension,
        NIMF_GetImageSize,
        GetLastErrorEvent,
        GetLastStatusEvent,
        GetImage16,
        NIMF_GetImage,
        GetImageSmartInformation,
        GetImageInformationRes,
        APIExit,
        CreateSimulator,
        RemoveSimulator,
        IsSimulator,
        Heartbeat,
        Subscribe,
        Unsubscribe
    }
}
