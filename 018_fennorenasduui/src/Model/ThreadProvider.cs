/*
 * Runs actions on the dispatcher of the thread that constructed the instance. An action runs
 * inline when the caller is already on that thread, and otherwise is queued with BeginInvoke, so
 * Run may return first.
 */
using System;
using System.Windows.Threading;

namespace fennoren.asdu.ui.Model
{
    public interface IOnUiThread
    {
        void Run(Action action);
    }

    public class OnUiThread : IOnUiThread
    {
        private readonly Dispatcher _dispatcher;

        public OnUiThread()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        public void Run(Action action)
        {
            if (_dispatcher.CheckAccess())
                action();
            else
                _dispatcher.BeginInvoke(action, new object[] { });
        }
    }
}
