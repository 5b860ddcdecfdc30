namespace MessageHubCommon
{
    /// <summary>
    /// Members take the values 0, 1 and 2 in order, so inserting one shifts the later values.
    /// </summary>
    public enum AgentStatus
    {
        Disconnected,
        /// <summary>
        /// Covers the first connect and the time after a loss until the hub is back; Send refuses
        /// in this state.
        /// </summary>
        Connecting,
        Connected,
    }
}
