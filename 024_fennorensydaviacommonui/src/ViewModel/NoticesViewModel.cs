using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using GalaSoft.MvvmLight.CommandWpf;
using fennoren.sydavia.common.ui.Model;

namespace fennoren.sydavia.common.ui.ViewModel
{
    /// <summary>
    ///     Contains notices to be shown.
    /// </summary>
    public class NoticesViewModel : NavigableViewModel
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="NoticesViewModel"/> class.
        /// </summary>
        /// <param name="noticeProvider">The notice provider.</param>
        public NoticesViewModel(INoticeProvider noticeProvider)
        {
            // Notices are read once here, so later changes in the provider are not shown.
            this.NoticesCollection = noticeProvider.GetNotices();
            this.OpenLicenseCommand = new RelayCommand<string>(OpenNotice);
        }

        /// <summary>
        ///     Gets the notices collection.
        /// </summary>
        /// <value>
        ///     The notices collection.
        /// </value>
        public ICollection<NoticeInfo> NoticesCollection { get; }

        /// <summary>
        ///     Gets the open license command.
        /// </summary>
        /// <value>
        ///     The open license command.
        /// </value>
        public RelayCommand<string> OpenLicenseCommand { get; }

        /// <summary>
        /// A file opens only if it exists and its first line equals its file name without
        /// extension. For example, Foo.txt must begin with the line Foo.
        /// </summary>
        private static void OpenNotice(string fileLocation)
        {
            if(!File.Exists(fileLocation))
            {
                return;
            }

            try
            {
                // The reader is disposed before Process.Start, so the file is not held open while
                // another program opens it.
                using(StreamReader openText = File.OpenText(fileLocation))
                {
                    var firstLine = openText.ReadLine();
                    if(firstLine != Path.GetFileNameWithoutExtension(fileLocation))
                    {
                        return;
                    }
                }

                // The shell chooses the program from the file extension.
                Process.Start(new ProcessStartInfo(fileLocation) { UseShellExecute = true });
            }
            catch(Exception ex)
            {
                // this is suppressed, as the license files could be wrongly handled in case they do not exist
                // and we want to show the link anyways, so the use can find the files. Also many users have problems
                // with names and files removed are see the types section here: 
                // https://docs.microsoft.com/de-de/windows/desktop/FileIO/file-types-not-allowed-via-email-blocking-policy
                // This is by far not complete, because there are custom policies and even if we would catch every license
                // file in a white list, this would not help every user anyways.
                Debug.WriteLine(ex);
            }
        }
    }
}
