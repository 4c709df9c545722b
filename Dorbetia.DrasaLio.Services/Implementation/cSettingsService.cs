/*
 * Supplies the application settings, reading them from the storage service on every
 * GetSettingsFromStorage call. When no stored data exists, it falls back to a default config file
 * in the working directory and then to built-in defaults. Settings read from JSON that lack values
 * are completed by FillValues, taking the user language from the current culture when that
 * language is supported. SaveSettingsToStorage serializes the settings, saves them locally and
 * raises SettingsSaved with the success flag.
 */
using System;
using System.Globalization;
using System.IO;
using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.Models.Messages;

namespace Dorbetia.DrasaLio.Services.Implementation
{
    public class cSettingsService : ISettingsService
    {
        private IStorageService moStorageService;
        private IOperatingSystemService moOperatingSystemService;
        private ILoggingService moLoggingService;
        private ILocalizationService moLocalizationService;

        private const string SETTINGS_FILE_NAME = "DrasaLioSettings";
        private const string SETTINGS_FILE_TYPE = ".cfg";
        private const string DEFAULT_SMART_PIX_DATA_LOCATION = @"\\nas-01.example\shared-data\";
        /// <summary>
        /// Built from the current user's Documents folder when the instance is created.
        /// </summary>
        private string DEFAULT_SMART_PIX_LOCATION = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\Accu-Chek Smart Pix Software\Accu-Chek Smart Pix Software.exe";
        private const string URISTRING = @"https://drasalio-plugin.updates.example/bucket/version/DrasaLio.json";
        private const string DEFAULT_LOGGING_LEVEL = "Information";
        private const string DEFAULT_LANGUAGE = "en";
        private const string DEFAULT_DNSNAME = "TkNZzSQuRzB3035cXd5YhB2M+JCFVFCKde5uJD9oOd0=";
        private const string DEFAULT_DRASALIO_SETTINGS_FILE = "DrasaLioDefaultSettings.cfg";
        private const bool DEFAULT_DELETE_TRANSFER_FILES_ENABLED = true;
        private Uri UPDATE_INFO_URL = new Uri(URISTRING);

        public cSettingsService(IStorageService poStorageService, IOperatingSystemService poOperatingSystemService, ILoggingService poLoggingService, ILocalizationService poLocalizationService)
        {
            moStorageService = poStorageService;
            moOperatingSystemService = poOperatingSystemService;
            moLoggingService = poLoggingService;
            moLocalizationService = poLocalizationService;
        }

        /// <summary>
        /// Sources in order: stored JSON, then the default config file, then built-in defaults;
        /// nothing is cached, so each call reads storage again.
        /// </summary>
        public cSettings GetSettingsFromStorage()
        {
            string settingsJson = moStorageService.ReadJsonDataFromLocalPC(SETTINGS_FILE_NAME, SETTINGS_FILE_TYPE, DEFAULT_SMART_PIX_LOCATION);

            if (string.IsNullOrWhiteSpace(settingsJson))
            {
                // Reached when the stored data is missing, empty or whitespace only.
                settingsJson = ReadDefaultConfigFileIgnoreExceptions();                
            }

            if (!string.IsNullOrWhiteSpace(settingsJson))
            {
                // Deserialized settings are returned as read when AllValuesSet holds; otherwise
                // FillValues completes the same object.
                cSettings loSettings = moStorageService.ReadJSONFile<cSettings>(settingsJson);
                if (loSettings.AllValuesSet())
                    return loSettings;
                else
                    return FillValues(loSettings);

            }
            else
            {
                // Used only when both sources give no text; this branch alone sets
                // DeleteTransferFilesEnabled, and it logs a settings-changed-to-default message.
                cSettings loSettings = new cSettings();                
                loSettings.DeleteTransferFilesEnabled = DEFAULT_DELETE_TRANSFER_FILES_ENABLED;
                loSettings.LoggingLevel = DEFAULT_LOGGING_LEVEL;
                // Here the data location gets the constant path, while FillValues fills a missing
                // one with the OS local folder path.
                loSettings.SmartPixDataLocation = DEFAULT_SMART_PIX_DATA_LOCATION;
                loSettings.SmartPixLocation = DEFAULT_SMART_PIX_LOCATION;
                loSettings.UpdateInfoURL = UPDATE_INFO_URL;
                loSettings.UserLanguage = GetDefaultCulture();
                loSettings.DNSName = DEFAULT_DNSNAME;
                moLoggingService.LogInfo(cLoggingMessages.LOGMSG_SETTINGS_CHANGED_DEFAULT);
                return loSettings;
            }
        }

