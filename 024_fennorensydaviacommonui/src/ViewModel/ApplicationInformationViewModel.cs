/*
 * Supplies the read-only values of the application information section: the entry assembly's
 * version and title, the current thread's culture name and contact texts from the resources. Two
 * commands hand the address they receive to the Windows shell, one as a link and one as a mail
 * address. Each property is computed on every read.
 */
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using fennoren.sydavia.common.ui.Properties;
using GalaSoft.MvvmLight.CommandWpf;

namespace fennoren.sydavia.common.ui.ViewModel
{
    public class ApplicationInformationViewModel : NavigableViewModel
    {
        public string SoftwareVersion
        {
            get
            {
                var version = Assembly.GetEntryAssembly().GetName().Version;
                return $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
            }
        }

        public string CurrentCulture => Thread.CurrentThread.CurrentCulture.DisplayName;

        public string ApplicationName => AssemblyInfoReader.AssemblyTitle;

        /// <summary>
        /// Each command is created on first access; its string parameter comes from the binding's
        /// command parameter.
        /// </summary>
        public ICommand SupportHyperLinkCommand => this._supportHyperLinkCommand ?? (this._supportHyperLinkCommand = new RelayCommand<string>(this.OnHyperlinkClicked));
        public ICommand EmailHyperLinkCommand => this._emailHyperLinkCommand ?? (this._emailHyperLinkCommand = new RelayCommand<string>(this.OnEmailClicked));

        public string PhoneValue => Resources.AboutView_ui_Phone_Value;
        public string FaxValue => Resources.AboutView_ui_fax_Value;
        public string EmailValue => Resources.AboutView_ui_email_Value;
        public string SupportTitle => Resources.AboutView_ui_support_title;
        public string SupportValue => Resources.AboutView_ui_support_Value;


        public void OnHyperlinkClicked(string hyperlinkAddress)
        {
            // UseShellExecute makes the shell choose the handler, so a web address opens in the
            // default browser.
            Process.Start(new ProcessStartInfo(hyperlinkAddress) { UseShellExecute = true });
        }

        public void OnEmailClicked(string emailAddress)
        {
            // The mailto: prefix makes the shell open the default mail client with the address
            // filled in.
            Process.Start(new ProcessStartInfo("mailto:" + emailAddress) { UseShellExecute = true });
        }

        private ICommand _supportHyperLinkCommand;
        private ICommand _emailHyperLinkCommand;
    }
}
