/*
 * One-way WPF binding converter that shows a fraction as a whole-number percentage rounded up, or
 * nothing when it is zero or below.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace RalraTra.DevicePlugins.PolarisSensors.Converters
{
    [ValueConversion(typeof(double), typeof(String))]
    public class DecimalToPercentageStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double; example: 0.123 becomes ceiling(12.3) = 13 and
            // shows as "13%".
            double percentage = (double)value;
            if (percentage <= 0)
                return string.Empty;

            percentage = Math.Ceiling(percentage * 100);
            return $"{percentage}%";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
