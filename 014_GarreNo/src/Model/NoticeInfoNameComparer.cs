using System;
using System.Collections.Generic;

namespace GarreNo.Model
{
    /// <summary>
    /// Orders notices by name, so NoticeProvider's sorted set lists them alphabetically.
    /// </summary>
    public class NoticeInfoNameComparer : IComparer<NoticeInfo>
    {
        public int Compare(NoticeInfo x, NoticeInfo y)
        {
            return string.Compare(x?.Name, y?.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
