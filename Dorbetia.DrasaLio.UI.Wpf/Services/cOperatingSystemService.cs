using Serilog;
using IniParser;
using Microsoft.WindowsAPICodePack.Dialogs;
using Dorbetia.DrasaLio.Services;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;

namespace Dorbetia.DrasaLio.UI.Wpf.Services
{
	/// <summary>
	/// This class implements all abstract and interface methods from the DrasaLioCore library, 
	/// which are connected to the Windows operating system.
	/// Furthermore, there are additional methods to retrieve paths and operating system information, 
	/// e.g. the AppData and temporary folder paths respectively. 
	/// A valid smart pix path is checked and read from the according INI file.
	/// The smart pix software is started via the application that has been selected by the user.
	/// </summary> 
	internal class cOperatingSystemService : IOperatingSystemService
	{
		#region Member variables		
		/// <summary>
		/// Variable used to check for a valid accu-chek executable.
		/// </summary>
		private const string ACCU_CHEK_NAME = "accu-chek smart pix software.exe";

		/// <summary>
		/// String variable for iterating over files with ".ini" file ending. 
		/// </summary>
		private const string INI_FILE_ENDING_PATTERN = "*.ini";

		/// <summary>
		/// Default path to the palist.xml within the Diary folder.
		/// </summary>
		private const string DEFAULT_PALIST_PATH = "\\Diaries\\palist.xml";

		/// <summary>
		/// The name of the palist.xml file
		/// </summary>
		private const string PALIST = "\\palist.xml";

		/// <summary>
		/// The name of the subfolder in which the log file and the exported files are written.
		/// </summary>
		private const string DRASALIO_SUBFOLDER_PATH = "DrasaLioSaveData";

		/// <summary>
		/// The GUID read from the palist.xml file.
		/// </summary>
		private string mtGuid = "";
		#endregion  


		#region Methods		
		/// <summary>
		/// This method provides the path to the DRASALIO_SUBFOLDER within the Smart pix path, 
		/// in which the log.txt file and the pdf etc. files are written into. 
		/// </summary>
		/// <returns>Returns the path to the DrasaLioSaveData.</returns>
		public string GetJALDETIA_PEN_SUBFOLDER_PATH()
		{
			return DRASALIO_SUBFOLDER_PATH;
		}


		/// <summary>
		/// This method is called if the tray icon exit button is pressed / the window is closed.
		/// The running Application is shut down and removed completely.
		/// </summary>
		public void ExitApplication()
		{
			// InvokeAsync queues the shutdown on the UI dispatcher, so this can be called from any
			// thread. It returns before the application has actually shut down.
			Application.Current.Dispatcher.InvokeAsync(() =>
			{
				Application.Current.Shutdown();
			});
		}


		/// <summary>
		/// This method is called if the tray icon minimize button is pressed / the window is minimized.
		/// The minimized Application window is hidden to the tray.
		/// </summary>
		public void HideApplication()
		{
			Application.Current.MainWindow?.Hide();
		}


