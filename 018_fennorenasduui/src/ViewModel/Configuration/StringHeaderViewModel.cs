/*
 * Text column-header filter with a title. Any non-empty SelectedString marks the filter as set.
 * The modal text window edits the string in place, and the earlier value is restored unless the
 * window returns true.
 */
using System;
using fennoren.asdu.ui.View;
using fennoren.asdu.ui.Properties;

namespace fennoren.asdu.ui.ViewModel.Configuration

{
    public class StringHeaderViewModel : FilterableHeaderViewModel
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
        private string _selectedString;
        public string SelectedString
        {
            get { return _selectedString; }
            set
            {
                Set(ref _selectedString, value);
                // Only null or empty clears the filter; a whitespace-only string counts as one.
                IsFilterSet = !String.IsNullOrEmpty(SelectedString);
            }
        }

        private string _title;

        public string Title
        {
            get { return _title; }
            set
            {
                Set(ref _title, value);
            }
        }

        public StringHeaderViewModel(Action filterAction, string title) : base(filterAction)
        {
            Title = title;
        }
        protected override void DisplayFilterWindow()
        {
            SelectStringFilter stringFilterWindow = new SelectStringFilter { DataContext = this };

            AdjustFilterWindowLocation(stringFilterWindow);
            // Saved because the bound window changes SelectedString while it is open.
            var savedString = SelectedString;

            bool? result = stringFilterWindow.ShowDialog();
            if (result == true)
            {
                return;
            }

            SelectedString = savedString;
        }
    }
}
