/*
 * Pairs a display name with a factory that creates its page only when invoked, so pages are built
 * lazily.
 */
using System;
using System.Windows.Controls;

namespace GarreNo.Model
{
    public class AboutListItem
    {
        public string Name { get; }
        public Func<UserControl> Page { get; }

        public AboutListItem(string name, Func<UserControl> page)
        {
            Name = name;
            Page = page;
        }
    }
}
