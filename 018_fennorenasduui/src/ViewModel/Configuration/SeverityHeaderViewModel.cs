/*
 * Severity column-header filter. It offers a fixed list of severity items, starting with None, and
 * treats any selection other than None as an active filter. The modal window binds to this object,
 * and a cancelled selection is restored to the earlier one.
 */
using System;
using System.Collections.Generic;
using fennoren.asdu.ui.View;
using fennoren.asdu.ui.Properties;
using fennoren.historian.contract;

namespace fennoren.asdu.ui.ViewModel.Configuration
{
    public class SeverityHeaderViewModel : FilterableHeaderViewModel
    {
        private bool _isFilterSet;
        public override bool IsFilterSet
        {
            get { return _isFilterSet; }
            protected set
            {
                Set(ref _isFilterSet, value);
            }
        }
        private EventSeverityItem _selectedSeverity;
        public EventSeverityItem SelectedSeverity
        {
            get { return _selectedSeverity; }
            set
            {
                Set(ref _selectedSeverity, value);
                // A null selection compares as not equal to None, so it also marks the filter as
                // set.
                IsFilterSet = SelectedSeverity?.Value != EventSeverity.None;
            }
        }
        public List<EventSeverityItem> Categories { get; }
        public SeverityHeaderViewModel(Action filterAction) : base(filterAction)
        {
            Categories = new List<EventSeverityItem>
            {
                new EventSeverityItem(EventSeverity.None),
                new EventSeverityItem(EventSeverity.Critical),
                new EventSeverityItem(EventSeverity.Error),
                new EventSeverityItem(EventSeverity.Warning),
                new EventSeverityItem(EventSeverity.Debug),
                new EventSeverityItem(EventSeverity.Info)
            };
            // Starts on None, so no filter is active until a severity is picked.
            SelectedSeverity = Categories[0];
        }
        protected override void DisplayFilterWindow()
        {
            SelectSeverityFilter severityFilterWindow = new SelectSeverityFilter(){ DataContext = this };
            AdjustFilterWindowLocation(severityFilterWindow);
            var savedSeverity = SelectedSeverity;
            // Covers both false and null results from the window.
            if (severityFilterWindow.ShowDialog() != true)
            {
                SelectedSeverity = savedSeverity;
            }
        }
    }
}
