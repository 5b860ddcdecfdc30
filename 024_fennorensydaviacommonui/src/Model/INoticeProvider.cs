/*
 * Contract for any source that returns NoticeInfo entries.
 */
using System.Collections.Generic;

namespace fennoren.sydavia.common.ui.Model
{
    public interface INoticeProvider
    {
        ICollection<NoticeInfo> GetNotices();
    }
}
