/*
 * Searches depth first below an element in the visual tree and returns the first descendant of
 * type T, or null when none is found or the start is null.
 */
using System.Windows;
using System.Windows.Media;

namespace fennoren.sydavia.common.ui
{
    public static class DependencyObjectExtensions
    {
        public static T GetChildOfType<T>(this DependencyObject depObj) where T : DependencyObject
        {
            if(depObj == null) { return default(T); }

            for(int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                // A matching child wins before its own subtree is searched; otherwise its whole
                // subtree is searched before the next sibling.
                var result = child as T ?? GetChildOfType<T>(child);
                if(result != null) { return result; }
            }
            return default(T);
        }
    }
}
