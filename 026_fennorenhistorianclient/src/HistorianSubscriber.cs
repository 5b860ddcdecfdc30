/*
 * Requests, receives and adds historian events over a message hub. Requests made while the client
 * is not connected are held as one pending message. OnConnected sends that message after first
 * asking for page 0 of Error-severity events. Responses arrive in ReceivedMessage, which raises
 * OnEventsReceived with a null sender and stores the filter for the next page; GetNextPage and
 * NextPageSize read that stored filter.
 */
using fennoren.historian.contract;
using fennoren.historian.contract.Messaging.v1;
using MessageHubAgent;
using MessageHubAgent.Interfaces;
using MessageHubAgent.Messaging;
using MessageHubCommon;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace fennoren.historianclient
{
	public class HistorianSubscriber : MessageAgentBase, IHistorianSubscriber
	{
		public HistorianSubscriber(string name, IMessageClientFactory messageClientFactory) :
			base(messageClientFactory, new AgentConfiguration(name), new Logger(typeof(HistorianSubscriber)))
		{
			Name = name;
			// Left empty; the two response types are matched by name in ReceivedMessage.
			Messages = new Dictionary<string, Func<MessageParams, HubMessageBase>>();
		}
		public void Start()
		{
			ConnectAsync();
		}
		public void Stop()
		{
			// Handlers are dropped before the client stops, so a response arriving during shutdown
			// raises nothing.
			OnEventsReceived = null;
			MessageClient.Stop();
		}
		public void RequestEvents(string component, string version, string category, EventSeverity severity, DateTime? startDate, DateTime? endDate)
		{
			// Each request starts at page 0 with the default page size of 20; later pages come
			// from the filter returned in the response.
			var message = new GetEventsMsgV1
			{
				Filter = new EventsFilterV1 
				{ 
					Page = 0, PageSize = defaultPageSize, Component = component, Version = version, Category = category, Severity = severity, StartDate = startDate, EndDate = endDate 
				},
			};
			TrySendMessage(message);
		}

		public event EventHandler<HistorianEventArgs> OnEventsReceived;
		private uint defaultPageSize = 20U;

		protected override void OnConnected()
		{
			base.OnConnected();
			var message = new GetEventsMsgV1
			{
				Filter = new EventsFilterV1 { Page = 0, PageSize = defaultPageSize, Severity = EventSeverity.Error, Component = null, Version = null, Category = null, StartDate = null, EndDate = null }
			};
			SendMessage(message);
			// A request made before the connection was up goes out now.
			if (pendingMessage != null)
			{
				SendMessage(pendingMessage);
				pendingMessage = null;
			}
		}

		private bool TrySendMessage(HubMessageBase message)
		{
			// A null message while connected sends nothing but still reports true.
			if (MessageClient.Status == AgentStatus.Connected)
			{
				if (message != null)
				{
					SendMessage(message);
				}

				return true;
			}
			else
			{
				// Only the latest unsent message is kept; a second call before connecting replaces
				// the first, and OnConnected sends it.
				pendingMessage = message;
				return false;
			}
		}
		private HubMessageBase pendingMessage;
		private EventsFilterV1 nextPage;
		protected override Dictionary<string, Func<MessageParams, HubMessageBase>> Messages { get; }
		protected override void ReceivedMessage(MessageParams msg)
		{
			Console.WriteLine("HS: " + msg.ToString());
			switch (msg.MsgBase.Message)
			{
				case "addeventresponse":
					{
						var message = msg.GetMessage<AddEventResponseMsgV1>();
						// An add-event response carries one event, wrapped by the single-event
						// constructor.
						OnEventsReceived?.Invoke(null, new HistorianEventArgs(message.Event));
					}
					break;
				case "geteventsresponse":
					{
						var message = msg.GetMessage<GetEventsResponseMsgV1>();
						OnEventsReceived?.Invoke(null, new HistorianEventArgs(message.Events));
						// A null NextPage means no further page; IsNextPageAvailable then returns
						// false and GetNextPage does nothing.
						nextPage = message.NextPage;
					}
					break;
			}
		}
		public void GetNextPage()
		{
			if (nextPage != null)
			{
				var message = new GetEventsMsgV1
				{
					Filter = nextPage
				};
				SendMessage(message);
			}
		}
		/// <summary>
		/// Before any response, or after one with no next page, this falls back to 20.
		/// </summary>
		public uint NextPageSize => nextPage?.PageSize ?? defaultPageSize;
		public bool IsNextPageAvailable()
		{
			return nextPage != null;
		}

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

		/// <summary>
		/// Like the other requests, this is held as the pending message if the client is not yet
		/// connected.
		/// </summary>
		public void RemoveEvents(Guid componentId, string version)
		{
			var message = new RemoveEventsMsgV1
			{
				ComponentId = componentId,
				Version = version,
			};
			TrySendMessage(message);
		}

		public override string Name { get; }
	}
}
