namespace Dorbetia.DrasaLio.Models.Messages
{
	/// <summary>
	/// Holds the log texts and the pen status texts; abstract only so it cannot be instantiated.
	/// </summary>
	public abstract class cLoggingMessages
	{
		/// <summary>
		/// Bit flags from the pen status; several may be set at once.
		/// </summary>
		public enum eStatusField
		{
			/// <summary>Status OK, no flag is set.</summary>
			ST_OK = 0,
			/// <summary>A bit mask field to indicate a warning, if the pen is used for more than 4 years.</summary>
			ST_WARNING_EOL = 0x00000001,
			/// <summary>A bit mask field indicating a recoverable sensor error, but lost dose.</summary>
			ST_SENSOR_ERR = 0x00000002,
			/// <summary>A bit mask field indicating that the dose, that was in progress, was interrupted for 15 minutes.</summary>
			ST_INTERRUPTED_DOSE = 0x00000004,
			/// <summary>
			/// A bit mask field indicating a recoverable sensor error.
			/// The pen may be able to register the next dose. The dose is lost.
			/// </summary>
			ST_RECOVERABLE_ERR = 0x00000008,
			/// <summary>
			/// A bit mask field indicating an un-recoverable error. The dose memory is defective and will not register further injections.
			/// </summary>
			ST_UNRECOVERABLE_ERR = 0x00000010,
			/// <summary>A bit mask field indicating that a dose was injected that was bigger than the pen would display (more than 60u). The dose is lost.</summary>
			ST_BIG_DOSE = 0x00000020,
			/// <summary>A bit mask field indicating that the dose memory contains corrupted (CRC) data.</summary>
			ST_CRC_CORRUPTED = 0x00000100,
			/// <summary>A bit mask field indicating the battery is depleted (the low battery flag is active) or the pen has been in use for more than 5 years.</summary>
			ST_EXP_END_OF_LIFE = 0x00000200,
			/// <summary>A bit mask field indicating that a dose is in progress. This value is used in the display so that refreshing the display can revert to displaying the dose in progress. This flag is not used in the KEEP PEN OUT memory.</summary>
			ST_DOSE_IN_PROGRESS = 0x00000400,
		}

		/// <summary>
		/// Gets the status message.
		/// </summary>
		/// <param name="piStatus">status as int.</param>
		/// <returns>Message as string.</returns>
		public static string GetStatusMessage(int piStatus)
		{
			string tMessage = "";
			// Matches exact values only, so a status with more than one flag set, such as
			// 0x00000003, falls to ST_DEFAULT_ERR rather than to either flag's text.
			switch (piStatus)
			{
				case (int)eStatusField.ST_OK:
					tMessage = cLoggingMessages.ST_OK;
					break;
				case (int)eStatusField.ST_EXP_END_OF_LIFE:
					tMessage = cLoggingMessages.ST_EXP_END_OF_LIFE;
					break;
				case (int)eStatusField.ST_UNRECOVERABLE_ERR:
					tMessage = cLoggingMessages.ST_UNRECOVERABLE_ERR;
					break;
				case (int)eStatusField.ST_DOSE_IN_PROGRESS:
					tMessage = cLoggingMessages.ST_DOSE_IN_PROGRESS;
					break;
				case (int)eStatusField.ST_BIG_DOSE:
					tMessage = cLoggingMessages.ST_BIG_DOSE;
					break;
				case (int)eStatusField.ST_WARNING_EOL:
					tMessage = cLoggingMessages.ST_WARNING_EOL;
					break;
				case (int)eStatusField.ST_INTERRUPTED_DOSE:
					tMessage = cLoggingMessages.ST_INTERRUPTED_DOSE;
					break;
				case (int)eStatusField.ST_SENSOR_ERR:
				// Sensor, recoverable and CRC errors share one text; the three constants hold the
				// same wording.
				case (int)eStatusField.ST_RECOVERABLE_ERR:
				case (int)eStatusField.ST_CRC_CORRUPTED:
					tMessage = cLoggingMessages.ST_RECOVERABLE_ERR;
					break;
				default:
					tMessage = cLoggingMessages.ST_DEFAULT_ERR;
					break;
			}
			return tMessage;
		}

		// Common string
		public const string LOGMSG_DRASALIO_VERSION = "Version: ";
		public const string LOGMSG_PLUGIN_START = "DrasaLio Plugin Start";
		/// <summary>
		/// The trailing blank lines separate one plugin run from the next in the log.
		/// </summary>
		public const string LOGMSG_PLUGIN_EXIT = "DrasaLio Plugin Exit\n\n";

		/// <summary>
		/// Word displayed when pen connection state is changed to connected.
		/// </summary>
		public const string LOGMSG_PEN_CONNECTED = "Pen connected";

		/// <summary>
		/// Word displayed when the pen connections state is changed to unconnected.
		/// </summary>
		public const string LOGMSG_PEN_DISCONNECTED = "Pen disconnected SN: ";

		/// <summary>
		/// Word displayed when pad connection state is changed to connected.
		/// </summary>
		public const string LOGMSG_PAD_CONNECTED = "Pad connected";

		/// <summary>
		/// Word displayed when the pad connections state is changed to unconnected.
		/// </summary>
		public const string LOGMSG_PAD_DISCONNECTED = "Pad disconnected";

		/// <summary>
		/// Word displayed when settings have changed to default.
		/// </summary>
		public const string LOGMSG_SETTINGS_CHANGED_DEFAULT = "User-Settings changed to default";

