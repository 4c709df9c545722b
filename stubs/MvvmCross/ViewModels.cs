// Stand-in for MvvmCross 7.1 (application, view models, commands, app start), which the registry here does not serve.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
	public interface IMvxViewModel : INotifyPropertyChanged
	{
		Task Initialize();

		void ViewAppeared();

		void ViewDisappeared();
	}

	public abstract class MvxViewModel : IMvxViewModel
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual Task Initialize() => Task.CompletedTask;

		public virtual void ViewAppeared()
		{
		}

		public virtual void ViewDisappeared()
		{
		}

		protected bool SetProperty<T>(ref T poStorage, T poValue, [CallerMemberName] string ptPropertyName = "")
		{
			if (EqualityComparer<T>.Default.Equals(poStorage, poValue))
			{
				return false;
			}
			poStorage = poValue;
			RaisePropertyChanged(ptPropertyName);
			return true;
		}

		/// <summary>
		/// This stub raises the event on the caller's thread; MvvmCross by default raises it on the
		/// UI thread.
		/// </summary>
		public void RaisePropertyChanged([CallerMemberName] string ptPropertyName = "")
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(ptPropertyName));
	}

	/// <summary>
	/// What a view presenter is asked to show.
	/// </summary>
	public class MvxViewModelRequest
	{
		public MvxViewModelRequest(Type poViewModelType, IMvxViewModel poViewModelInstance)
		{
			ViewModelType = poViewModelType;
			ViewModelInstance = poViewModelInstance;
		}

		public Type ViewModelType { get; }

		public IMvxViewModel ViewModelInstance { get; }
	}

	public interface IMvxAppStart
	{
		Task StartAsync();
	}

	public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
	{
		public Task StartAsync() => Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<TViewModel>();
	}

	public interface IMvxApplication
	{
		void Initialize();
	}

	public abstract class MvxApplication : IMvxApplication
	{
		public virtual void Initialize()
		{
		}

		/// <summary>
		/// The concrete classes of the assembly that have a public constructor.
		/// </summary>
		protected IEnumerable<Type> CreatableTypes(Assembly poAssembly)
			=> poAssembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.GetConstructors().Length > 0);

		protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
			=> Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
	}
}

namespace MvvmCross.Commands
{
	public class MvxCommand : ICommand
	{
		private readonly Action moExecute;

		public MvxCommand(Action poExecute) => moExecute = poExecute;

		/// <summary>
		/// This stub drops all handlers and always allows running; MvvmCross's MvxCommand can take
		/// a canExecute function and raise this event.
		/// </summary>
		public event EventHandler CanExecuteChanged { add { } remove { } }

		public bool CanExecute(object poParameter) => true;

		public void Execute(object poParameter = null) => moExecute();
	}

	public class MvxAsyncCommand : ICommand
	{
		private readonly Func<Task> moExecute;

		public MvxAsyncCommand(Func<Task> poExecute) => moExecute = poExecute;

		public event EventHandler CanExecuteChanged { add { } remove { } }

		public bool CanExecute(object poParameter) => true;

		public async void Execute(object poParameter) => await ExecuteAsync().ConfigureAwait(true);

		public Task ExecuteAsync() => moExecute();
	}
}
