using System;

namespace fennoren.asdu.ui.Model
{
    /// <summary>
    /// Tells the software page what kind of change the provider made to its list.
    /// </summary>
    public class SoftwareListUpdateEventArg : EventArgs
    {
        public SoftwareListUpdateType UpdateType { get; set; }
    }
}
