/*
 * Base for column-header filters. FilterCmd opens the derived class's modal filter window below
 * the header and, once it closes, runs the filter callback given at construction.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using fennoren.asdu.ui.Model;

namespace fennoren.asdu.ui.ViewModel.Configuration
{
    public abstract class FilterableHeaderViewModel : ViewModelBase
    {
        private readonly Action _filterAction;
        public abstract bool IsFilterSet { get; protected set; }
        protected abstract void DisplayFilterWindow();
        public ICommand FilterCmd { get; }

        public UserControl ParentControl { get; set; }
        protected FilterableHeaderViewModel(Action filterAction )
        {
            _filterAction = filterAction;
            FilterCmd = new RelayCommand(FilterSelected);
        }

        private void FilterSelected()
        {
            DisplayFilterWindow();
            // Runs whether the window was accepted or cancelled; on cancel, the derived class has
            // already restored the old values.
            _filterAction.Invoke();
        }

        protected void AdjustFilterWindowLocation(System.Windows.Window wnd)
        {
            // Takes the bottom-left corner of the header in screen coordinates, so ParentControl
            // must be set first. For example, a header at screen (100, 50) that is 24 high puts
            // the window at (100, 74), at least as wide as the header.
            var headerPoint = ParentControl.PointToScreen(new System.Windows.Point(0, ParentControl.ActualHeight));
            wnd.Left = headerPoint.X;
            wnd.Top = headerPoint.Y;
            wnd.MinWidth = ParentControl.ActualWidth;
        }
    }
}
