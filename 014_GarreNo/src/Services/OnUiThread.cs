/*
 * Runs actions on the dispatcher of the thread that constructed this object, so it must be created
 * on the UI thread. Run executes inline when already on that thread; otherwise it queues the
 * action at the given priority without waiting.
 */
using GarreNo.Model;
using System;
using System.Windows.Threading;

namespace GarreNo.Services
{
    public class OnUiThread : IOnUiThread
    {
        private readonly Dispatcher _dispatcher;

        public OnUiThread()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        public void Run(Action action, DispatcherPriority dispatcherPriority = DispatcherPriority.Normal)
        {
            if (_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _dispatcher.BeginInvoke(action, dispatcherPriority);
            }
        }
    }
}
