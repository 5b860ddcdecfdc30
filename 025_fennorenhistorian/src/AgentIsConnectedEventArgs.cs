using System;

namespace fennoren.historian
{
    /// <summary>
    /// Event data for an agent connection; it carries no fields.
    /// </summary>
    public class AgentIsConnectedEventArgs : EventArgs
    {
        public AgentIsConnectedEventArgs()
        {
            
        }
    }
}
