/*
 * Start-up view model whose LoadCommand asks the injected navigation service to open the monitor
 * page.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MileDex.Model;

namespace MileDex.ViewModel
{
	public class MainViewModel : ViewModelBase
	{
		private readonly INavigationService _navigationService;

		public MainViewModel(INavigationService navigationService)
		{
			_navigationService = navigationService;
			LoadCommand = new RelayCommand(Load);
		}

		public RelayCommand LoadCommand { get; }

		private void Load()
		{
			_navigationService.NavigateTo(NavigationConstants.Monitor);
		}
	}
}
