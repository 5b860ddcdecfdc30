using GalaSoft.MvvmLight;
using fennoren.asdu.common.Enums;

namespace fennoren.asdu.ui.ViewModel
{
    /// <summary>
    /// Content of one tray balloon.
    /// </summary>
    public class NotificationControlViewModel : ViewModelBase
    {
        private string _title;
        private string _message;
        private SoftwareNotificationType _type;

        /// <summary>
        /// ViewModelBase.Set raises PropertyChanged only when the new value differs from the stored
        /// one.
        /// </summary>
        public string Title
        {
            get => _title;
            set => Set(ref _title, value);
        }

        public string Message
        {
            get => _message;
            set => Set(ref _message, value);
        }

        public SoftwareNotificationType Type
        {
            get => _type;
            set => Set(ref _type, value);
        }
    }
}
