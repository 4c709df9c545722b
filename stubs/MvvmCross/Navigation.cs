// Stand-in for MvvmCross 7.1 (navigation and presenters), which the registry here does not serve.
using System;
using System.Threading.Tasks;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation.EventArguments
{
	public interface IMvxNavigateEventArgs
	{
		IMvxViewModel ViewModel { get; }

		bool Cancel { get; set; }
	}

	public class MvxNavigateEventArgs : EventArgs, IMvxNavigateEventArgs
	{
		public MvxNavigateEventArgs(IMvxViewModel poViewModel) => ViewModel = poViewModel;

		public IMvxViewModel ViewModel { get; }

		public bool Cancel { get; set; }
	}
}

namespace MvvmCross.Presenters
{
	public interface IMvxViewPresenter
	{
		Task<bool> Show(MvxViewModelRequest poRequest);
	}
}

namespace MvvmCross.Navigation
{
	public interface IMvxNavigationService
	{
		event EventHandler<IMvxNavigateEventArgs> BeforeNavigate;

		event EventHandler<IMvxNavigateEventArgs> AfterNavigate;

		Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;
	}

	public class MvxNavigationService : IMvxNavigationService
	{
		public event EventHandler<IMvxNavigateEventArgs> BeforeNavigate;

		public event EventHandler<IMvxNavigateEventArgs> AfterNavigate;

		/// <summary>
		/// Builds the view model, lets BeforeNavigate cancel, initializes it and has the
		/// registered presenter show it.
		/// </summary>
		public async Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel
		{
			var loViewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel));
			var loEventArgs = new MvxNavigateEventArgs(loViewModel);
			BeforeNavigate?.Invoke(this, loEventArgs);
			if (loEventArgs.Cancel)
			{
				return false;
			}

			// This stub awaits Initialize before the view is shown; MvvmCross starts it without
			// waiting, so there the view can appear before it ends.
			await loViewModel.Initialize().ConfigureAwait(true);
			if (Mvx.IoCProvider.TryResolve(out IMvxViewPresenter loPresenter))
			{
				await loPresenter.Show(new MvxViewModelRequest(typeof(TViewModel), loViewModel)).ConfigureAwait(true);
			}

			AfterNavigate?.Invoke(this, loEventArgs);
			return true;
		}
	}
}
