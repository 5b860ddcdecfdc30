using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MessageHubAgent.Messaging;
using MessageHubCommon;
using fennoren.sydavia.common;

namespace MessageHubAgent
{
    /// <summary>
    /// An agent that dispatches by message name through its Messages table; messages without an
    /// entry go to ReceivedMessage.
    /// </summary>
    public abstract class MessageAgentBase : AgentBase, INotifyPropertyChanged
    {
        protected MessageAgentBase(IMessageClientFactory clientFactory, AgentConfiguration configuration, ILogger logger)
            : base(clientFactory, configuration, logger)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is passed.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected abstract Dictionary<string, Func<MessageParams, HubMessageBase>> Messages { get; }

        /// <summary>Connects in the background; OnConnected follows once the hub answers.</summary>
        protected void ConnectAsync() => MessageClient.Start();

        protected virtual void ReceivedMessage(MessageParams msg)
        {
        }

        /// <summary>
        /// Sealed so dispatch always goes through Messages. A handler's result becomes the reply,
        /// while the ReceivedMessage path never replies.
        /// </summary>
        protected sealed override HubMessageBase ProcessMessage(MessageParams messageParams)
        {
            string name = messageParams.MsgBase?.Message;
            // A null table, a null name or an unknown name falls through to ReceivedMessage.
            // Matching follows the dictionary's own comparer.
            if (name != null && Messages != null && Messages.TryGetValue(name, out var handler))
            {
                return handler(messageParams);
            }
            ReceivedMessage(messageParams);
            return null;
        }
    }
}
