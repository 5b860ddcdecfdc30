/*
 * Supplies the about page with the entry assembly's title and version, the current thread's
 * culture name, and contact and link texts read from resources. AssemblyInfoReader reads assembly
 * attributes through a generic extension helper, and the view model gets the title from it. The
 * four hyperlink commands are created on first read and cached. Each one passes its bound string
 * parameter to the shell, and the e-mail command first adds the mailto scheme.
 */
using MileDex.Properties;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;

namespace MileDex.ViewModel
{
    public static class AssemblyInfoReader
    {
        /// <summary>
        /// Attributes are read without inheritance. SingleOrDefault gives null when the attribute
        /// is absent and throws when more than one instance is present.
        /// </summary>
        private static T GetAssemblyAttribute<T>(this ICustomAttributeProvider provider) where T : Attribute
        {
            return provider.GetCustomAttributes(typeof(T), false).OfType<T>().SingleOrDefault();
        }

        public static string AssemblyTitle
        {
            // When the entry assembly has no title attribute, the null-conditional access makes
            // this return null.
            get { return Assembly.GetEntryAssembly().GetAssemblyAttribute<AssemblyTitleAttribute>()?.Title ?? null; }
        }

        public static string AssemblyProduct
        {
            get { return Assembly.GetEntryAssembly().GetAssemblyAttribute<AssemblyProductAttribute>()?.Product ?? null; }
        }
    }

    public class ApplicationInformationViewModel : NavigableViewModel
    {
        private ICommand _emailHyperLinkCommand;
        private ICommand _supportHyperLinkCommand;
        private ICommand _sydaviaHyperLinkCommand;
        private ICommand _howtoHyperLinkCommand;

        public string SoftwareVersion
        {
            get
            {
                var vers = Assembly.GetEntryAssembly().GetName().Version;
                return $"{vers.Major}.{vers.Minor}.{vers.Build}.{vers.Revision}";
            }
        }
        public string CurrentCulture
        {
            // The display name comes from the calling thread's culture, so it reflects the thread
            // that reads the binding.
            get { return Thread.CurrentThread.CurrentCulture.DisplayName; }
            }

        public string ApplicationName
        {
            get { return AssemblyInfoReader.AssemblyTitle; }
        }

        public ICommand EmailHyperLinkCommand
        {
            // The command is built on the first read and then reused, so bindings always get the
            // same instance.
            get { return _emailHyperLinkCommand ?? (_emailHyperLinkCommand = new GalaSoft.MvvmLight.Command.RelayCommand<string>(OnEmailClicked)); }
        }

        public ICommand SupportHyperLinkCommand
        {
            // The support, sydavia and how-to commands all share OnHyperlinkClicked; the target
            // comes only from the command parameter the view binds.
            get { return _supportHyperLinkCommand ?? (_supportHyperLinkCommand = new GalaSoft.MvvmLight.Command.RelayCommand<string>(OnHyperlinkClicked)); }
        }

        public ICommand SydaviaHyperLinkCommand
        {
            get { return _sydaviaHyperLinkCommand ?? (_sydaviaHyperLinkCommand = new GalaSoft.MvvmLight.Command.RelayCommand<string>(OnHyperlinkClicked)); }
        }

        public ICommand HowToHyperLinkCommand
        {
            get { return _howtoHyperLinkCommand ?? (_howtoHyperLinkCommand = new GalaSoft.MvvmLight.Command.RelayCommand<string>(OnHyperlinkClicked)); }
        }


        public string PhoneValue
        {
            get { return Resources.AboutView_ui_Phone_Value; }
        }

        public string EmailValue
        {
            get { return Resources.AboutView_ui_email_Value; }
        }

        public string SupportTitle
        {
            get { return Resources.AboutView_ui_support_title; }
        }

        public string SupportValue
        {
            get { return Resources.AboutView_ui_support_Value; }
        }

        public string SydaviaTitle
        {
            get { return Resources.AboutView_ui_sydavia_title; }
        }

        public string SydaviaValue
        {
            get { return Resources.AboutView_ui_sydavia_Value; }
        }

        public string HowToTitle
        {
            get { return Resources.AboutView_ui_how_to_title; }
        }

        public string HowToValue
        {
            get { return Resources.AboutView_ui_how_to_Value; }
        }

        public void OnHyperlinkClicked(string hyperlinkAddress)
        {
            // The address is passed unchanged, and UseShellExecute lets the operating system open
            // it with its registered handler.
            Process.Start(new ProcessStartInfo(hyperlinkAddress) { UseShellExecute = true });
        }

        public void OnEmailClicked(string hyperlinkAddress)
        {
            // Adding the mailto scheme makes the shell open the default mail client addressed to
            // the given text.
            Process.Start(new ProcessStartInfo("mailto:" + hyperlinkAddress) { UseShellExecute = true });
        }
    }
}
