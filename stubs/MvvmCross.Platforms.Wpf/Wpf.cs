// Compile-level stand-in for MvvmCross.Platforms.Wpf 7.1 (and the presenter types of MvvmCross 7.1 it
// uses), which the registry here does not serve. It never runs: WPF does not run on Linux, and Windows
// builds use the real package.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Presenters;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace MvvmCross.Core
{
	public static class MvxSetupExtensions
	{
		/// <summary>
		/// This stub registers nothing; MvvmCross records the setup type here so that it can create
		/// it at start.
		/// </summary>
		public static void RegisterSetupType<TMvxSetup>(this object poPlatformApplication) where TMvxSetup : new()
		{
		}
	}
}

namespace MvvmCross.Platforms.Wpf.Core
{
	public abstract class MvxWpfSetup<TApplication> where TApplication : class, IMvxApplication, new()
	{
		protected virtual void InitializeFirstChance()
		{
		}

		protected virtual IMvxWpfViewPresenter CreateViewPresenter(ContentControl poRoot) => new MvxWpfViewPresenter(poRoot);
	}
}

namespace MvvmCross.Platforms.Wpf.Views
{
	public abstract class MvxApplication : Application
	{
		protected MvxApplication() => RegisterSetup();

		protected virtual void RegisterSetup()
		{
		}
	}

	public class MvxWindow : Window
	{
	}

	public class MvxWpfView : UserControl
	{
	}
}

namespace MvvmCross.Presenters.Attributes
{
	public interface IMvxPresentationAttribute
	{
	}

	public abstract class MvxBasePresentationAttribute : Attribute, IMvxPresentationAttribute
	{
	}
}

namespace MvvmCross.Presenters
{
	public interface IMvxOverridePresentationAttribute
	{
		MvxBasePresentationAttribute PresentationAttribute(MvxViewModelRequest poRequest);
	}

	public class MvxPresentationAttributeAction
	{
		public Func<Type, IMvxPresentationAttribute, MvxViewModelRequest, Task<bool>> ShowAction { get; set; }

		public Func<IMvxViewModel, IMvxPresentationAttribute, Task<bool>> CloseAction { get; set; }
	}

	public static class MvxPresentationAttributeDictionaryExtensions
	{
		public static void Register<TAttribute>(this IDictionary<Type, MvxPresentationAttributeAction> poDictionary,
			Func<Type, TAttribute, MvxViewModelRequest, Task<bool>> poShowAction,
			Func<IMvxViewModel, TAttribute, Task<bool>> poCloseAction) where TAttribute : class, IMvxPresentationAttribute
		{
			poDictionary[typeof(TAttribute)] = new MvxPresentationAttributeAction
			{
				ShowAction = (poType, poAttribute, poRequest) => poShowAction(poType, (TAttribute)poAttribute, poRequest),
				CloseAction = (poViewModel, poAttribute) => poCloseAction(poViewModel, (TAttribute)poAttribute)
			};
		}
	}
}

namespace MvvmCross.Platforms.Wpf.Presenters.Attributes
{
	public class MvxContentPresentationAttribute : MvxBasePresentationAttribute
	{
	}
}

namespace MvvmCross.Platforms.Wpf.Presenters
{
	public interface IMvxWpfViewPresenter : IMvxViewPresenter
	{
	}

	public interface IMvxWpfViewLoader
	{
		FrameworkElement CreateView(MvxViewModelRequest poRequest);
	}

	public class MvxWpfViewPresenter : IMvxWpfViewPresenter
	{
		private readonly ContentControl moRoot;

		public MvxWpfViewPresenter(ContentControl poRoot) => moRoot = poRoot;

		public IDictionary<Type, MvxPresentationAttributeAction> AttributeTypesToActionsDictionary { get; } = new Dictionary<Type, MvxPresentationAttributeAction>();

		protected IMvxWpfViewLoader WpfViewLoader => Mvx.IoCProvider.Resolve<IMvxWpfViewLoader>();

		/// <summary>
		/// Empty in this stub, so the dictionary stays empty; MvvmCross fills it with its default
		/// actions for window and content attributes.
		/// </summary>
		public virtual void RegisterAttributeTypes()
		{
		}

		/// <summary>
		/// This stub ignores presentation attributes and always puts the new view into the root
		/// control; MvvmCross looks up the action for the view's attribute.
		/// </summary>
		public virtual Task<bool> Show(MvxViewModelRequest poRequest)
			=> ShowContentView(WpfViewLoader.CreateView(poRequest), new MvxContentPresentationAttribute(), poRequest);

		protected virtual Task<bool> ShowContentView(FrameworkElement poElement, MvxContentPresentationAttribute poAttribute, MvxViewModelRequest poRequest)
		{
			moRoot.Content = poElement;
			return Task.FromResult(true);
		}

		protected virtual Task<bool> CloseWindow(IMvxViewModel poViewModel) => Task.FromResult(false);
	}
}
