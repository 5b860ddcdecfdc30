/*
 * Carries historian events to event handlers as a sequence; the single-event constructor wraps one
 * event in a one-item list.
 */
using fennoren.historian.contract.Messaging.v1;
using System;
using System.Collections.Generic;

namespace fennoren.historianclient
{
	public class HistorianEventArgs : EventArgs
	{
		public HistorianEventArgs(IEnumerable<HistorianEventV1> events)
		{
			Events = events;
		}
		public HistorianEventArgs(HistorianEventV1 e)
		{
			Events = new List<HistorianEventV1> { e };
		}
		public IEnumerable<HistorianEventV1> Events { get; }
	}
}