		/// <summary>
		/// Word displayed when settings are set to differnet user values.
		/// </summary>
		public const string LOGMSG_SETTINGS_CHANGED_NEW = "User-Settings changed to: ";

		/// <summary>
		/// Word displayed when inserting new snapshot into settings.
		/// </summary>
		public const string LOGMSG_SETTINGS_CHANGED = "New User-Settings saved";

		/// <summary>
		/// String for ReadoutSummary (Logging).
		/// Displays total amount of data in pen.
		/// </summary>
		public const string LOGMSG_TOTAL_DATA_ON_PEN = "Total amount of data saved on Pen: ";

		/// <summary>
		/// String for ReadoutSummary (Logging).
		/// Displays retrieved data from pen.
		/// </summary>
		public const string LOGMSG_RETRIEVED_TOTAL_DATA = "Total data retrieved from Pen: ";

		/// <summary>
		/// String for ReadoutSummary (Logging).
		/// Displays valid data retrieved from pen.
		/// </summary>
		public const string LOGMSG_RETRIEVED_VALID_DATA = "Valid data retrieved from Pen: ";

		/// <summary>
		/// String for ReadoutSummary (Logging).
		/// Displays invalid data retrieved from pen.
		/// </summary>
		public const string LOGMSG_RETRIEVED_INVALID_DATA = "Invalid data retrieved from Pen: ";

		/// <summary>
		/// String for ReadoutSummary (Logging).
		/// Displays total amount of data transfered.
		/// </summary>
		public const string LOGMSG_EXPORTED_TOTAL_DATA = "Total data exported to SmartPix: ";

		/// <summary>
		/// String for ReadoutSummary (Logging).
		/// Displays valid data transfered.
		/// </summary>
		public const string LOGMSG_EXPORTED_VALID_DATA = "Valid data exported to SmartPix: ";

		/// <summary>
		/// String for ReadoutSummary (Logging).
		/// Displays invalid data transfered.
		/// </summary>
		public const string LOGMSG_EXPORTED_INVALID_DATA = "Invalid data exported to SmartPix: ";

		/// <summary>
		/// String for ReadoutSummary (Logging).
		/// Displays the serial number of the pen that is read out.
		/// </summary>
		public const string LOGMSG_READOUT_PEN_DATA = "Readout Pen data with SN: ";

		/// <summary>
		/// String for smartpix path Logging.
		/// </summary>
		public const string LOGMSG_SMARTPIX_INSTALL_PATH = "Installation Path: ";

		/// <summary>
		/// String for checked for updates, current software version is still up to date.
		/// </summary>
		public const string LOGMSG_NO_UPDATE_AVAILABLE = "Software checked for updates: Up to date";

		/// <summary>
		/// String for checked for updates, new update is available, and the user reminded me later.
		/// </summary>
		public const string LOGMSG_NEW_UPDATE_AVAILABLE_REMIND_LATER = "Software checked for updates: Found newer version, dismissed update";

		/// <summary>
		/// String for checked for updates, new update is available, and the user started to install.
		/// </summary>
		public const string LOGMSG_NEW_UPDATE_AVAILABLE_AND_INSTALLED = "Software checked for updates: Found newer version, and update started";

		/// <summary>
		/// String if the update location is not valid.
		/// </summary>
		public const string LOGMSG_INVALID_UPDATE_URL = "No valid update URL is set";

		/// <summary>
		/// String if the update version is lower than the actual version.
		/// </summary>
		public const string LOGMSG_INVALID_UPDATE_VERSION = "The update version is lower than the actual version";

		/// <summary>
		/// String if the update was invalid.
		/// </summary>
		public const string LOGMSG_UPDATE_ERROR = "While updating an unexpected error occures.";

		/// <summary>
		/// String for default file not present, no settings available.
		/// </summary>
		public const string LOGMSG_DEFAULT_FILE_NOT_PRESENT = "Default Settings FILE not present, using Defaults from Code ";

		// Pen States
		public const string ST_OK = "Status OK.";
		/// <summary>
		/// The two literals are joined at compile time into one sentence.
		/// </summary>
		public const string ST_EXP_END_OF_LIFE = "The battery is depleted or the pen has been used for more than 5 years. " +
												"The dose memory will not register further injections";
		public const string ST_UNRECOVERABLE_ERR = "The dose memory is defective and will not register further injections";
		public const string ST_DOSE_IN_PROGRESS = "A dose has been selected or an injection has been initiated, data transfer is not possible";
		public const string ST_BIG_DOSE = "The injected dose was bigger than the pens display were able to show";
		public const string ST_WARNING_EOL = "The battery is running low, and the dose memory is approaching end of life";
		public const string ST_INTERRUPTED_DOSE = "The injected dose was not registered in the dose log. The injection was initiated but not finished after 15 minutes";

		/// <summary>
		/// Not returned by GetStatusMessage, which maps these flags to ST_RECOVERABLE_ERR.
		/// </summary>
		public const string ST_SENSOR_ERR = "The injected dose was not registered in the dose log";
		public const string ST_RECOVERABLE_ERR = "The injected dose was not registered in the dose log";
		public const string ST_CRC_CORRUPTED = "The injected dose was not registered in the dose log";
		public const string ST_DEFAULT_ERR = "An unknown Error occured";

		/// <summary>
		/// String for ACSPIX filename Logging.
		/// </summary>
		public const string ACSPIX_FILENAME = @"\PenData.xml";

		/// <summary>
		/// String for the SmartPix save data folder.
		/// </summary>
		public const string SMARTPIX_ABSOLUT_FOLDER = @"DrasaLioSaveData";
	}
}
