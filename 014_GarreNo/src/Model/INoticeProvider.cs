/*
 * Returns a collection of NoticeInfo entries.
 */
using System.Collections.Generic;

namespace GarreNo.Model
{
    public interface INoticeProvider
    {
        ICollection<NoticeInfo> GetNotices();
    }
}
