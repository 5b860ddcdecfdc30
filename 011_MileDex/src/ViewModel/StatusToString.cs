/*
 * WPF converters that turn sensor enum values, counts and flags into display text, visibility and
 * sizes for the monitor views. Several of them parse enum names by underscore position.
 * StatusToString drops the last segment, StateToString looks up the middle segment as a resource
 * key, and StatusConverter stacks the middle segments of several values on separate lines. Some
 * read MonitorInformationViewModel.Sensors synchronously on the dispatcher under its lock.
 * ProgressVisibilityConverter also reveals static calibration elements of the monitor view. No
 * ConvertBack gives a real reverse conversion; each returns true or null.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using CommonData;
using MileDex.BridgeResources;
using MileDex.Utilities;
using static CommonData.PolarisImports;
using MileDex.Properties;
using System.Windows;

namespace MileDex.ViewModel
{
    public class StatusToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string status = string.Empty;

            if (value != null)
            {
                status = value.ToString();
                // Everything from the last underscore on is removed, and any remaining underscores
                // become spaces. For example, EV_ERROR_EVENT becomes "EV ERROR". A name with no
                // underscore is kept unchanged.
                int iIndex = status.LastIndexOf("_");
                if (iIndex > -1)
                {
                    status = status.Substring(0, iIndex).Replace("_", " ");
                }
                // When the text left is "no" in any letter case, nothing is shown.
                if (status.ToLower() == "no")
                {
                    status = string.Empty;
                }
            }
            return status;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }

    public class StatusParamToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string msg = string.Empty;

            if(value == null)
            {
                return string.Empty;
            }
            try
            {
                // The value is treated as an index into Sensors, with -1 meaning no selection. A
                // value that is not an int, or an index out of range, throws inside the try and
                // leaves the message empty.
                int index = (int)value;
                if (index == -1)
                {
                    return string.Empty;
                }
                App.Current?.Dispatcher?.Invoke(() =>
                {
                    lock (MonitorInformationViewModel.Sensors)
                    {
                        var sensor = MonitorInformationViewModel.Sensors[index];

                        // Text appears only when StatusParam is DT_NONE and some event is set, so
                        // the result is always "(DT NONE)" or empty.
                        if (sensor.StatusParam == CommonData.FileType.DT_NONE && sensor.DetectorStatus != DetectorEvent.EV_NONE)
                        {
                            msg = "(" + sensor.StatusParam.ToString().Substring(0).Replace("_", " ") + ")";
                        }
                    }
                });
            }
            catch (Exception)
            {
            }
            return msg;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }
    public class StateToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string state = string.Empty;

            if (value != null)
            {
                state = value.ToString();
                // The text between the first and last underscores becomes an upper-case resource
                // key, so A_B_C looks up "B". With a single underscore, start equals end and
                // Math.Max keeps the length at 0 instead of -1. A name without an underscore, such
                // as READY, is returned as is and not localized.
                int start = state.IndexOf("_");
                int end = state.LastIndexOf("_");

                if(start > -1 && end > -1)
                {
                    state = state.Substring(start + 1, Math.Max((end - start) - 1, 0));
                    // A key with no resource entry gives an empty string instead of null.
                    state = Resources.ResourceManager.GetString(state.ToUpperInvariant(), Resources.Culture) ?? "";
                }

            }

            return state;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }

    }
    public class ErrorToCode : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string code = string.Empty;

            if (value != null)
            {
                // A boxed enum with an int underlying type unboxes to int, so an error code shows
                // as its number and 0 shows nothing. Any other type throws here without being
                // caught.
                code = ((int)value).ToString();
                if (code == "0")
                {
                    code = string.Empty;
                }
            }
            if (code == "SUCCESS")
            {
                code = string.Empty;
            }
            return code;

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }

    public class StatusConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string formatString = string.Empty;
            string[] valueString = new string[values.Length];
            for (int j = 0; j < values.Length; j++)
            {
                // Each value gets its own placeholder, separated by Environment.NewLine, so three
                // values give "{0}", "{1}" and "{2}" on three lines.
                formatString += "{" + j.ToString() + "}" + (j < values.Length - 1 ? Environment.NewLine : "");
                if (values[j] != null)
                {
                    valueString[j] = values[j].ToString();
                    int start = valueString[j].IndexOf("_");
                    int end = valueString[j].LastIndexOf("_");
                    valueString[j] = valueString[j].Replace("_", " ");
                    // Replacing underscores with spaces keeps the length, so indices found before
                    // the replace still apply. For example, EV_ERROR_EVENT has start 2 and end 8,
                    // giving Substring(3, 5) = "ERROR". With exactly one underscore only the
                    // replace happens, so A_B becomes "A B".
                    if (start > -1 && end > -1 && start != end)
                    {
                        valueString[j] = valueString[j].Substring(start + 1, (end - start) - 1);
                    }
                }
            }
            // A null entry stays null in the array and is formatted as empty text.
            return string.Format(formatString, valueString);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class StatusParamConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string msg = string.Empty;

            // A binding that is still unset or null gives no text.
            if (!(values[0] is CommonData.FileType status) || !(values[1] is DetectorEvent detectorStatus))
            {
                return msg;
            }

            // Only DT_NONE together with EV_ERROR_EVENT gives text, "DT NONE", which has no
            // parentheses, unlike StatusParamToString.
            if (status == CommonData.FileType.DT_NONE && detectorStatus == DetectorEvent.EV_ERROR_EVENT)
            {
                msg = status.ToString().Substring(0).Replace("_", " ");
            }
            return msg;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class ProgressVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            DetectorState state = 0;

            // Unset bindings fall back to state 0 and progress 0. A set value of any other type
            // fails the cast and throws.
            if (values[0] != DependencyProperty.UnsetValue)
            {
                state = (DetectorState)values[0];
            }

            double value = 0;

            if (values[1] != DependencyProperty.UnsetValue)
            {
                value = (double)values[1];
            }

            Visibility visibility = Visibility.Hidden;

            // Progress strictly between 0 and 100 shows the bar, for example 42.5 while
            // calibrating. The same value while preparing stays hidden, as do 0 and 100. Showing
            // the bar also shows the static calibration list and message, and this converter never
            // hides them again.
            if (value > 0 && value < 100 && state != DetectorState.PREPARING)
            {
                visibility = Visibility.Visible;
                MileDex.View.MonitorInformation._CalibrationList.Visibility = Visibility.Visible;
                MileDex.View.MonitorInformation._CalibrationMessage.Visibility = Visibility.Visible;
            }

            return visibility;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    public class CalibrationVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Hidden;
            // The bound value is ignored and the result comes from the shared sensors. The return
            // leaves the lambda at the first sensor whose progress is strictly between 0 and 100.
            App.Current?.Dispatcher?.Invoke(() =>
            {
                lock (MonitorInformationViewModel.Sensors)
                {
                    foreach (MonitorInformationViewModel.SensorMonitor sensor in MonitorInformationViewModel.Sensors)
                    {
                        if (sensor.ProgressValue > 0 && sensor.ProgressValue < 100)
                        {
                            visibility = Visibility.Visible;
                            return;
                        }
                    }
                }
            });
            return visibility;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }

    public class SensorListToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Hidden;

            int count = 0;
            try
            {
                // A value that is not an int counts as 0. Hidden keeps the element's layout space,
                // unlike Collapsed.
                count = (int)value;
            }
            catch (Exception)
            {
                count = 0;
            }
            if (count > 0)
            {
                visibility = Visibility.Visible;
            }

            return visibility;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }

    }

    public class SensorListToNoVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Hidden;

            int count = 0;
            try
            {
                count = (int)value;
            }
            catch (Exception)
            {
                count = 0;
            }
            // This is the inverse of SensorListToVisibilityConverter, visible only for a zero
            // count or a non-int value.
            if (count == 0)
            {
                visibility = Visibility.Visible;
            }

            return visibility;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }

    }

    public class ServiceRunningToMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string message = Properties.Resources.ServiceStopped;

            bool serviceRunning = false;

            try
            {
                // A value that is not a bool is treated as a stopped service, and a running
                // service gives the no-sensors message instead.
                serviceRunning = (bool)value;
            }
            catch (Exception)
            {
                serviceRunning = false;
            }
            if (!serviceRunning)
            {
                return Properties.Resources.ServiceStopped;
            }
            else
            {
                return Properties.Resources.NoSensors;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }

    public class TooltipHeightConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            int count = 0;

            try
            {
                count = (int)value[0];
                // The second value is cast only to check its type. If it is not a bool, the catch
                // also resets the count to 0.
                bool isRunning = (bool)value[1];
            }
            catch (Exception)
            {
                count = 0;
            }

            if (count == 0)
            {
                return 30.0;
            }

            // Each sensor adds 30 units and zero sensors still give one row of 30, so 3 sensors
            // give 90.0.
            return (30.0 * count);

        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    
}
