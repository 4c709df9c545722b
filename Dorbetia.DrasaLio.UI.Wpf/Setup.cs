using System.Windows.Controls;
using MvvmCross;
using MvvmCross.Platforms.Wpf.Core;
using MvvmCross.Platforms.Wpf.Presenters;
using Dorbetia.DrasaLio.Services;
using Dorbetia.DrasaLio.UI.Wpf.MVVMCross;
using Dorbetia.DrasaLio.UI.Wpf.Services;

namespace Dorbetia.DrasaLio.UI.Wpf
{
	/// <summary>
	/// MvvmCross setup of the WPF program: the platform services and the view presenter.
	/// </summary>
	public class Setup : MvxWpfSetup<Dorbetia.DrasaLio.UI.Core.App>
	{
		protected override IMvxWpfViewPresenter CreateViewPresenter(ContentControl poRoot)
		{
			return new cDrasaLioViewPresenter(poRoot);
		}

		/// <summary>
		/// Registers the platform services before the core App registers its own.
		/// </summary>
		protected override void InitializeFirstChance()
		{
			Mvx.IoCProvider.RegisterSingleton<IOperatingSystemService>(new cOperatingSystemService());
			Mvx.IoCProvider.RegisterSingleton<IDialogService>(new cDialogService());
			base.InitializeFirstChance();
		}
	}
}
