/*
 * Code-behind for a monitor control that publishes its sensor list, calibration list and message
 * blocks through static fields, so other code can reach them without a reference to the control.
 * The calibration controls are exposed in the constructor. The sensor list is captured only on
 * Loaded, which also selects the first sensor and sets the message according to whether the
 * service is running. The static index accessors run through the application dispatcher, so they
 * can be called from other threads.
 */
using System.Windows;
using System.Windows.Controls;
using MileDex.Properties;
using MileDex.ViewModel;
using System;

namespace MileDex.View
{
    public partial class MonitorInformation : UserControl
    {
        private static ListView _SensorList;
        public static DockPanel _CalibrationPanel;
        public static ListView _CalibrationList;
        public static TextBlock _CalibrationMessage;
        public static TextBlock _Message;

        public MonitorInformation()
        {
            InitializeComponent();
            Loaded += Monitor_Loaded;
            _CalibrationList = CalibrationLst;
            _CalibrationMessage = CalibrationMessage;
            _Message = Message;
        }

        private void Monitor_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _SensorList = SensorLst;
                SensorLst.SelectedIndex = 0;
                _Message.Text = MonitorInformationViewModel.IsServiceRunning ? MileDex.Properties.Resources.NoSensors : MileDex.Properties.Resources.ServiceStopped;
            }
            catch { }
        }

        private void SensorList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the removed items number at least the remaining item count, as when the list is
            // refilled, the first item is selected again.
            if (e.Source is ListView list && e.RemovedItems.Count >= list.Items.Count)
            {
                list.SelectedIndex = 0;
            }
        }
        
        public static int GetSelectedIndex()
        {
            // Stays -1 when there is no application or dispatcher, or when Loaded has not yet
            // captured the list.
            int selectedIndex = -1;
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                if (_SensorList != null)
                {
                    selectedIndex = _SensorList.SelectedIndex;
                }
            });
            return selectedIndex;
        }

        public static void SetSelectedIndex(int index)
        {
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                if (_SensorList != null)
                {
                    _SensorList.SelectedIndex = index;
                }
            });
        }
    }
}
