/*
 * Pairs an EventSeverity with its localized display name, which is looked up once in the
 * constructor, for use as an item in a severity pick list.
 */
using fennoren.historian.contract;
using fennoren.asdu.ui.Properties;

namespace fennoren.asdu.ui.ViewModel.Configuration
{
    public class EventSeverityItem
    {

        public string Name { get; }
        public EventSeverity Value { get; }
        public EventSeverityItem(EventSeverity severity)
        {
            Value = severity;
            Name = GetValue(severity);
        }
        /// <summary>
        /// Maps the five named severities to their resource strings. Any other value, Debug
        /// included, falls to the default branch and gets the Debug string.
        /// </summary>
        static private string GetValue(EventSeverity severity)
        {
            switch (severity)
            {
                case EventSeverity.None:
                    return Resources.NoneEventCategoryString;
                case EventSeverity.Critical:
                    return Resources.CriticalEventCategoryString;
                case EventSeverity.Error:
                    return Resources.ErrorEventCategoryString;
                case EventSeverity.Warning:
                    return Resources.WarningEventCategoryString;
                case EventSeverity.Info:
                    return Resources.InfoEventCategoryString;
                default:
                    return Resources.DebugEventCategoryString;
            }
        }
    }
}
