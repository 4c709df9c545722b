using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.Services;
using static Dorbetia.DrasaLio.Models.Messages.cLoggingMessages;

namespace Dorbetia.DrasaLio.Tests
{
	/// <summary>
	/// Test double for the WPF cOperatingSystemService: folders under a test root, window calls
	/// counted, SmartPix starts recorded.
	/// </summary>
	internal class cOperatingSystemDouble : IOperatingSystemService
	{
		public string LocalFolder, SaveFolder, TempFolder, SelectedSmartPix;
		public int HideCount, ShowCount, MinimizeCount, ExitCount;
		public volatile string StartedFile;

		public string GetJALDETIA_PEN_SUBFOLDER_PATH() => "DrasaLioSaveData";
		public void HideApplication() => HideCount++;
		public void ExitApplication() => ExitCount++;
		public void ShowApplication() => ShowCount++;
		public string GetLocalFolderPath() => LocalFolder;
		public string GetLocalTempFolderPath() => TempFolder;
		public string GetVersion() => "1.2.3.0";
		public string SelectSmartPixExe(string ptDefaultFilePath) => SelectedSmartPix;
		public void MinimizeApplication() => MinimizeCount++;

		/// <summary>
		/// A valid SmartPix has its own diary folder, as its ini names one; everything else goes to
		/// the local folder.
		/// </summary>
		public string GetSavePathFromSPIni(string ptSmartPixPath) => CheckForValidSmartPixPath(ptSmartPixPath) ? SaveFolder : LocalFolder;

		public bool CheckForValidSmartPixPath(string ptPath)
			=> ptPath != null && ptPath.ToLower().EndsWith("accu-chek smart pix software.exe") && File.Exists(ptPath);

		public void StartSmartPix(string ptFilePath, string ptSmartPixPath) => StartedFile = ptFilePath;
	}

	/// <summary>
	/// Test double for the WPF cDialogService: records each dialog and answers as set.
	/// </summary>
	internal class cDialogDouble : IDialogService
	{
		public bool MessageAnswer = true, UpdateAnswer = true;
		public Tuple<bool, eInsulinUsageType> InsulinAnswer = Tuple.Create(true, eInsulinUsageType.Bolus);
		public readonly ConcurrentQueue<string> Messages = new ConcurrentQueue<string>();
		public readonly ConcurrentQueue<string> Updates = new ConcurrentQueue<string>();
		public volatile string InsulinDialog, Transfer;
		public Action OnInsulinDialog;

		public Task<bool> DisplayMessage(string ptTitle, string ptMessage, bool pbDisplayCancel)
		{
			Messages.Enqueue(ptTitle);
			return Task.FromResult(MessageAnswer);
		}

		public Task<bool> UpdateAvailable(string ptTitle, string ptMessage, bool pbDisplayCancel)
		{
			Updates.Enqueue(ptMessage + (pbDisplayCancel ? " (cancel)" : " (no cancel)"));
			return Task.FromResult(UpdateAnswer);
		}

		public Task<bool> TransferSuccessful(int piEntriesOnPen, int piEntriesTransfered)
		{
			Transfer = piEntriesOnPen + "/" + piEntriesTransfered;
			return Task.FromResult(true);
		}

		public Task<Tuple<bool, eInsulinUsageType>> GetInsulinTypeUsage(string ptSerialNumber, eInsulinUsageType peInsulinUsageType, int piEntriesOnPen, eStatusField pePenError)
		{
			OnInsulinDialog?.Invoke();
			InsulinDialog = $"{ptSerialNumber} {peInsulinUsageType} {piEntriesOnPen} {pePenError}";
			return Task.FromResult(InsulinAnswer);
		}
	}

	/// <summary>
	/// Test double for the pen device behind the native DrasaLio.dll: a pad, a pen and its log.
	/// </summary>
	internal class cPenDouble : IDrasaLio
	{
		public volatile bool PadConnected = true, PenConnected;
		public byte[] Data;

		public int ReadACR122ULogEntries(ref string ptDataStream)
		{
			if (Data == null)
			{
				return -1;
			}
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			ptDataStream = Encoding.GetEncoding(1252).GetString(Data);
			return Data.Length;
		}

		public int IsNFCPadConnected() => PadConnected ? 1 : 0;

		public int IsEchoPenConnected() => PenConnected ? 1 : 0;

		/// <summary>
		/// The pen's log as the device sends it: serial number, a skipped field, model and firmware,
		/// each with a length byte, then two spare bytes, the 24-bit record count behind one
		/// ignored byte, and 13-byte records, newest first, each of (age in seconds, dose in half
		/// units, status).
		/// </summary>
		public static byte[] Stream(string ptSerialNumber, params (int Age, byte Dose, int Status)[] paRecords)
		{
			var loStream = new MemoryStream();
			foreach (string ltField in new[] { ptSerialNumber, "", "Echo", "1.07" })
			{
				loStream.WriteByte((byte)ltField.Length);
				loStream.Write(Encoding.ASCII.GetBytes(ltField));
			}
			loStream.Write(new byte[] { 0, 0, 0, 0, 0, (byte)paRecords.Length });
			const int RTC = 0x10000;
			foreach (var loRecord in paRecords)
			{
				int liTimestamp = RTC - loRecord.Age;
				loStream.Write(new byte[] { 0, 1, 0, 0, 0, (byte)(liTimestamp >> 16), (byte)(liTimestamp >> 8), (byte)liTimestamp,
					loRecord.Dose, 0, 0, (byte)(loRecord.Status >> 8), (byte)loRecord.Status });
			}
			return loStream.ToArray();
		}
	}
}
