namespace fennoren.sydavia.common.EventArgs
{
    /// <summary>
    /// A status notice (activity and details) that a listener logs as a Dorbefen status message.
    /// </summary>
    public class DorbefenWarningStatus : System.EventArgs
    {
        public string Activity { get; }

        public string ExtraData { get; }

        public DorbefenWarningStatus(string activity, string extraData)
        {
            Activity = activity;
            ExtraData = extraData;
        }
    }
}
