/*
 * Builds the notice list from the .txt files in a Notices folder beside the executing assembly.
 * Each file name becomes a NoticeInfo, with a version split off when the name ends in a dotted
 * number. Results are kept in a SortedSet ordered by NoticeInfoNameComparer.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Reflection;

namespace fennoren.sydavia.common.ui.Model
{
    public class NoticeProvider : INoticeProvider
    {
        public ICollection<NoticeInfo> GetNotices()
        {
            var result = new SortedSet<NoticeInfo>(new NoticeInfoNameComparer());
            // Any failure, such as a missing folder, is swallowed. Because files are enumerated
            // lazily, entries added before a failure are still returned.
            try
            {
                var files = Directory.EnumerateFiles(NoticesPath(), "*.txt");
                foreach (var filePath in files)
                {
                    result.Add(BuildNotice(filePath));
                }
            }
            catch
            {
                //Intentionally left blank
            }

            return result;
        }


        private NoticeInfo BuildNotice(string filePath)
        {

            var fileName = Path.GetFileName(filePath);
            var fileExtension = Path.GetExtension(filePath);
            var noticeInfo = new NoticeInfo
            {
                Name = Path.GetFileNameWithoutExtension(filePath),
                FileLocation = filePath
            };


            // a dot followed by a dotted version number right before the extension.
            var regEx = new Regex(@"[.][\d*].\d*.\d*.\d*" + fileExtension);

            // FileName contains version
            if (regEx.IsMatch(fileName))
            {   
                var match = regEx.Match(fileName);
                noticeInfo.Name = fileName.Replace(match.Value, "");
                noticeInfo.Version = match.Value.Substring(1, match.Length - fileExtension.Length - 1);
            }

            return noticeInfo;

        }




   
        private string ExecutingAssemblyPath()
        {
            // CodeBase is a file URI, so its path is unescaped (for example %20 back to a space)
            // before the directory is taken.
            var uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
        }

        private string NoticesPath()
        {
            return Path.Combine(ExecutingAssemblyPath(),"Notices");
        }
    }
}