        private string ReadDefaultConfigFileIgnoreExceptions()
        {
            try
            {
                // The relative name resolves against the process's current directory; only
                // FileNotFoundException becomes an empty string, and other I/O errors propagate.
                return File.ReadAllText(DEFAULT_DRASALIO_SETTINGS_FILE);
            }
            catch (FileNotFoundException ex)
            {
                moLoggingService.LogDebug(cLoggingMessages.LOGMSG_DEFAULT_FILE_NOT_PRESENT + ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Example: with current culture de-DE the code "de" is returned if a supported locale has
        /// that two-letter name, compared case-insensitively; otherwise "en".
        /// </summary>
        private string GetDefaultCulture()
        {
            string languageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

            foreach (cLocale loLocale in moLocalizationService.SupportedLanguages)
            {
                if (loLocale.IsoTwoLetterLanguageName.Equals(languageCode, StringComparison.OrdinalIgnoreCase))
                {
                    return languageCode;
                }
            }

            return DEFAULT_LANGUAGE;
        }

        /// <summary>
        /// Fills only values whose Is...Set check is false; DeleteTransferFilesEnabled is not among
        /// them, and the object passed in is modified and returned.
        /// </summary>
        private cSettings FillValues(cSettings poSettings)
        {
            if (!poSettings.IsUserLanguageSet())
            {
                poSettings.UserLanguage = GetDefaultCulture();
            }
            if (!poSettings.IsUpdateInfoURLSet())
            {
                poSettings.UpdateInfoURL = UPDATE_INFO_URL;
            }
            if (!poSettings.IsSmartPixLocationSet())
            {
                poSettings.SmartPixLocation = DEFAULT_SMART_PIX_LOCATION;
            }
            if (!poSettings.IsSmartPixDataLocationSet())
            {
                poSettings.SmartPixDataLocation = moOperatingSystemService.GetLocalFolderPath();
            }
            if (!poSettings.IsLoggingLevelSet())
            {
                poSettings.LoggingLevel = DEFAULT_LOGGING_LEVEL;
            }
            if (!poSettings.IsDNSNameSet())
            {
                poSettings.DNSName = DEFAULT_DNSNAME;
            }

            return poSettings;
        }

        public bool SaveSettingsToStorage(cSettings poSettings)
        {

            // save settings locally
            string tcSettingsJSON = moStorageService.CreateJSONFile(poSettings);
            // The target folder comes from the currently stored settings via a fresh
            // GetSettingsFromStorage call, not from poSettings, so a changed SmartPixDataLocation
            // takes effect from the next save.
            bool lbLocalSaveSuccessful = moStorageService.SaveJsonDataToLocalPC(tcSettingsJSON, SETTINGS_FILE_NAME, SETTINGS_FILE_TYPE, GetSettingsFromStorage().SmartPixDataLocation);

            moLoggingService.LogInfo(cLoggingMessages.LOGMSG_SETTINGS_CHANGED);
            // Raised after logging, whether or not the save succeeded; handlers read the result
            // from BooleanEventArgs.Value.
            SettingsSaved?.Invoke(this, new Models.DrasaLioEventArgs.BooleanEventArgs() { Value = lbLocalSaveSuccessful });
            return lbLocalSaveSuccessful;
        }


        public event EventHandler SettingsSaved;
    }
}
