/*
 * Shows the account's contact key and copies it to the clipboard. A KeyCopied flag is set on each
 * copy and reset after a delay. RefreshBinding lets other view models make the bound key re-read
 * after the account changes.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GarreNo.Interface;
using GarreNo.Model;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace GarreNo.ViewModel
{
    public class KeycodeViewModel : ViewModelBase
    {
        private bool _keyCopied;
        private readonly IAccountServiceProvider accountInfoService;
        private readonly IOnUiThread _onUiThread;

        public KeycodeViewModel(IAccountServiceProvider accountInfoService, IOnUiThread onUiThread)
        {
            this.accountInfoService = accountInfoService;
            _onUiThread = onUiThread;
        }

        public string Keycode => accountInfoService?.CurrentAccountInfo?.ContactKey;

        public bool KeyCopied
        {
            get => _keyCopied;
            set => Set(ref _keyCopied, value);
        }

        /// <summary>
        /// Through this command, copying is enabled only while the key is non-blank.
        /// </summary>
        public ICommand CopyKeycodeCommand => new RelayCommand(CopyToClipboard,
                                            () => !string.IsNullOrWhiteSpace(Keycode),
                                            keepTargetAlive: false);

        public void CopyToClipboard()
        {
            Clipboard.SetText(Keycode);
            KeyCopied = true;
            // The wait runs on a pool thread. After 5000 ms the reset is sent back through
            // IOnUiThread at DataBind priority, and it is skipped when no IOnUiThread was given.
            Task.Run(() =>
            {
                Task.Delay(5000).Wait();
                _onUiThread?.Run(() =>
                {
                    KeyCopied = false;
                }, DispatcherPriority.DataBind);
            });
        }

        public void RefreshBinding()
        {
            RaisePropertyChanged(nameof(Keycode));
        }
    }
}
