/*
 * Carries the object passed to OnMessageBroadcasted; Message is set only in the constructor.
 */
using System;

namespace SymeNex
{
    public class MessageBroadcastedEventArgs : EventArgs
    {
        public MessageBroadcastedEventArgs(object message)
        {
            this.Message = message;
        }

        public object Message
        {
            get;
            private set;
        }
    }
}
