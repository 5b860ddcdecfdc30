/*
 * Pairs a display name with a factory delegate. The UserControl is created only when
 * ControlConstructor is invoked, not when the location is defined.
 */
using System;
using System.Windows.Controls;

namespace fennoren.sydavia.common.ui.Model
{
    public class SimpleNavigationLocation
    {
        public SimpleNavigationLocation(string localizedName, Func<UserControl> controlConstructor)
        {
            this.LocalizedName = localizedName;
            this.ControlConstructor = controlConstructor;
        }

        public Func<UserControl> ControlConstructor { get; }
        public string LocalizedName { get; }
    }
}
