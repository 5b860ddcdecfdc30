/*
 * Status values a gesture tool can report; None is the default.
 */
using System.IO.Ports;

namespace MileDex.GestureMonitor
{
    public enum GestureToolStatus
    {
        None,
        Stop,
        Go,
        True,
        False
    }
}
