/*
 * Runs an action on the UI thread at a dispatcher priority, which defaults to Normal.
 */
using System;
using System.Windows.Threading;

namespace GarreNo.Model
{
    public interface IOnUiThread
    {
        void Run(Action action, DispatcherPriority dispatcherPriority = DispatcherPriority.Normal);
    }
}