		/// <summary>
		/// This method is called if the show button is pressed.
		/// If the window was minimized to tray, the window is restored and shown.
		/// </summary>
		public void ShowApplication()
		{
			// Window calls must run on the UI thread, so they are marshalled through the
			// dispatcher and run asynchronously.
			Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
			{
				Application.Current.MainWindow?.Show();
				// Show alone leaves a minimized window minimized. Resetting WindowState to Normal
				// restores it.
				Application.Current.MainWindow.WindowState = WindowState.Normal;
			}));
		}


		/// <summary>
		/// This methods provided an absolute path for the local AppData path and the fixed DRASALIO_SUBFOLDER.
		/// </summary>
		/// <returns>Returns the path to the AppData subfolder.</returns>
		public string GetLocalFolderPath()
		{
			// The result ends with a separator. StartSmartPix compares it ordinally with the
			// result of GetSavePathFromSPIni, so the exact form of this string matters.
			return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), DRASALIO_SUBFOLDER_PATH + "\\");
		}
		
		
		/// <summary>
		/// This method provides the assembly version of the Assembly where GetType() is called from.
		/// </summary>
		/// <returns>Returns the Version of the Assembly.</returns>
		public String GetVersion()
		{
			return GetType().Assembly.GetName().Version?.ToString();
		}


		/// <summary>
		/// This method opens a folder picker, starting at the given default path, 
		/// to search for the smart pix executable. If the selected folder contains 
		/// the smart pix executable, its path is returned, otherwise the selected folder path.
		/// </summary>
		/// <returns>Returns the smart pix executable file path, the selected folder path or null if the dialog was cancelled.</returns>
		public String SelectSmartPixExe(string ptDefaultPath)
		{	
			using var ltNativeDialog = new CommonOpenFileDialog();
			ltNativeDialog.IsFolderPicker = true;
			ltNativeDialog.InitialDirectory = ptDefaultPath;

			if (ltNativeDialog.ShowDialog() == CommonFileDialogResult.Ok)
			{ 
				// The name match is case-sensitive and runs on the full path. If no file matches,
				// the folder path is returned, and CheckForValidSmartPixPath rejects it because it
				// does not end with the executable name.
				var ltSmartPixFiles = Directory.GetFiles(ltNativeDialog.FileName, "*.exe").Where(ltFileName => 
					ltFileName.Contains(@"Accu-Chek Smart Pix Software.exe"));

				if (ltSmartPixFiles.Any())
				{
					return ltSmartPixFiles.FirstOrDefault();
				}
				else
					return ltNativeDialog.FileName;
			}
			return null;
		}


		/// <summary>
		/// This method reads the smart pix ini file and extracts the save path from it 
		/// by means of ini-parser, which is available via NuGet Manager.
		/// It additionally checks if the provided save path is absolute or relative: If 
		/// the path is absolute, hence, it is valid (starts with '\\', '//' or drive letters), the path is taken.
		/// In case of an relative file path, the local AppData path is taken as the save path.
		/// </summary>
		/// <returns>Returns the smart pix save data path.</returns>
		public String GetSavePathFromSPIni(string ptSmartPixExePath)
		{
			if (File.Exists(ptSmartPixExePath))
			{
				// The INI is looked for in the executable's folder. When several *.ini files
				// exist, only the first one returned is read.
				var ltPathToIni = new DirectoryInfo(ptSmartPixExePath).Parent.FullName;
				var ltFilePaths = Directory.GetFiles(ltPathToIni, INI_FILE_ENDING_PATTERN);
				if (ltFilePaths.Length > 0)
				{
					try
					{
						var ltParser = new FileIniDataParser();
						var ltIni = ltParser.ReadFile(ltFilePaths[0]);
						var ltDiaryFolder = ltIni["General"]["DiaryFolder"];
						// Accepts values starting with '/', with "\\" for a network share, or with
						// a drive letter and colon. For example, "D:\Diaries" is kept, while
						// "Diaries" or a missing DiaryFolder key falls back to the AppData folder.
						var ltRegex = new Regex(@"^([//]|[\\][\\]|[a-zA-Z][:])");
						if (ltDiaryFolder != null && ltRegex.IsMatch(ltDiaryFolder))
						{
							return ltDiaryFolder;
						}
						return GetLocalFolderPath();

					}
					catch (IOException)
					{
						throw;
					}
				}
			}
			// Used when the executable or an INI file is missing, as well as for relative folders.
			return GetLocalFolderPath();
		}


		/// <summary>
		/// This bool method is able to check if the commonly chosen smart pix path is correct 
		/// by checking the file name ("accu-chek smart pix software.exe"),
		/// thus, if it ends with "accu-chek smart pix software.exe" and
		/// if the file exists.
		/// </summary>
		/// <param name="ptPath">The path to the smart pix executable.</param>
		/// <returns>Returns true if the SmartPix path to the exe is correctly set.</returns>
		public bool CheckForValidSmartPixPath(string ptPath)
		{
			// Lowercasing makes the name check case-insensitive. The path must be non-blank, end
			// with the name and exist.
			if (!string.IsNullOrWhiteSpace(ptPath) &&
				ptPath.ToLower().EndsWith(ACCU_CHEK_NAME) &&
				File.Exists(ptPath))
			{
				return true;
			}
			return false;
		}


		/// <summary>
		/// This method is called if the tray icon minimize button is pressed / the window is minimized.
		/// The Application window is minimized.
		/// </summary>
		public void MinimizeApplication()
		{
			Application.Current.MainWindow.WindowState = WindowState.Minimized;
		}


		/// <summary>
		/// This method enacts the smart pix software with the special import command, which imports
		/// a chosen file directly into the smart pix program. To permit this, the file needs to be signed
		/// with an hmac sha256 signature. The key is formed from a fixed prefix and the patient GUID,
		/// which is read from the palist.xml within the smart pix save path (or the default diary folder).
		/// The calculated HMAC of the file is passed to the smart pix call.
		/// </summary>
		public void StartSmartPix(string ptFilePath, string ptSmartPixPath)
		{
			try
			{
				var ltStartInfo = new ProcessStartInfo(ptSmartPixPath);
				var ltHash = "";
				var ltSavePath = GetSavePathFromSPIni(ptSmartPixPath);
				
				// An ordinal match means the INI gave no absolute folder. In that case palist.xml
				// is taken from the Diaries folder beside the executable.
				if (GetLocalFolderPath().Equals(ltSavePath, System.StringComparison.Ordinal))
				{
					var ltPalistFile = new DirectoryInfo(ptSmartPixPath).Parent.FullName + DEFAULT_PALIST_PATH;
					mtGuid = GetACSPGUID(ltPalistFile);
				}
				else
				{
					// PALIST supplies the leading separator before the file name.
					mtGuid = GetACSPGUID(ltSavePath + PALIST);
				}

				// GetACSPGUID strips braces from the stored value, so they appear exactly once
				// here. A null GUID leaves the braces empty.
				var ltHmacComputedText = "HMAC_KEY_PREFIX_PLACEHOLDER{" + mtGuid + "}";
				
				// The Base64 round trip returns the same bytes, so the key is the UTF-8 encoding
				// of the text above.
				using (HMACSHA256 ltHmac256 = new HMACSHA256(Convert.FromBase64String(Convert.ToBase64String(Encoding.UTF8.GetBytes(ltHmacComputedText)))))
				{
					// FileMode.Open throws if the file is missing. The stream is closed before the
					// program starts, so the file is not held open during the import.
					using (FileStream ltFileStream = (new FileStream(ptFilePath, FileMode.Open)))
					{
						// The MAC covers the full file bytes as they are now. The file must not
						// change between this point and the import.
						ltHash = ByteArrayToString(ltHmac256.ComputeHash(ltFileStream));
					}
				}

				// On .NET Core this defaults to false. True launches the executable through the
				// shell.
				ltStartInfo.UseShellExecute = true;
				// The path is quoted so spaces survive. The MAC is 64 hex characters, from 32
				// bytes at two characters each.
				ltStartInfo.Arguments = "import -filepath \"" + ptFilePath + "\" -filemac " + ltHash;
				Process.Start(ltStartInfo);
			}
			catch (InvalidOperationException)
			{
				throw;
			}
		}


		/// <summary>
		/// This method converts a given byte array into a string for further comparisons of the calculated HMAC.
		/// </summary>
		/// <param name="paArray">The HMAC byte values.</param>
		/// <returns>Returns the lowercase hexadecimal string of the byte array.</returns>
		public static string ByteArrayToString(byte[] paArray)
		{
			// Two characters per byte. For example, {0x0A, 0xFF} becomes "0aff".
			StringBuilder ltHex = new StringBuilder(paArray.Length * 2);
			foreach (var ltByteValue in paArray)
			{
				ltHex.AppendFormat("{0:x2}", ltByteValue);
			}

			return ltHex.ToString();
		}


		/// <summary>
		/// This method extracts the ACSP-GUID from  palist.xml file in which the GUIDs are stored for different patients.
		/// </summary>
		/// <param name="ptPalistFile">The palist.xml file within the ACSP software.</param>
		/// <returns>Returns the extracted GUID.</returns>
		private string GetACSPGUID(string ptPalistFile)
		{
			if (File.Exists(ptPalistFile))
			{
				try
				{
					using XmlTextReader ltXmlReader = new XmlTextReader(ptPalistFile);
					// Stops the reader from fetching external resources, such as DTDs, that the
					// file refers to.
					ltXmlReader.XmlResolver = null;
					while (ltXmlReader.Read())
					{
						// Only the first PATIENTS element that carries a Guid attribute is used.
						if (ltXmlReader.NodeType == XmlNodeType.Element && ltXmlReader.Name == "PATIENTS")
						{
							while (ltXmlReader.MoveToNextAttribute()) 
								if (ltXmlReader.Name == "Guid")
								{
									// This also overwrites the mtGuid field. Braces and quotes are
									// removed, so "{12-ab}" becomes "12-ab".
									mtGuid = ltXmlReader.Value;
									mtGuid = mtGuid.Replace("{", "");
									mtGuid = mtGuid.Replace("}", "");
									mtGuid = mtGuid.Replace("\"", "");
									mtGuid = mtGuid.Replace("'", "");
									return mtGuid;
								}
						}
					}
				}
				catch (System.IO.IOException)
				{
					throw;
				}
			}
			// Null when the file is missing or no Guid attribute is found.
			return null;
		}


		/// <returns>Returns the path to the temporary file folder from the OS.</returns>
		public string GetLocalTempFolderPath() 
		{ 
			return Path.GetTempPath();
		}

		#endregion
	}
}
