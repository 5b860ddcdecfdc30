/*
 * Supplies two fixed notices, one of them versioned, for design-time use instead of reading notice
 * files.
 */
using System.Collections.Generic;
using fennoren.sydavia.common.ui.Model;

namespace fennoren.sydavia.common.ui.Design
{
    public class DesignNoticeProvider : INoticeProvider
    {
        /// <summary>
        /// Explicit implementation, so it can be called only through an INoticeProvider reference.
        /// </summary>
        ICollection<NoticeInfo> INoticeProvider.GetNotices()
        {
            return new HashSet<NoticeInfo>()
            {
                new NoticeInfo()
                {
                    Name = "Example Open Source",
                },
                new NoticeInfo()
                {
                    Name = "Designer Notice",
                    Version = "1.2.3"
                }
            };
        }
    }
}
