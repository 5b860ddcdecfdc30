/*
 * Sends historian events to a message hub as a send-only agent. AddEvent packs its arguments into
 * an add-event message and sends it; a send that throws is logged with the message serialized to
 * JSON rather than passed to the caller. Start starts the message client, Stop disposes the agent,
 * and every incoming message gets a null reply.
 */
using System;
using MessageHubAgent;
using MessageHubAgent.Interfaces;
using MessageHubAgent.Messaging;
using MessageHubCommon;
using Newtonsoft.Json;
using fennoren.historian.contract;
using fennoren.historian.contract.Messaging.v1;

namespace fennoren.historianclient
{
	public class HistorianPublisher : AgentBase, IHistorianPublisher
	{
		public HistorianPublisher(IMessageClientFactory clientFactory, string name) :
			base(clientFactory, new AgentConfiguration(name), new Logger(typeof(HistorianPublisher)))
		{
			// The client name is set to the same name given to the agent configuration, and Name
			// reads it back from the client.
			MessageClient.Name = name;
		}

		public override string Name => MessageClient.Name;

		public void AddEvent(Guid componentId, string softwareName, string machineName, string version, DateTime date, string category, EventSeverity severity, string title, string description)
		{
			var message = new AddEventMsgV1
			{
				ComponentId = componentId, 
				SoftwareSource = softwareName, 
				MachineName = machineName,
				Version = version, 
				Date = date, 
				Category = category,
				Severity = severity, 
				Summary = title, 
				Details = description,
			};
			TrySendMessage(message);
		}


		protected override void OnConnected()
		{
			base.OnConnected();
		}

		protected override void OnReconnected()
		{
			base.OnReconnected();
		}
		private void TrySendMessage(HubMessageBase message)
		{
			try
			{
				SendMessage(message);
			}
			catch (Exception ex)
			{
				Logger.Error($"Unsent Message: {JsonConvert.SerializeObject(message)}\r\nError: {ex}");
			}
		}

		public void Start()
		{
			MessageClient.Start();
		}

		public void Stop()
		{
			try
			{
				// Errors while disposing are logged, so Stop does not throw.
				Dispose();
			}
			catch (Exception ex)
			{
				// not the agents concern.
				Logger.Error(ex.ToString());
			}
		}

		protected override HubMessageBase ProcessMessage(MessageParams messageParams)
		{
			return null;
		}
	}
}
