/*
 * Implements ILogger with methods that discard every message, so logging calls have no effect.
 */
using MessageHubCommon;

namespace fennoren.asdu.ui.Design
{
    public class DesignLogger : ILogger
    {
        public void Debug(string msg)
        {
        }

        public void Info(string msg)
        {
        }

        public void Warn(string msg)
        {
        }

        public void Error(string msg)
        {
        }
    }
}
