/*
 * Feeds a bindable list of events from a historian subscriber. The subscriber is started in the
 * constructor and raises OnEventsReceived with batches. Each batch is moved onto the UI thread,
 * converted to Event objects and appended, unless an event with the same key is already listed.
 * Paging goes through NextPageCommand, whose enabled state asks the subscriber whether another
 * page exists and is re-queried after each batch. Cleanup or Dispose stops the subscriber.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using fennoren.asdu.common;
using fennoren.asdu.ui.Model;
using fennoren.sydavia.common.ui.Model;
using fennoren.historian.contract;
using fennoren.historian.contract.Messaging.v1;
using fennoren.historianclient;

namespace fennoren.asdu.ui.ViewModel.Configuration
{

    public class EventViewerViewModel : ViewModelBase, IDisposable
    {
        private readonly IHistorianSubscriber _historianSubscriber;
        private readonly IOnUiThread _onUiThread;
        public RelayCommand NextPageCommand { get; }
        public RelayCommand<CollectionView> ScrollNextPageIntoViewCommand { get; }
        public ObservableCollection<Event> Events { get; } = new ObservableCollection<Event>();

        public EventViewerViewModel(INavigationService navigate, IOnUiThread onUiThread, IHistorianSubscriber historianSubscriber)
        {
            _onUiThread = onUiThread;
            _historianSubscriber = historianSubscriber;
            // Attached before Start, so the handler is already in place when the subscriber begins
            // delivering.
            _historianSubscriber.OnEventsReceived += HistorianSubscriber_OnEventsReceived;

            NextPageCommand = new RelayCommand(GetNextPage, CanGetNextPage);

            _historianSubscriber.Start();
        }

        /// <summary>
        /// After each batch, this is the first event from that batch that was actually added; it is
        /// null when the batch added nothing.
        /// </summary>
        public Event NextPageEvent { get; set; }

        private bool CanGetNextPage()
        {
            return _historianSubscriber.IsNextPageAvailable();
        }
        private void FilterOnSummary()
        {
            PopulateEvents();
        }
        private void PopulateEvents()
        {
            _onUiThread.Run(Events.Clear);
            _historianSubscriber.RequestEvents(null, null, null, EventSeverity.None, null, null);
        }

        public void GetNextPage()
        {
            _historianSubscriber.GetNextPage();
        }

        private void HistorianSubscriber_OnEventsReceived(object sender, HistorianEventArgs e)
        {
            // Events is an ObservableCollection meant for binding, so it is changed on the UI
            // thread.
            _onUiThread.Run(() => { EventsReceivedOnUiThread(e.Events); });
        }

        private void EventsReceivedOnUiThread(System.Collections.Generic.IEnumerable<HistorianEventV1> events)
        {
            // A null batch leaves both the list and NextPageEvent as they were.
            if (events == null)
            {
                return;
            }

            NextPageEvent = null;
            foreach (var evt in events)
            {
                var newEvent = BuildEvent(evt);
                // Duplicate check by EventKey. For example, if key 7 is listed and the batch holds
                // 7 and 8, only 8 is added, and it becomes NextPageEvent.
                if (!Events.Contains(newEvent))
                {
                    if (NextPageEvent == null)
                    {
                        NextPageEvent = newEvent;
                    }

                    Events.Add(newEvent);

                }
            }

            // Makes the view re-run CanGetNextPage now that the subscriber has answered.
            NextPageCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Copies field by field: ComponentId becomes Id, SoftwareSource becomes Source and
        /// MachineName becomes Computer.
        /// </summary>
        private Event BuildEvent(HistorianEventV1 evt)
        {
            return new Event
            {
                EventKey = evt.EventKey,
                Date = evt.Date,
                Id = evt.ComponentId,
                Version = evt.Version,
                Source = evt.SoftwareSource,
                Computer = evt.MachineName,
                Category = evt.Category,
                Severity = evt.Severity,
                Summary = evt.Summary,
                Details = evt.Details
            };
        }

        public override void Cleanup()
        {
            _historianSubscriber?.Stop();
            base.Cleanup();
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes every Dispose call after the first do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    _historianSubscriber?.Stop();
                }


                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
