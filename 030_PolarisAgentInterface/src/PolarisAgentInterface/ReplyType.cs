namespace PolarisAgentInterface
{
    /// <summary>
    /// Kind of a message the agent sends to its TCP clients (sent as a number).
    /// </summary>
    public enum ReplyType
    {
        Command,
        Image,
        Status,
        State,
        Error,
        Log,
        Heartbeat
    }
}
