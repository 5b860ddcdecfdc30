/*
 * Shows notice text read once from the injected provider when the view model is built. OkCommand
 * and BackCommand both just ask the navigation service to go back.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MileDex.Model;

namespace MileDex.ViewModel
{
	public class NoticesViewModel : NavigableViewModel
	{
		private readonly INavigationService _navigationService;
		public string NoticeData { get; }
		
		public NoticesViewModel(INoticeProvider noticeProvider, INavigationService navigationService)
		{
			_navigationService = navigationService;
			// The text is fetched only here, so changes in the provider later on are not picked
			// up.
			NoticeData = noticeProvider.GetNotices();
			OkCommand = new RelayCommand(Ok);
			BackCommand = new RelayCommand(Back);		
		}

		public ICommand OkCommand { get; }
		public ICommand BackCommand { get; }

		private void Ok()
		{
			_navigationService.GoBack();
		}

		private void Back()
		{
			_navigationService.GoBack();
			
		}
	}
}
