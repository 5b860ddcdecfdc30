using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;

namespace fennoren.asdu.ui.ViewModel
{
    /// <summary>
    /// One tab of the software page: its mode and the cards shown in it.
    /// </summary>
    public class SoftwareModeViewModel : ViewModelBase
    {
        public SoftwareModeViewModel(SoftwareMode mode)
        {
            Mode = mode;
        }

        public SoftwareMode Mode { get; }

        public ObservableCollection<SoftwareViewModel> Software { get; } = new ObservableCollection<SoftwareViewModel>();
    }
}
