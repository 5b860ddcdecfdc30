/*
 * Declares the subscriber side: filtered event requests, paging through results, and the
 * OnEventsReceived event that delivers each response's events.
 */
using fennoren.historian.contract;
using fennoren.historian.contract.Messaging.v1;
using MessageHubAgent;
using System;

namespace fennoren.historianclient
{
	public interface IHistorianSubscriber
	{
		void Start();
		void Stop();
		void RequestEvents(string component, string version, string category, EventSeverity severity, DateTime? startDate, DateTime? endDate);
		void GetNextPage();
		bool IsNextPageAvailable();
		uint NextPageSize { get; }
		event EventHandler<HistorianEventArgs> OnEventsReceived;
	}
}
