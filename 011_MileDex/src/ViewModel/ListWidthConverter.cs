/*
 * Converts an item count into a list width in device-independent units. A count of zero, or a
 * value that is not an int, gives 452. Any other count gives 452 when at least one shared sensor
 * is ready, preparing or calibrating, or needs calibration, and 372 otherwise. The sensor check
 * reads MonitorInformationViewModel.Sensors on the dispatcher thread under the collection's lock.
 */
using CommonData;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace MileDex.ViewModel
{
    public class ListWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int count;

            double listWidth = 452;

            try
            {
                // Unboxing fails for null or for any boxed type other than int, and the catch then
                // treats the count as 0.
                count = (int)value;
            }
            catch (Exception)
            {
                count = 0;
            }
            if (count == 0)
            {
                return listWidth;
            }
            else
            {
                var sensors = Enumerable.Empty<MonitorInformationViewModel.SensorMonitor>();
                // Invoke is synchronous, so the filter has run before the count below. Without an
                // application or dispatcher, sensors stays empty and the width becomes 372.
                App.Current?.Dispatcher?.Invoke(() =>
                {

                    lock (MonitorInformationViewModel.Sensors)
                    {
                        sensors = MonitorInformationViewModel.Sensors.Where(sensor =>
                            {
                                return sensor.DetectorState == DetectorState.READY ||
                                       sensor.DetectorState == DetectorState.PREPARING ||
                                       sensor.DetectorState == DetectorState.CALIBRATING ||
                                       sensor.Error == CommonData.ErrorCode.CALIBRATIONREQUIRED; 
                            }).ToList();
                    }
                });
                if(sensors.Count() == 0)
                    listWidth = 372;

                return listWidth;

            }

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }
}
