/*
 * Event data that carries the name of a newly found device.
 */
using System;

namespace fennoren.scheduler.servicehost
{
    public class NewDeviceEventArgs : EventArgs
    {
        public string Device { get; }

        public NewDeviceEventArgs(string device)
        {
            Device = device;
        }
    }
}
