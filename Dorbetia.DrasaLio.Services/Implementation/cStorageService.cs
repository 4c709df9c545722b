using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Dorbetia.DrasaLio.Models.Messages;
using Dorbetia.DrasaLio.Services.Implementation;

namespace Dorbetia.DrasaLio.Services.Implementation
{
    public class cStorageService : IStorageService
    {
        private const string PENDATA_FILETYPE = ".enc";
        private const string CONFIG_FILETYPE = ".cfg";
        private ILoggingService moLoggingService;
        private IOperatingSystemService moOperatingSystemService;
        private string mtLocalFolderPath = (@"SaveData\ReadOutPens_");

        public cStorageService(IOperatingSystemService poOperatingSystemService, ILoggingService poLoggingService)
        {
            this.moOperatingSystemService = poOperatingSystemService;
            this.moLoggingService = poLoggingService;
        }

        /// <summary>
        /// Serializes the given data to a Json string.
        /// </summary>
        /// <param name="poPenData">Data that should be serialized.</param>
        public string CreateJSONFile(object poPenData)
        {
            if(poPenData == null)
            {
                return null;
            }

            try
            {
                string buffer = JsonConvert.SerializeObject(poPenData);
                JObject.Parse(buffer);
                return buffer;
            }
            catch (JsonException ex)
            {
                this.moLoggingService.LogException("Json Error", ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes the local pen data file of the pen described by the given Json.
        /// </summary>
        /// <param name="ptJson">Json content of the pen data.</param>
        public bool DeletePenDataJSONFile(string ptJson, string ptSmartPixExePath)
        {
            if (ptJson == null)
            {
                return false;
            }

            try
            {
                cPenData loPenData = JsonConvert.DeserializeObject<cPenData>(ptJson);

                DeleteJsonFromLocalDrive(loPenData.LtSerialNumber, PENDATA_FILETYPE, ptSmartPixExePath);
                return true;
            }
            catch (JsonException ex)
            {
                this.moLoggingService.LogException("Error while Deleting PenData", ex);
                return false;
            }
        }

        /// <summary>
        /// Deserialize a json object with type castings.
        /// </summary>
        /// <typeparam name="T"> The type of the result object</typeparam>
        /// <param name="ptJSON">Json String</param>
        public T ReadJSONFile<T>(string ptJSON)
        {
            if(ptJSON == null)
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(ptJSON);
        }

        /// <summary>
        /// reads the json data from the local save folder.
        /// </summary>
        /// <param name="ptFileName">The filename of the json data.</param>
        /// <param name="ptFileTyp">The fileType of the json data.</param>
        public string ReadJsonDataFromLocalPC(string ptFileName, string ptFileTyp, string ptSmartPixExePath)
        {
            if(string.IsNullOrEmpty(ptFileName) || string.IsNullOrEmpty(ptFileTyp))
            {
                return string.Empty;
            }

            try
            {
                if (ptFileTyp.Equals(CONFIG_FILETYPE, StringComparison.OrdinalIgnoreCase))
                {
                    this.mtLocalFolderPath = this.moOperatingSystemService.GetSavePathFromSPIni(string.Empty);
                }
                else
                {
                    this.mtLocalFolderPath = this.moOperatingSystemService.GetSavePathFromSPIni(ptSmartPixExePath);
                }

                string tCompletePath = Path.Combine(this.mtLocalFolderPath, ptFileName + ptFileTyp);
                if (File.Exists(tCompletePath))
                {
                    if (ptFileTyp.Equals(PENDATA_FILETYPE, StringComparison.Ordinal))
                    {
                        byte[] ltEncryptedBytes = File.ReadAllBytes(tCompletePath);
                        byte[] ltKey = cEncryptData.CreateKey32(ptFileName);
                        byte[] ltIV = cEncryptData.CreateIV16(ptFileName);

                        return cEncryptData.DecryptStringFromBytesAes(ltEncryptedBytes, ltKey, ltIV);
                    }
                    return File.ReadAllText(tCompletePath);
                }

                return string.Empty;
            }
            catch(IOException ex)
            {
                moLoggingService.LogException("Exception in ReadJsonDataFromLocalPC", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// saves json data to the local PC
        /// </summary>
        /// <param name="ptJson">the json data which should be saved</param>
        /// <param name="ptSerialNumber">the serial number used as filename of the json data</param>
        /// <param name="ptFileType">the file type of the json data.</param>
        public bool SaveJsonDataToLocalPC(string ptJson, string ptSerialNumber, string ptFileType, string ptSmartPixExePath)
        {
            if(string.IsNullOrEmpty(ptJson) || string.IsNullOrEmpty(ptFileType) || string.IsNullOrEmpty(ptSerialNumber))
            {
                return false;
            }
            if (!Path.HasExtension(ptFileType))
            {
                return false;
            }

            try
            {
                if (ptFileType.Equals(CONFIG_FILETYPE, StringComparison.OrdinalIgnoreCase))
                {
                    this.mtLocalFolderPath = this.moOperatingSystemService.GetSavePathFromSPIni(string.Empty);
                }
                else
                {
                   this.mtLocalFolderPath = this.moOperatingSystemService.GetSavePathFromSPIni(ptSmartPixExePath);
                }

                string tCompletePath = Path.Combine(this.mtLocalFolderPath, ptSerialNumber + ptFileType);

                if (ptFileType.Equals(PENDATA_FILETYPE, StringComparison.Ordinal))
                {
                    byte[] ltKey = cEncryptData.CreateKey32(ptSerialNumber);
                    byte[] ltIV = cEncryptData.CreateIV16(ptSerialNumber);
                    byte[] ltEncryptedBytes = cEncryptData.EncryptData(ptJson, ltKey, ltIV);

                    File.WriteAllBytes(tCompletePath, ltEncryptedBytes);
                }
                else
                {
                    File.WriteAllText(tCompletePath, ptJson);
                }
            }
            catch (IOException ex)
            {
                moLoggingService.LogException("Error while saving data to local storage", ex);
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Deletes the json data of last read out from local PC
        /// </summary>
        /// <param name="ptSerialNumber">The serial number used as file name of the json data which should be deleted.</param>
        /// <param name="ptFileType">The file type of the file which should be deleted.</param>
        public void DeleteJsonFromLocalDrive(string ptSerialNumber, string ptFileType, string ptSmartPixExePath)
        {
            this.mtLocalFolderPath = GetSPIniFolder(ptSmartPixExePath);
            if(string.IsNullOrEmpty(this.mtLocalFolderPath))
            {
                return;
            }
            string tCompletePath = Path.Combine(mtLocalFolderPath, ptSerialNumber + ptFileType);
            if (File.Exists(tCompletePath))
            {
                File.Delete(tCompletePath);
            }
        }

        /// <summary>
        /// Validate SerialNumber String
        /// </summary>
        /// <param name="ptSerialNumber">Serial number of the Pen as string</param>
        /// <returns>False if the serial number is empty or not usable as file name, true otherwise</returns>
        public bool CheckValidSerialNumber(string ptSerialNumber)
        {
            if (string.IsNullOrEmpty(ptSerialNumber))
            {
                return false;
            }
            else if (!Path.HasExtension(ptSerialNumber + @".txt"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get the last read entry for a specific pen, from its most recent json file.
        /// </summary>
        /// <param name="ptSerialNumber">Serial number of the Pen as string</param>
        /// <returns>The last read entry, if no file to the serial is found, -1.</returns>
        public int GetLastReadoutIndexForSerialNumber(string ptSerialNumber, string ptSmartPixExePath)
        {
            if (!CheckValidSerialNumber(ptSerialNumber))
            {
                return -1;
            }

            this.mtLocalFolderPath = GetSPIniFolder(ptSmartPixExePath);
            if (string.IsNullOrEmpty(this.mtLocalFolderPath))
            {
                return -1;
            }

            if (!File.Exists(Path.Combine(this.mtLocalFolderPath, ptSerialNumber + PENDATA_FILETYPE)))
            {
                return -1;
            }

            try
            {
                cPenData loLastReadOut = this.GetPenDataFromSerialNumber(ptSerialNumber);

                if (loLastReadOut != null)
                {
                    return loLastReadOut.LiLastIndex >= 0 ? loLastReadOut.LiLastIndex : -1;
                }

                return -1;
            }
            catch (FileNotFoundException ex)
            {
                this.moLoggingService.LogException("IO Error", ex);
                return -1;
            }
        }

        /// <summary>
        /// Returns the last insulintype if it will get saved in the pendata file
        /// </summary>
        /// <param name="ptSerialNumber">The serialnumber of the pen, which was read out last</param>
        /// <returns>the insulintype, if no insulin is set 0</returns>
        public int GetLastInsulintype(string ptSerialNumber, string ptSmartPixExePath)
        {
            if (!CheckValidSerialNumber(ptSerialNumber))
            {
                return 0;
            }

            this.mtLocalFolderPath = GetSPIniFolder(ptSmartPixExePath);
            if (string.IsNullOrEmpty(this.mtLocalFolderPath))
            {
                return 0;
            }

            if (!File.Exists(Path.Combine(this.mtLocalFolderPath, ptSerialNumber + PENDATA_FILETYPE)))
            {
                return 0;
            }

            try
            {
                cPenData loLastReadOut = this.GetPenDataFromSerialNumber(ptSerialNumber);

                if (loLastReadOut != null)
                {
                    return (int)loLastReadOut.LoInsulintype;
                }

                return 0;
            }
            catch (FileNotFoundException ex)
            {
                this.moLoggingService.LogException("IO Error", ex);
                return 0;
            }
        }

        /// <summary>
        /// Get the last readdate for a specific pen, from its most recent json file.
        /// </summary>
        /// <param name="ptSerialNumber">Serial number of the Pen as string</param>
        /// <returns>The last readout, if no file to the serial is found, DateTime.MinValue.</returns>
        public DateTime GetLastReadoutDateForSerialNumber(string ptSerialNumber, string ptSmartPixExePath)
        {
            if (!CheckValidSerialNumber(ptSerialNumber))
            {
                return DateTime.MinValue;
            }

            this.mtLocalFolderPath = GetSPIniFolder(ptSmartPixExePath);
            if (string.IsNullOrEmpty(this.mtLocalFolderPath))
            {
                return DateTime.MinValue;
            }

            if (!File.Exists(Path.Combine(this.mtLocalFolderPath, ptSerialNumber + PENDATA_FILETYPE)))
            {
                return DateTime.MinValue;
            }

            try
            {
                cPenData loLastReadOut = this.GetPenDataFromSerialNumber(ptSerialNumber);

                if (loLastReadOut != null)
                {
                    return loLastReadOut.LdtLastReadOutTimestamp;
                }

                return DateTime.MinValue;
            }
            catch (FileNotFoundException ex)
            {
                this.moLoggingService.LogException("IO Error", ex);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Updates the json file for the last ReadOut, with the given date
        /// or an int value for the last index, if the readout was not complete.
        /// </summary>
        /// <param name="ptSerialNumber">Serial number of the Pen as string</param>
        /// <param name="poUpdateReadout">The new date or the new last index.</param>
        public bool UpdateLastReadOut<T>(string ptSerialNumber, T poUpdateReadout, string ptSmartPixExePath)
        {
            if (!CheckValidSerialNumber(ptSerialNumber))
            {
                return false;
            }

            this.mtLocalFolderPath = GetSPIniFolder(ptSmartPixExePath);
            if (string.IsNullOrEmpty(this.mtLocalFolderPath))
            {
                return false;
            }

            try
            {
                cPenData loLastReadOut = GetPenDataFromSerialNumber(ptSerialNumber);

                Type loType = typeof(T);
                if (loType == typeof(int))
                {
                    int liLastIndex = (int)Convert.ChangeType(poUpdateReadout, loType);

                    if (liLastIndex >= 0)
                    {
                        loLastReadOut.LiLastIndex = liLastIndex;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if(loType == typeof(DateTime))
                {
                    loLastReadOut.LdtLastReadOutTimestamp = (DateTime)Convert.ChangeType(poUpdateReadout, loType);
                }
                else
                {
                    return false;
                }

                string ltJson = JsonConvert.SerializeObject(loLastReadOut);
                return SaveJsonDataToLocalPC(ltJson, ptSerialNumber, PENDATA_FILETYPE, ptSmartPixExePath);
            }
            catch (FileNotFoundException ex)
            {
                this.moLoggingService.LogException("IO Error", ex);
                return false;
            }
        }

        private cPenData GetPenDataFromSerialNumber(string ptSerialNumber)
        {
            byte[] ltReadAllBytes = File.ReadAllBytes(Path.Combine(this.mtLocalFolderPath, ptSerialNumber + PENDATA_FILETYPE));
            byte[] ltKey = cEncryptData.CreateKey32(ptSerialNumber);
            byte[] ltIV = cEncryptData.CreateIV16(ptSerialNumber);

            return JsonConvert.DeserializeObject<cPenData>(cEncryptData.DecryptStringFromBytesAes(ltReadAllBytes, ltKey, ltIV));
        }

        private string GetSPIniFolder(string ptSmartPixExePath)
        {
            try
            {
                return this.moOperatingSystemService.GetSavePathFromSPIni(ptSmartPixExePath);
            }
            catch(Exception ex)
            {
                if (ex is IOException || ex is ArgumentException || ex is ArgumentNullException)
                {
                    moLoggingService.LogException("Error while getting path from SP2.ini", ex);
                }
                return null;
            }
        }
    }
}
