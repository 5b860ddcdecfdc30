using System;
using NormeZo.DataContract;

namespace NormeZo
{
    /// <summary>
    /// A request that the broker relayed to a subscriber.
    /// </summary>
    public class RequestEventArgs : EventArgs
    {
        public RequestEventArgs(IRequest request)
        {
            Request = request;
        }

        public IRequest Request { get; private set; }
    }
}
