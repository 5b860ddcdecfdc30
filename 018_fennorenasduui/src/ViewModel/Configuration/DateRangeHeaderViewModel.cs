/*
 * Holds an optional start and end date for a column-header filter and shows a modal date window
 * bound directly to this object, so edits apply while the window is open. IsFilterSet is
 * recomputed from both dates on each change. A cancelled window puts back the dates that were set
 * before it opened.
 */
using System;
using fennoren.asdu.ui.View;
using fennoren.asdu.ui.Properties;

namespace fennoren.asdu.ui.ViewModel.Configuration
{
    public class DateRangeHeaderViewModel : FilterableHeaderViewModel
    {
        private bool _isFilterSet;
        private DateTime? _startDate;
        private DateTime? _endDate;
        public override bool IsFilterSet
        {
            get { return _isFilterSet; }
            protected set
            {
                Set(ref _isFilterSet, value);
            }
        }

        public DateTime? StartDate
        {
            get { return _startDate; }
            set
            {
                Set(ref _startDate, value);
                // Either bound being set is enough to count as a filter; both null clears it.
                IsFilterSet = StartDate != null || EndDate != null;
            }
        }

        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                Set(ref _endDate, value);
                IsFilterSet = StartDate != null || EndDate != null;
            }
        }
        public DateRangeHeaderViewModel(Action filterAction) : base(filterAction)
        {
        }
        protected override void DisplayFilterWindow()
        {
            SelectDatesFilter datesFilterWindow = new SelectDatesFilter() {DataContext = this};

            AdjustFilterWindowLocation(datesFilterWindow);
            // Saved because the window edits StartDate and EndDate in place.
            var savedStartDate = StartDate;
            var savedEndDate = EndDate;

            bool? result = datesFilterWindow.ShowDialog();
            if (result == true)
            {
                return;
            }

            // Reached when ShowDialog returns false or null. Each restore re-derives IsFilterSet,
            // so it ends up matching the saved pair.
            StartDate = savedStartDate;
            EndDate = savedEndDate;
        }
    }
}
