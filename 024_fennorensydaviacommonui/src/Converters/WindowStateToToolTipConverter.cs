/*
 * Picks the tooltip text for the maximize/restore button from the window state, using the
 * localized strings in Resources. A maximized window gets the restore-down text; any other state,
 * null, or a failed cast gets the maximize text.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using fennoren.sydavia.common.ui.Properties;

namespace fennoren.sydavia.common.ui.Converters
{
    public class WindowStateToToolTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // This is handled before the cast because unboxing null would throw
                // NullReferenceException rather than the InvalidCastException caught below.
                if (value == null)
                {
                    return Resources.Maximize_ToolTip;
                }

                switch ((WindowState)value)
                {
                    case WindowState.Normal:
                    case WindowState.Minimized:
                        return Resources.Maximize_ToolTip;
                    case WindowState.Maximized:
                        return Resources.Maximize_RestoreDown_ToolTip;
                    default:
                        // Undefined numeric states are not caught and reach the caller.
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (InvalidCastException)
            {
                return Resources.Maximize_ToolTip;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only OneWay bindings are supported.
            throw new InvalidOperationException("WindowStateToToolTipConverter can only be used OneWay.");
        }
    }
}
