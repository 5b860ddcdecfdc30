/*
 * Picks the caption-button icon for a window state in a one-way binding. A maximized window gets
 * the restore-down image; every other state, null, or a value whose cast fails gets the maximize
 * image. The result is a pack URI string, not an image object.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace fennoren.sydavia.common.ui.Converters
{
    public class WindowStateToImageSourceUriConverter : IValueConverter
    {
        private const string WindowMaximizePng = @"pack://application:,,,/fennoren.sydavia.common.ui;component/Images/window-maximize.png";
        private const string WindowRestoreDownPng = @"pack://application:,,,/fennoren.sydavia.common.ui;component/Images/window-restoredown.png";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // This is checked first because unboxing null to WindowState throws
                // NullReferenceException, which the catch below does not handle.
                if (value == null)
                {
                    return WindowMaximizePng;
                }

                switch ((WindowState)value)
                {
                    case WindowState.Normal:
                    case WindowState.Minimized:
                        return WindowMaximizePng;
                    case WindowState.Maximized:
                        return WindowRestoreDownPng;
                    default:
                        // Numeric values outside the defined states throw here. The exception is
                        // not caught, so it reaches the binding.
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (InvalidCastException)
            {
                return WindowMaximizePng;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Every call throws, so any binding that uses this converter must be OneWay.
            throw new InvalidOperationException("WindowStateToImageSourceUriConverter can only be used OneWay.");
        }
    }
}
