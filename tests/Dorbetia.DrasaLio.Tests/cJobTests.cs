/*
 * Runs each job end to end through cProgram, which builds the real core with doubles only for the
 * pen, the OS and the dialogs. Each test then checks the views that were shown, the scheduler
 * state, what the dialog double recorded, the files written and the log. Anything on
 * cProgram.Settings must be set before Start, because Start writes it to the file the settings
 * service reads. Readouts and update checks finish on other threads, so tests poll with
 * cProgram.WaitFor. Each cProgram sits in a using block so that Dispose stops a running scheduler
 * before the next test.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.Models.Messages;
using Dorbetia.DrasaLio.Services;
using Dorbetia.DrasaLio.Services.Implementation;
using Dorbetia.DrasaLio.UI.Core.Localization;
using Dorbetia.DrasaLio.UI.Core.ViewModel;
using MvvmCross.Plugin.Messenger;

namespace Dorbetia.DrasaLio.Tests
{
	/// <summary>
	/// One test a job of JOBS.md, each through the program as it starts.
	/// </summary>
	public class cJobTests
	{
		// The first record has a zero timestamp, so it is invalid and not dated.
		private static readonly byte[] PEN_LOG = cPenDouble.Stream("SN4711", (0x10000, 2, 0),
			(60, 9, 0), (3600, 4, (int)cLoggingMessages.eStatusField.ST_UNRECOVERABLE_ERR), (5400, 250, 0), (7200, 4, 0));

		/// <summary>
		/// With IsSavedByUser false the start must stay on the settings view without running the
		/// scheduler. The expected list holds the not-saved title twice: once from the start and
		/// once from the refused Status command.
		/// </summary>
		[Fact]
		public void J2_UnsavedSettingsLockTheSettingsView()
		{
			using var loProgram = new cProgram();
			loProgram.Settings.IsSavedByUser = false;
			loProgram.Start();

			Assert.Equal(eViews.Settings, loProgram.Main.CurrentView);
			Assert.False(loProgram.Resolve<ISchedulerService>().Run);
			loProgram.Main.StatusCommand.Execute(null);
			Assert.Equal(eViews.Settings, loProgram.Main.CurrentView);
			Assert.Equal(new[] { DrasaLioTranslation.UI_Settings_Not_Saved_Title, DrasaLioTranslation.UI_Settings_Not_Saved_Title }, loProgram.Dialog.Messages);
		}

		[Fact]
		public void J2_ValidSettingsShowStatusAndStartTheScheduler()
		{
			// Start returns the same cProgram, so it can be chained onto the constructor.
			using var loProgram = new cProgram().Start();

			Assert.Equal(eViews.Status, loProgram.Main.CurrentView);
			// Shown collects every view model from the navigation service's AfterNavigate, so its
			// last entry is the view the start ended on.
			Assert.IsType<cStatusViewModel>(loProgram.Shown.Last());
			Assert.True(loProgram.Resolve<ISchedulerService>().Run);
			Assert.Empty(loProgram.Dialog.Messages);
		}

		/// <summary>
		/// "missing" makes the stored SmartPix path invalid. ChooseSmartPixCommand takes
		/// Os.SelectedSmartPix, which the cProgram constructor pointed at an existing empty file,
		/// so Save can succeed and unlock the views.
		/// </summary>
		[Fact]
		public void J3_SavingValidSettingsWhileLockedFinishesSetup()
		{
			using var loProgram = new cProgram();
			loProgram.Settings.IsSavedByUser = false;
			loProgram.Settings.SmartPixLocation = "missing";
			loProgram.Start();
			var loSettings = loProgram.Last<cSettingsViewModel>();

			loSettings.ChooseSmartPixCommand.Execute(null);
			loSettings.SaveCommand.Execute(null);

			Assert.Equal(eViews.Status, loProgram.Main.CurrentView);
			Assert.True(loProgram.Resolve<ISchedulerService>().Run);
			// Going to Settings and then to About must work once setup is finished, unlike the
			// locked case in J2.
			loProgram.Main.SettingsCommand.Execute(null);
			loProgram.Main.AboutCommand.Execute(null);
			Assert.Equal(eViews.About, loProgram.Main.CurrentView);
		}

		[Fact]
		public void J4_PadAndPenChangesShowInTheStatusView()
		{
			using var loProgram = new cProgram();
			// Pen.Data is set but the pen stays unplugged, so only the pad is connected at start.
			loProgram.Pen.Data = cPenDouble.Stream("SN0004", (60, 9, 0));
			loProgram.Start();
			var loStatus = loProgram.Last<cStatusViewModel>();
			// Waits for the first show request to the OS double before checking the connection
			// flags.
			cProgram.WaitFor(() => loProgram.Os.ShowCount == 1);
			Assert.True(loStatus.PadConnected);
			Assert.False(loStatus.PenConnected);

			bool lbReadingShown = false;
			// Runs when the insulin dialog opens, recording whether the status view showed a
			// running readout with the pen connected at that moment.
			loProgram.Dialog.OnInsulinDialog = () => lbReadingShown = loStatus.IsPenReading && loStatus.PenConnected;
			loProgram.Pen.PenConnected = true;
			// The serial number appears only after the readout has finished, so the checks below
			// see the final state.
			cProgram.WaitFor(() => loStatus.PenSerialNumber == "SN0004");

			Assert.True(lbReadingShown);
			Assert.False(loStatus.IsPenReading);
			Assert.True(loStatus.PadConnected);
			// Connecting the pen raises a second show request.
			Assert.Equal(2, loProgram.Os.ShowCount);
		}

		[Fact]
		public void J5_PenIsReadAndHandedToSmartPix()
		{
			// The culture is cloned and given "." as time separator, so the Tm check further down
			// shows that times are written with ":" whatever the current culture is.
			CultureInfo loCulture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = (CultureInfo)loCulture.Clone();
			CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator = ".";
			using var loProgram = new cProgram();
			loProgram.Pen.PenConnected = true;
			loProgram.Pen.Data = PEN_LOG;
			loProgram.Start();
			var loScheduler = (cSchedulerService)loProgram.Resolve<ISchedulerService>();
			// LocalLastReadOut leaves DateTime.MinValue only when the readout pass ends, which
			// makes it the signal that export has finished.
			cProgram.WaitFor(() => loScheduler.LocalLastReadOut != DateTime.MinValue);

			// The dialog double records serial, insulin type, count of valid records and status
			// message. The type is NotSet because this fresh folder holds no stored type for the
			// pen, and 2 matches the two dated records asserted below.
			Assert.Equal("SN4711 NotSet 2 ST_UNRECOVERABLE_ERR", loProgram.Dialog.InsulinDialog);
			Assert.Equal("5/2", loProgram.Dialog.Transfer);
			Assert.Equal(loProgram.PenDataXml, loProgram.Os.StartedFile);
			string ltXml = File.ReadAllText(loProgram.PenDataXml);
			Assert.Equal(2, ltXml.Split("<BG ").Length - 1);
			Assert.Contains(@"Ins1=""4.5""", ltXml);
			Assert.Equal(3, Regex.Matches(ltXml, @"Tm=""\d\d:\d\d""").Count);
			// The CRC is checked by cutting its value out, hashing the XML again with CRC="" in
			// its place, and comparing the result with the value that was written.
			string ltCrc = ltXml.Split(@"CRC=""")[1].Split('"')[0];
			var loSmartPix = loProgram.Resolve<ISmartPixConnectionService>();
			Assert.Equal(loSmartPix.CalculateCRCValue(ltXml.Replace($@"CRC=""{ltCrc}""", @"CRC=""""")), ltCrc);

			string ltPenFile = Path.Combine(loProgram.Os.SaveFolder, "SN4711.enc");
			// The per-pen file in the save folder must not hold the serial number as readable
			// text.
			Assert.DoesNotContain("SN4711", File.ReadAllText(ltPenFile, Encoding.Latin1));
			var loStorage = loProgram.Resolve<IStorageService>();
			// The storage service must keep the last index, the type chosen in the dialog and a
			// readout date 30 to 90 seconds before now.
			Assert.Equal(5, loStorage.GetLastReadoutIndexForSerialNumber("SN4711", loProgram.SmartPix));
			Assert.Equal((int)eInsulinUsageType.Bolus, loStorage.GetLastInsulintype("SN4711", loProgram.SmartPix));
			Assert.InRange(loStorage.GetLastReadoutDateForSerialNumber("SN4711", loProgram.SmartPix), DateTime.Now.AddSeconds(-90), DateTime.Now.AddSeconds(-30));
			Assert.Contains("Valid data retrieved from Pen: 2", loProgram.Log);
			// Restores the culture that was cloned at the start of the test.
			CultureInfo.CurrentCulture = loCulture;
		}

		[Fact]
		public void J6_CancelledReadoutExportsNothingAndTheNextOneWorks()
		{
			using var loProgram = new cProgram();
			loProgram.Pen.PenConnected = true;
			loProgram.Pen.Data = PEN_LOG;
			// The first answer cancels the insulin dialog.
			loProgram.Dialog.InsulinAnswer = Tuple.Create(false, eInsulinUsageType.Basal);
			loProgram.Start();
			var loPenConnection = loProgram.Resolve<IPenConnectionService>();
			var loStatus = loProgram.Last<cStatusViewModel>();
			// Waits until the dialog has been shown, reading has stopped and the cancel flag is
			// cleared again, so the checks below do not run in the middle of a readout.
			cProgram.WaitFor(() => loProgram.Dialog.InsulinDialog != null && !loStatus.IsPenReading && !loPenConnection.CanceldTransferring);

			// A cancelled readout leaves no XML, starts no file, opens no transfer dialog and
			// shows no error.
			Assert.Null(loProgram.Os.StartedFile);
			Assert.False(File.Exists(loProgram.PenDataXml));
			Assert.Null(loProgram.Dialog.Transfer);
			Assert.Empty(loProgram.Dialog.Messages);

			// After a confirmed Basal answer the forced readout must export an Ins2 attribute,
			// where the Bolus export in J5 wrote Ins1.
			loProgram.Dialog.InsulinAnswer = Tuple.Create(true, eInsulinUsageType.Basal);
			loStatus.ForceReadoutCommand.Execute(null);
			cProgram.WaitFor(() => loProgram.Os.StartedFile != null);
			Assert.Contains(@"Ins2=", File.ReadAllText(loProgram.PenDataXml));
		}

		[Fact]
		public void J6_NoDataFromThePenShowsAnError()
		{
			// Pen.Data is never set, so the connected pen yields no data and the readout must end
			// in the reading error without opening the insulin dialog.
			using var loProgram = new cProgram();
			loProgram.Pen.PenConnected = true;
			loProgram.Start();

			cProgram.WaitFor(() => loProgram.Dialog.Messages.Contains(DrasaLioTranslation.UI_PenReadingError_Titel));
			Assert.Null(loProgram.Dialog.InsulinDialog);
			Assert.Null(loProgram.Os.StartedFile);
		}

		[Fact]
		public void J7_InvalidSmartPixPathInUseLocksSettings()
		{
			// Deleting the SmartPix file after start makes the stored path invalid while the
			// scheduler is running. Connecting the pen must then switch to settings, stop the
			// scheduler and show exactly one message.
			using var loProgram = new cProgram().Start();
			File.Delete(loProgram.SmartPix);
			loProgram.Pen.PenConnected = true;

			cProgram.WaitFor(() => loProgram.Main.CurrentView == eViews.Settings);
			Assert.False(loProgram.Resolve<ISchedulerService>().Run);
			Assert.Equal(DrasaLioTranslation.UI_SmartPix_InvalidPath_Titel, loProgram.Dialog.Messages.Single());
			// Settings stay locked, and the readout never reaches the insulin dialog.
			loProgram.Main.StatusCommand.Execute(null);
			Assert.Equal(eViews.Settings, loProgram.Main.CurrentView);
			Assert.Null(loProgram.Dialog.InsulinDialog);
		}

		[Fact]
		public void J8_J9_SettingsViewShowsChoosesAndSavesWithLanguage()
		{
			using var loProgram = new cProgram().Start();
			loProgram.Main.SettingsCommand.Execute(null);
			var loSettings = loProgram.Last<cSettingsViewModel>();
			Assert.Equal(loProgram.SmartPix, loSettings.Settings.SmartPixLocation);
			Assert.True(loSettings.IsSmartPixLocationValid);
			Assert.Equal("en-US", loSettings.UserLanguageForUI.LanguageName);
			// The language list must hold English first and Deutsch second, which is why index 1
			// is chosen below.
			Assert.Equal(new[] { "English", "Deutsch" }, loSettings.Languages.Select(x => x.DisplayName));
			bool lbTextsRefreshed = false;
			// lbTextsRefreshed ends up true only if the last property change on the shared
			// cLocalizedStrings instance was the translation itself.
			cLocalizedStrings.Instance.PropertyChanged += (poSender, poArgs) => lbTextsRefreshed = poArgs.PropertyName == nameof(cLocalizedStrings.DrasaLioTranslation);

			// No file exists at this path directly under Root, so the chosen location is invalid.
			// Save must still store it along with the language.
			loProgram.Os.SelectedSmartPix = Path.Combine(loProgram.Root, "Accu-Chek Smart Pix Software.exe");
			loSettings.ChooseSmartPixCommand.Execute(null);
			loSettings.UserLanguageForUI = loSettings.Languages[1];
			loSettings.SaveCommand.Execute(null);

			Assert.False(loSettings.IsSmartPixLocationValid);
			cSettings loStored = loProgram.Resolve<ISettingsService>().GetSettingsFromStorage();
			Assert.Equal(loProgram.Os.SelectedSmartPix, loStored.SmartPixLocation);
			// The short code "de" from the language list is stored as the culture name "de-DE".
			Assert.Equal("de-DE", loStored.UserLanguage);
			Assert.True(loStored.IsSavedByUser);
			Assert.True(lbTextsRefreshed);
			Assert.Equal("Speichern", DrasaLioTranslation.UI_Save);
		}

		[Fact]
		public void J8_SettingsDefaultsComeFromTheCodeOrTheDefaultFile()
		{
			using var loProgram = new cProgram().Start();
			var loSettingsService = loProgram.Resolve<ISettingsService>();
			// Removing the user settings file makes GetSettingsFromStorage fall back to defaults.
			File.Delete(Path.Combine(loProgram.Os.LocalFolder, "DrasaLioSettings.cfg"));
			string ltWorkingFolder = Directory.GetCurrentDirectory();
			try
			{
				// The default file is read relative to the current directory. Root has no such
				// file yet, so the first read gets the defaults built in code.
				Directory.SetCurrentDirectory(loProgram.Root);
				cSettings loDefaults = loSettingsService.GetSettingsFromStorage();
				Assert.False(loDefaults.IsSavedByUser);
				Assert.EndsWith(@"\Accu-Chek Smart Pix Software\Accu-Chek Smart Pix Software.exe", loDefaults.SmartPixLocation);
				Assert.True(loDefaults.DeleteTransferFilesEnabled);
				Assert.True(loDefaults.AllValuesSet());

				// The default file sets only two values. The test expects SmartPixDataLocation to
				// be filled from Os.LocalFolder so that AllValuesSet still holds.
				File.WriteAllText("DrasaLioDefaultSettings.cfg", @"{ ""SmartPixLocation"": ""C:\\SP\\Accu-Chek Smart Pix Software.exe"", ""UserLanguage"": ""de"" }");
				cSettings loFromFile = loSettingsService.GetSettingsFromStorage();
				Assert.Equal(@"C:\SP\Accu-Chek Smart Pix Software.exe", loFromFile.SmartPixLocation);
				Assert.Equal("de", loFromFile.UserLanguage);
				Assert.Equal(loProgram.Os.LocalFolder, loFromFile.SmartPixDataLocation);
				Assert.True(loFromFile.AllValuesSet());
			}
			finally
			{
				// The working directory is process-wide, so it is restored even when an assertion
				// fails.
				Directory.SetCurrentDirectory(ltWorkingFolder);
			}
		}

		[Fact]
		public void J9_StoredLanguageIsAppliedAtStart()
		{
			// English is applied first so that the German text cannot be left over from an earlier
			// test.
			new cLocalizationService().ApplyLanguage("en");
			using var loProgram = new cProgram();
			loProgram.Settings.UserLanguage = "de-DE";
			loProgram.Start();

			Assert.Equal("Speichern", DrasaLioTranslation.UI_Save);
			Assert.Equal("de-DE", DrasaLioTranslation.Culture.Name);
		}

		/// <summary>
		/// Serves the update info, and the update itself, on 127.0.0.1.
		/// </summary>
		private static HttpListener ServeUpdate(cProgram poProgram, string ptVersion, string ptType)
		{
			// A random port between 20000 and 60000 keeps each test's listener apart from closed
			// port 9, which cProgram uses as the default update address.
			int liPort = new Random().Next(20000, 60000);
			var loListener = new HttpListener();
			loListener.Prefixes.Add($"http://127.0.0.1:{liPort}/");
			loListener.Start();
			// The JSON's targetUrl points back to this same listener, so the update download is
			// served here as well.
			string ltJson = $@"[{{ ""data"": [{{ ""selector"": {{ ""version"": ""{ptVersion}"" }}, ""configuration"": {{ ""type"": ""{ptType}"",
				""messages"": {{ ""start-up"": {{ ""en"": ""New version"" }} }}, ""targetUrl"": ""http://127.0.0.1:{liPort}/DrasaLio.msi"" }} }}] }}]";
			Task.Run(() =>
			{
				while (loListener.IsListening)
				{
					var loContext = loListener.GetContext();
					// Any path ending in .msi gets the body "MSI". Every other request gets the
					// update info JSON.
					byte[] laBody = Encoding.UTF8.GetBytes(loContext.Request.Url.AbsolutePath.EndsWith(".msi") ? "MSI" : ltJson);
					loContext.Response.OutputStream.Write(laBody);
					loContext.Response.Close();
				}
			});
			// This only takes effect when called before Start, which writes Settings to the
			// settings file.
			poProgram.Settings.UpdateInfoURL = new Uri($"http://127.0.0.1:{liPort}/DrasaLio.json");
			return loListener;
		}

		[Fact]
		public void J10_OptionalUpdateAtStartIsInstalledOnRequest()
		{
			using var loProgram = new cProgram();
			// Version 1.2.3 matches the program version shown in J11, and the "warning" type makes
			// the update optional.
			using var loServer = ServeUpdate(loProgram, "1.2.3", "warning");
			loProgram.Start();

			// Installing is the dialog double's default answer. The update is saved as
			// DrasaLioUpdate.msi in the temp folder and the program exits before the scheduler
			// runs.
			cProgram.WaitFor(() => loProgram.Os.ExitCount == 1);
			Assert.Equal("New version (cancel)", loProgram.Dialog.Updates.Single());
			Assert.Equal("MSI", File.ReadAllText(Path.Combine(loProgram.Os.TempFolder, "DrasaLioUpdate.msi")));
			Assert.False(loProgram.Resolve<ISchedulerService>().Run);
		}

		[Fact]
		public void J10_OptionalUpdateDismissedIsLogged()
		{
			using var loProgram = new cProgram();
			using var loServer = ServeUpdate(loProgram, "1.2.3", "warning");
			// Declining an optional update must only log a reminder; the program keeps running.
			loProgram.Dialog.UpdateAnswer = false;
			loProgram.Start();

			cProgram.WaitFor(() => loProgram.Log.Contains(cLoggingMessages.LOGMSG_NEW_UPDATE_AVAILABLE_REMIND_LATER));
			Assert.Equal(0, loProgram.Os.ExitCount);
			Assert.True(loProgram.Resolve<ISchedulerService>().Run);
		}

		[Fact]
		public void J10_BlockingUpdateForARangeIsInstalledWithoutCancel()
		{
			using var loProgram = new cProgram();
			// The selector is a range, "1.0.0<=1.2.3", which covers the current version. The
			// "error" type makes the update blocking, so it is installed even though the answer is
			// no.
			using var loServer = ServeUpdate(loProgram, "1.0.0<=1.2.3", "error");
			loProgram.Dialog.UpdateAnswer = false;
			loProgram.Start();

			cProgram.WaitFor(() => loProgram.Os.ExitCount == 1);
			Assert.Equal("New version (no cancel)", loProgram.Dialog.Updates.Single());
			Assert.True(File.Exists(Path.Combine(loProgram.Os.TempFolder, "DrasaLioUpdate.msi")));
		}

		[Fact]
		public void J10_CheckFromSettingsSaysWhenThereIsNoUpdate()
		{
			using var loProgram = new cProgram();
			// Version 1.2.4 is not the current one, so the check at start must log that no update
			// exists and show nothing.
			using var loServer = ServeUpdate(loProgram, "1.2.4", "warning");
			loProgram.Start();
			cProgram.WaitFor(() => loProgram.Log.Contains(cLoggingMessages.LOGMSG_NO_UPDATE_AVAILABLE));
			Assert.Empty(loProgram.Dialog.Messages);

			loProgram.Main.SettingsCommand.Execute(null);
			loProgram.Last<cSettingsViewModel>().CheckForUpdatesCommand.Execute(null);

			// Only the check started from settings reports "no update" in a dialog, and it offers
			// no update.
			cProgram.WaitFor(() => loProgram.Dialog.Messages.Contains(DrasaLioTranslation.UI_NoUpdateAvailable_Titel));
			Assert.Empty(loProgram.Dialog.Updates);
		}

		[Fact]
		public void J11_AboutShowsTheVersion()
		{
			using var loProgram = new cProgram().Start();
			loProgram.Main.AboutCommand.Execute(null);

			Assert.Equal(eViews.About, loProgram.Main.CurrentView);
			Assert.Equal("Version 1.2.3.0", loProgram.Last<cAboutViewModel>().Version);
		}

		[Fact]
		public async Task J12_WindowCommands()
		{
			using var loProgram = new cProgram().Start();
			var loScheduler = loProgram.Resolve<ISchedulerService>();

			// Closing hides the window and minimizing minimizes it. Neither of them stops the
			// scheduler.
			loProgram.Main.CloseCommand.Execute(null);
			loProgram.Main.MinimizeApplicationCommand.Execute(null);
			Assert.Equal(1, loProgram.Os.HideCount);
			Assert.Equal(1, loProgram.Os.MinimizeCount);
			Assert.True(loScheduler.Run);

			// Exit asks first. A "no" keeps the scheduler running and does not exit, and a "yes"
			// stops it and exits once.
			loProgram.Dialog.MessageAnswer = false;
			await loProgram.Main.ExitCommand.ExecuteAsync();
			Assert.True(loScheduler.Run);
			Assert.Equal(0, loProgram.Os.ExitCount);

			loProgram.Dialog.MessageAnswer = true;
			await loProgram.Main.ExitCommand.ExecuteAsync();
			Assert.False(loScheduler.Run);
			Assert.Equal(1, loProgram.Os.ExitCount);
		}

		[Fact]
		public void J13_OldTransferFileIsDeletedAtStart()
		{
			using var loProgram = new cProgram();
			// With deletion enabled, a transfer file left over from an earlier run must be removed
			// during start.
			loProgram.Settings.DeleteTransferFilesEnabled = true;
			Directory.CreateDirectory(Path.GetDirectoryName(loProgram.PenDataXml));
			File.WriteAllText(loProgram.PenDataXml, "<IMPORT/>");
			loProgram.Start();

			Assert.False(File.Exists(loProgram.PenDataXml));
		}

		[Fact]
		public void J14_LogIsWrittenToTheLocalFolder()
		{
			using var loProgram = new cProgram().Start();
			// Stopping the scheduler writes the exit line, which the Log property can read while
			// the file is still open because it opens with FileShare.ReadWrite.
			loProgram.Resolve<ISchedulerService>().StopService();

			string ltLog = loProgram.Log;
			Assert.Contains(cLoggingMessages.LOGMSG_PLUGIN_START, ltLog);
			Assert.Contains("Version: 1.2.3.0", ltLog);
			Assert.Contains("DrasaLio Plugin Exit", ltLog);
		}

		[Fact]
		public void PublishedConnectionStateReachesTheStatusViewModel()
		{
			using var loProgram = new cProgram();
			// The pad starts unplugged, so both flags must come only from the published messages
			// below.
			loProgram.Pen.PadConnected = false;
			loProgram.Start();
			var loMessenger = loProgram.Resolve<IMvxMessenger>();
			loProgram.Main.AboutCommand.Execute(null);

			// A connection message must bring the program back from About to the status view.
			loMessenger.Publish(new cConnectionStateChangedMessage(this, true, "SN1", true));
			Assert.Equal(eViews.Status, loProgram.Main.CurrentView);
			loMessenger.Publish(new cConnectionStateChangedMessage(this, true, "SN2", true));
			Assert.Equal("SN2", loProgram.Last<cStatusViewModel>().PenSerialNumber);

			// The message without a serial number reports a disconnect, so both the pen flag and
			// the pad flag must be false afterwards.
			loMessenger.Publish(new cConnectionStateChangedMessage(this, false));
			Assert.False(loProgram.Last<cStatusViewModel>().PenConnected);
			Assert.False(loProgram.Last<cStatusViewModel>().PadConnected);
		}
	}
}
