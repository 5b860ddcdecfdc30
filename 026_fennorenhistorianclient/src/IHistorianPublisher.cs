/*
 * Declares what a historian publisher offers: start, stop, send an event, and disposal, which
 * HistorianPublisher.Stop also performs.
 */
using MessageHubCommon;
using System;
using MessageHubAgent;
using MessageHubAgent.Interfaces;
using MessageHubAgent.Messaging;
using fennoren.historian.contract;

namespace fennoren.historianclient
{
	public interface IHistorianPublisher : IDisposable
	{
		void Start();
		void Stop();
		void AddEvent(Guid componentId, string softwareName, string machineName, string version, DateTime date, string category, EventSeverity severity, string title, string description);
	}
}
