/*
 * Lists notice text files from a Notices folder next to the executing assembly, one NoticeInfo per
 * .txt file, ordered by NoticeInfoNameComparer. A version embedded in the filename is split off
 * into Version. An error while enumerating the folder returns whatever was collected so far, which
 * may be nothing.
 */
using GarreNo.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace GarreNo.Services
{
    public class NoticeProvider : INoticeProvider
    {
        public ICollection<NoticeInfo> GetNotices()
        {
            // Add ignores an item that the comparer ranks equal to one already in the set.
            var notices = new SortedSet<NoticeInfo>(new NoticeInfoNameComparer());
            try
            {
                foreach (var filePath in Directory.EnumerateFiles(NoticesPath(), "*.txt"))
                {
                    notices.Add(BuildNotice(filePath));
                }
            }
            catch
            {
            }

            return notices;
        }

        private NoticeInfo BuildNotice(string filePath)
        {
            var fileName = Path.GetFileName(filePath);
            var extension = Path.GetExtension(filePath);
            var result = new NoticeInfo { Name = Path.GetFileNameWithoutExtension(filePath), FileLocation = filePath };
            var regEx = new Regex(@"[.][\d*].\d*.\d*.\d*" + extension);
            if (regEx.IsMatch(fileName))
            {
                var versionMatch = regEx.Match(fileName);
                result.Name = fileName.Replace(versionMatch.Value, "");
                result.Version = versionMatch.Value.Substring(1, versionMatch.Length - extension.Length - 1);
            }

            return result;
        }

        private string ExecutingAssemblyPath()
        {
            // CodeBase is a URI, so its path is unescaped before being used as a file path.
            var uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
        }

        private string NoticesPath()
        {
            return Path.Combine(ExecutingAssemblyPath(), "Notices");
        }
    }
}
