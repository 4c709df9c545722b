/*
 * Writes pen readout records into an XML transfer file for the application configured at
 * SmartPixLocation, stamps it with a CRC, and launches that application with the file.
 * CreateXMLFile resolves the target folder from the application's INI and writes the IMPORT
 * document with XmlWriter. It then rereads the text, computes the CRC over it and replaces the
 * empty CRC attribute with the hex value. CleanInvalidXmlChars strips characters XML does not
 * allow. DeleteXMLFile and StartSmartPix return false instead of throwing for the failures they
 * handle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.Models.Messages;

namespace Dorbetia.DrasaLio.Services.Implementation
{
    public class cSmartPixConnectionService : ISmartPixConnectionService
    {
        private ILoggingService moLoggingService;
        private ISettingsService moSettingsService;
        private IOperatingSystemService moOperatingSystemService;
        /// <summary>
        /// Begins with a backslash because it is appended to folder paths by string concatenation,
        /// not Path.Combine.
        /// </summary>
        private const string ACSPIX_FILENAME = @"\PenData.xml";
        private const string SMARTPIX_ABSOLUT_FOLDER = "DrasaLioSaveData";

        public cSmartPixConnectionService(ISettingsService poSettingsService, ILoggingService poLoggingService, IOperatingSystemService poOperatingSystemService)
        {
            moSettingsService = poSettingsService;
            moLoggingService = poLoggingService;
            moOperatingSystemService = poOperatingSystemService;
        }

        /// <summary>
        /// Returns null when either argument is null, otherwise the path of the written file; write
        /// failures are logged and rethrown.
        /// </summary>
        public string CreateXMLFile(List<cPenConnectionService.RecordData> plReadOutData, cPenData poPenData)
        {
            if (plReadOutData == null || poPenData == null)
            {
                return null;
            }
            string tcFileLocation = null;
            string tcSmartPixLocation = moSettingsService.GetSettingsFromStorage().SmartPixLocation;
            try
            {
                tcFileLocation = moOperatingSystemService.GetSavePathFromSPIni(tcSmartPixLocation);
                // A save path equal to the local folder gets the file directly; any other path
                // gets a DrasaLioSaveData subfolder, created if absent.
                if (moOperatingSystemService.GetLocalFolderPath().Equals(tcFileLocation, StringComparison.Ordinal))
                {
                    tcFileLocation += ACSPIX_FILENAME;
                }
                else
                {
                    string lfolder = Path.Combine(tcFileLocation, SMARTPIX_ABSOLUT_FOLDER);
                    System.IO.Directory.CreateDirectory(lfolder);
                    tcFileLocation = lfolder + ACSPIX_FILENAME;
                }
            }
            catch (Exception loEx)
            {
                moLoggingService.LogException("Error while read smartpix datasavefolder path", loEx);
                // Any failure in resolving or creating the folder falls back to the local folder.
                tcFileLocation = moOperatingSystemService.GetLocalFolderPath() + ACSPIX_FILENAME;
            }
            try
            {
                moLoggingService.LogInfo(cLoggingMessages.LOGMSG_SMARTPIX_INSTALL_PATH + tcSmartPixLocation);
                XmlWriterSettings tmXWSetings = new XmlWriterSettings();
                tmXWSetings.Encoding = Encoding.UTF8;
                tmXWSetings.CheckCharacters = true;

                using XmlWriter tmXW = XmlWriter.Create(tcFileLocation, tmXWSetings);
                //--- Puplish to IMPORTMGR
                string lcXSL = @"type=""text/xsl"" href=""ACSPIXMT.xsl""";
                // Links the output to an XSL stylesheet by name, written before the IMPORT root
                // element.
                tmXW.WriteProcessingInstruction("xml-stylesheet", lcXSL);

                tmXW.WriteStartElement("IMPORT");

                //---Write ACSPix element
                tmXW.WriteStartElement("ACSPIX"); //begin: ACSPIX
                tmXW.WriteAttributeString("Ver", poPenData.LtFirmwareVersion);
                tmXW.WriteAttributeString("SN", poPenData.LtSerialNumber);
                tmXW.WriteAttributeString("Type", "2107");
                tmXW.WriteEndElement(); // end: ACSPIX                

                //--- Write Device element
                tmXW.WriteStartElement("DEVICE");//begin Device
                tmXW.WriteAttributeString("CarbUnit", "g");
                tmXW.WriteAttributeString("BGUnit", "mg/dl");
                // The invariant culture keeps the colon, since in a format string ':' stands for the
                // culture's time separator.
                tmXW.WriteAttributeString("Tm", DateTime.Now.ToString("HH:mm", CultureInfo.InvariantCulture));
                tmXW.WriteAttributeString("Dt", DateTime.Now.ToString("yyyy-MM-dd"));
                tmXW.WriteAttributeString("ModelNum", poPenData.LtFirmwareVersion);
                tmXW.WriteAttributeString("SN", poPenData.LtSerialNumber);
                tmXW.WriteAttributeString("Name", CleanInvalidXmlChars(poPenData.LtModel));
                tmXW.WriteEndElement(); // end Device

                //--- Write RECENTREC element
                tmXW.WriteStartElement("RECENTREC");//begin: Recent Record
                tmXW.WriteAttributeString("Dt", "-");
                tmXW.WriteAttributeString("Tm", "-");
                tmXW.WriteEndElement(); // end Recent Record

                //---Write BGDATA element
                tmXW.WriteStartElement("BGDATA");//begin: BGDADA
                // Counts the written records for the log line after the file is closed.
                int lnCounter = 0;
                foreach (cPenConnectionService.RecordData lPenDT in plReadOutData)
                {
                    tmXW.WriteStartElement("BG");//begin: BG
                    tmXW.WriteAttributeString("D", "1");
                    // The attribute name includes the insulin type's numeric value, e.g. type 2
                    // gives "Ins2"; en-US formatting writes decimals with a point, e.g. 4.5.
                    tmXW.WriteAttributeString("Ins" + ((int)poPenData.LoInsulintype).ToString(), lPenDT.Amount.ToString(new CultureInfo("en-US")));
                    tmXW.WriteAttributeString("Tm", lPenDT.DtTS.ToString("HH:mm", CultureInfo.InvariantCulture));
                    tmXW.WriteAttributeString("Dt", lPenDT.DtTS.ToString("yyyy-MM-dd"));
                    tmXW.WriteAttributeString("Val", "---");
                    tmXW.WriteEndElement(); // end BG
                    lnCounter++;
                }
                tmXW.WriteEndElement(); // end BGDATA

                //--- Write CHECK element
                tmXW.WriteStartElement("CHECK");// begin: CHECK
                // Empty placeholder, replaced with the computed CRC after the file is written.
                tmXW.WriteAttributeString("CRC", "");
                tmXW.WriteEndElement(); // end check
                //end import
                tmXW.WriteEndElement();

                // Closing flushes the file to disk before it is reread for the CRC.
                tmXW.Close();
                moLoggingService.LogInfo(cLoggingMessages.LOGMSG_EXPORTED_TOTAL_DATA + lnCounter);

                string lctempXml = File.ReadAllText(tcFileLocation);
                string lcCRCValue = CalculateCRCValue(lctempXml);
                // The CRC is computed over the full text, including the empty attribute, and then
                // spliced in. The replace matches only the exact self-closing form XmlWriter
                // writes.
                lctempXml = lctempXml.Replace(@"<CHECK CRC="""" />", @"<CHECK CRC=""" + lcCRCValue + @""" />");

                System.IO.File.WriteAllText(tcFileLocation, lctempXml);

                return tcFileLocation;
            }
            catch (Exception loEx)
            {
                moLoggingService.LogException("cSmartPixConnectionService->CreateXMLFile", loEx);
                throw;
            }
        }

        /// <summary>
        /// Removes every UTF-16 code unit outside the allowed ranges, surrogates included, so
        /// characters above U+FFFF such as emoji are dropped as well; a null argument makes
        /// Regex.Replace throw.
        /// </summary>
        public static string CleanInvalidXmlChars(string ptText)
        {
            // From xml spec valid chars:
            // #x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]    
            // any Unicode character, excluding the surrogate blocks, FFFE, and FFFF.
            string re = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD]";
            return System.Text.RegularExpressions.Regex.Replace(ptText, re, "");
        }

        /// <summary>
        /// Delete the Xml-File.
        /// </summary>
        /// <returns></returns>
        public bool DeleteXMLFile(string ptFileLocation)
        {
            if (string.IsNullOrEmpty(ptFileLocation))
            {
                return false;
            }
            try
            {
                // File.Delete does not throw for a missing file, so true is returned then as well;
                // only IOException is turned into false.
                System.IO.File.Delete(ptFileLocation);
                return true;
            }
            catch (IOException ex)
            {
                moLoggingService.LogException("Can not delete xml file", ex);
                return false;
            }
        }

        public string CalculateCRCValue(string ptXmlFile)
        {
            if (string.IsNullOrEmpty(ptXmlFile))
            {
                return null;
            }
            cCRCCheckService loCRCCheck = new cCRCCheckService();

            int lnCRCIntValue = loCRCCheck.CreateSmartPixCRC(ref ptXmlFile);
            // Uppercase hex, left-padded with zeros to at least four digits, e.g. 0x1A3 gives
            // "01A3"; longer values are kept whole.
            string tcHexValue = lnCRCIntValue.ToString("X");
            while (tcHexValue.Length < 4)
            {
                tcHexValue = "0" + tcHexValue;
            }
            return tcHexValue;
        }


        /// <summary>
        /// Start die Diabetes Data Manger App
        /// </summary>
        public bool StartSmartPix(string ptFile)
        {
            if (string.IsNullOrEmpty(ptFile))
            {
                return false;
            }
            // Settings are read again at launch, so a location changed since the file was written
            // is used.
            cSettings loSettings = moSettingsService.GetSettingsFromStorage();
            moLoggingService.LogInfo("Does open SmartPix with file: " + ptFile);
            try
            {
                // Only InvalidOperationException is turned into false; other exceptions propagate
                // to the caller.
                moOperatingSystemService.StartSmartPix(ptFile, loSettings.SmartPixLocation);
                return true;
            }
            catch (InvalidOperationException ex)
            {
                moLoggingService.LogException("Failed to start SmartPix", ex);
                return false;
            }
        }
    }
}
