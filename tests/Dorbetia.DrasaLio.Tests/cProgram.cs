using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Xunit;
using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.Services;
using Dorbetia.DrasaLio.UI.Core;
using Dorbetia.DrasaLio.UI.Core.ViewModel;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dorbetia.DrasaLio.Tests
{
	/// <summary>
	/// Starts the core as the WPF program does: a new container, the platform services, App,
	/// the app start, and the main view appearing. Only the device, the OS and the dialogs are
	/// doubles.
	/// </summary>
	internal sealed class cProgram : IDisposable
	{
		public readonly string Root = Path.Combine(Path.GetTempPath(), "drasalio-" + Guid.NewGuid().ToString("N"));
		public readonly cOperatingSystemDouble Os = new cOperatingSystemDouble();
		public readonly cDialogDouble Dialog = new cDialogDouble();
		public readonly cPenDouble Pen = new cPenDouble();
		public readonly List<IMvxViewModel> Shown = new List<IMvxViewModel>();
		public readonly string SmartPix;
		public cSettings Settings;

		public cProgram()
		{
			Os.LocalFolder = Path.Combine(Root, "local") + Path.DirectorySeparatorChar;
			Os.SaveFolder = Directory.CreateDirectory(Path.Combine(Root, "diary")).FullName;
			Os.TempFolder = Directory.CreateDirectory(Path.Combine(Root, "temp")).FullName + Path.DirectorySeparatorChar;
			SmartPix = Path.Combine(Directory.CreateDirectory(Path.Combine(Root, "SmartPix")).FullName, "Accu-Chek Smart Pix Software.exe");
			File.WriteAllText(SmartPix, "");
			Os.SelectedSmartPix = SmartPix;
			// The update check at start goes to a closed port on this machine unless a test serves one.
			Settings = new cSettings
			{
				SmartPixLocation = SmartPix, SmartPixDataLocation = Os.SaveFolder, UserLanguage = "en", DeleteTransferFilesEnabled = false,
				LoggingLevel = "Information", UpdateInfoURL = new Uri("http://127.0.0.1:9/DrasaLio.json"), IsSavedByUser = true, DNSName = "x"
			};
		}

		public T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

		public cMainViewModel Main => (cMainViewModel)Shown[0];

		public T Last<T>() where T : class, IMvxViewModel => (T)Shown.FindLast(x => x is T);

		public string PenDataXml => Path.Combine(Os.SaveFolder, "DrasaLioSaveData") + @"\PenData.xml";

		public string Log
		{
			get
			{
				using var loReader = new StreamReader(new FileStream(Path.Combine(Os.LocalFolder, "log.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
				return loReader.ReadToEnd();
			}
		}

		/// <summary>
		/// Stores Settings where the settings service keeps them, then starts the program.
		/// </summary>
		public cProgram Start()
		{
			Directory.CreateDirectory(Os.LocalFolder);
			File.WriteAllText(Path.Combine(Os.LocalFolder, "DrasaLioSettings.cfg"), JsonConvert.SerializeObject(Settings));

			MvxIoCProvider.Initialize();
			Mvx.IoCProvider.RegisterSingleton<IOperatingSystemService>(Os);
			Mvx.IoCProvider.RegisterSingleton<IDialogService>(Dialog);
			new App().Initialize();
			Mvx.IoCProvider.RegisterSingleton<IDrasaLio>(Pen);
			Resolve<IMvxNavigationService>().AfterNavigate += (poSender, poArgs) => Shown.Add(poArgs.ViewModel);
			Resolve<IMvxAppStart>().StartAsync().Wait();
			Main.ViewAppeared();
			return this;
		}

		public static void WaitFor(Func<bool> poCondition)
		{
			for (int liCount = 0; liCount < 300 && !poCondition(); liCount++)
			{
				Thread.Sleep(50);
			}
			Assert.True(poCondition(), "timed out");
		}

		/// <summary>
		/// Stops a running scheduler and waits out its last pass, so it cannot reach the next test.
		/// </summary>
		public void Dispose()
		{
			if (Shown.Count > 0 && Resolve<ISchedulerService>().Run)
			{
				Resolve<ISchedulerService>().StopService();
				Thread.Sleep(1200);
			}
		}
	}
}
