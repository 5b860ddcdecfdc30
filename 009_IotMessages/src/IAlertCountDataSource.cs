/*
 * Declares reading and incrementing a per-device alert count for one date.
 */
using System;

namespace IotMessages
{
    public interface IAlertCountDataSource
    {
        int ReadAlertCount(Guid ProductId, string serNum, DateTime date);
        void AddOneToDeviceCount(Guid ProductId, string serNum, DateTime date);
    }
}
