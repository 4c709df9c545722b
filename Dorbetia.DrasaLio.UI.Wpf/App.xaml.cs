using System.Windows;
using MvvmCross.Core;
using MvvmCross.Platforms.Wpf.Views;
using Dorbetia.DrasaLio.UI.Core;

namespace Dorbetia.DrasaLio.UI.Wpf
{
	/// <summary>
	/// The program's start: one instance only, then MvvmCross runs Setup and the core App.
	/// </summary>
	public partial class App : MvxApplication
	{
		protected override void RegisterSetup()
		{
			this.RegisterSetupType<Setup>();
		}

		protected override void OnStartup(StartupEventArgs poEventArgs)
		{
			// A second instance ends itself.
			if (!cSingleInstance.IsSingleInstance(cSingleInstance.GetAllDrasaLioProcesses()))
			{
				cSingleInstance.KillProcess();
			}
			base.OnStartup(poEventArgs);
		}
	}
}
