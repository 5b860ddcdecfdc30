/*
 * Presents the end-user license agreement. The document is read once from the IEulaProvider when
 * the view model is built, and FileNotAvailable tells the view the provider returned null.
 */
namespace GarreNo.ViewModel
{
    using System.Windows.Documents;
    using GalaSoft.MvvmLight;
    using GarreNo.Interface;

    public class EulaViewModel : ViewModelBase
    {
        private FlowDocument _currentEulaDocument;

        private bool _fileNotAvailable;

        public FlowDocument CurrentEulaDocument
        {
            get
            {
                return _currentEulaDocument;
            }

            set
            {
                _ = Set("CurrentEulaDocument", ref _currentEulaDocument, value);
            }
        }

        public bool FileNotAvailable
        {
            get
            {
                return _fileNotAvailable;
            }

            set
            {
                _ = Set("FileNotAvailable", ref _fileNotAvailable, value);
            }
        }

        public EulaViewModel(IEulaProvider provider)
        {
            this.CurrentEulaDocument = provider.EulaFlowDocument;
            // Derived once, so later assignments to CurrentEulaDocument do not update it.
            this.FileNotAvailable = this.CurrentEulaDocument == null;
        }
    }
}
