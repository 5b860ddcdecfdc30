/*
 * Lists notices from a provider and opens a chosen notice file with the shell's default handler.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GarreNo.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace GarreNo.ViewModel
{
    public class NoticesViewModel : ViewModelBase
    {
        public ICollection<NoticeInfo> NoticesCollection { get; }

        public RelayCommand<string> OpenLicenseCommand { get; }


        public NoticesViewModel(INoticeProvider noticeProvider)
        {
            NoticesCollection = noticeProvider.GetNotices();
            OpenLicenseCommand = new RelayCommand<string>(OpenNotice);
        }

        private void OpenNotice(string fileLocation)
        {
            // A file is opened only if it exists and its first line equals its name without
            // extension. For example, "License.txt" must begin with the line "License". Any
            // exception while reading or launching is swallowed, so the command fails silently.
            if (File.Exists(fileLocation))
            {
                try
                {
                    // Check if it is an expected notice file
                    using (var textReader = File.OpenText(fileLocation))
                    {
                        string firstLine = textReader.ReadLine();
                        if (firstLine != Path.GetFileNameWithoutExtension(fileLocation))
                        {
                            return;
                        }
                    }
                    // Open it if it is a proper notice file
                    Process.Start(new ProcessStartInfo(fileLocation) { UseShellExecute = true });
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
