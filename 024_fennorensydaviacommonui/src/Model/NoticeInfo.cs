/*
 * Plain data for one notice: its name, optional version, and source file path.
 */
using System;
namespace fennoren.sydavia.common.ui.Model
{
    public class NoticeInfo
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string FileLocation { get; set; }
    }
}
