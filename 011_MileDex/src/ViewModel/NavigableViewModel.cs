/*
 * Base for page view models: Dispose runs the MVVM Light Cleanup, and any navigation parameter
 * handed in is kept for subclasses.
 */
using System;
using GalaSoft.MvvmLight;

namespace MileDex.ViewModel
{
	public abstract class NavigableViewModel : ViewModelBase, IDisposable, INavigationAwareViewModel
	{
		protected object NavigationParameter;

		public void Dispose()
		{
			Cleanup();
		}

		public virtual void SetNavigationParameter(object parameter)
		{
			NavigationParameter = parameter;
		}
	}
}
