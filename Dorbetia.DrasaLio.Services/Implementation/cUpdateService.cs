using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Semver;
using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.Models.Messages;
using Dorbetia.DrasaLio.Services.Implementation;

/// @page cUpdateServiceFileDescription cUpdateService
/// 
/// @subpage cUpdateServiceClassDescription
/// 
/// @subpage cUpdateServiceDependencyGraph
/// 

/// @page cUpdateServiceClassDescription Class Description
/// 
/// Contains all Methods, necessary to support the UpdateService.
/// It can perform the update by downloading and installing the MSI data.
/// 

///	@page cUpdateServiceDependencyGraph dependency graph
///	@dotfile cUpdateServiceDependency.dot
///	@image html cUpdateServiceDependency.svg "cUpdateService dependency graph"
///

namespace Dorbetia.DrasaLio.Services.Implementation
{
    public class cUpdateInfo
    {
        public string PublishVersion { get; set; }

        public bool Block { get; set; }

        public string UpdateMessage { get; set; }

        public Uri UpdateURL { get; set; }

        public cUpdateInfo(string ptVersion, bool pbBlock, string ptUpdateMessage, Uri poUpdateURL)
        {
            this.PublishVersion = ptVersion;
            this.Block = pbBlock;
            this.UpdateMessage = ptUpdateMessage;
            this.UpdateURL = poUpdateURL;
        }
    }

    public class cUpdateService : IUpdateService
    {
        private static ISettingsService moSettingsService;

        private ILoggingService moLoggingService;

        private IOperatingSystemService moOperatingSystemService;

        private cSettings moSettings;

        private const string DRASALIO_UPDATE_NAME = "DrasaLioUpdate.msi";

        private const string DRASALIO_UPDATE_MESSAGE = "Please update the plugin...";

        private bool mbEqualFlag;

        private const string ENCRYPT_NAME = "DrasaLioSmartPix";

        /**
            * @brief Class: cUpdateService, with the DI parameters for the services.
            * @param[in]: ISettingsService poSettingsService.
            * @param[in]: ILoggingService poLoggingService.
            * @codeRef: SWRQT_CUpdateService_Construct
        */
        public cUpdateService(ISettingsService poSettingsService, ILoggingService poLoggingService, IOperatingSystemService poOperatingSystemService)
        {
            moSettingsService = poSettingsService;
            moLoggingService = poLoggingService;
            moOperatingSystemService = poOperatingSystemService;
        }

        /**
            * @brief Checks if update is possible by opening the JSON file from the server,
                and comparing its values against the called AssemblyVersion.
                If a possible update was found, a cUpdateInfo Object is returned with the necessary infos.

            *@codeRef: SWRQT_CUpdateService_IsUpdateAvailable
        */
        public cUpdateInfo IsUpdateAvailable(string ptCurrentLocale)
        {
            moSettings = moSettingsService.GetSettingsFromStorage();

            //Check if the servers path is set, if not return null
            if (moSettings.IsUpdateInfoURLSet())
            {
                string ltJson;

                //downloading Json File.
                using (WebClient loClient = new WebClient())
                {
                    //check if https server is the expected update server
                    try
                    {
                        CallServerForInfoUpdateURL(moSettings.UpdateInfoURL);
                    }
                    catch (WebException ex)
                    {
                        moLoggingService.LogException("Error during certification check", ex);
                        return null;
                    }

                    try
                    {
                        ltJson = loClient.DownloadString(moSettings.UpdateInfoURL);
                    }
                    catch (Exception ex)
                    {
                        if (ex is ArgumentNullException)
                        {
                            moLoggingService.LogException("NullPointer exception", ex);
                        }
                        if (ex is WebException)
                        {
                            moLoggingService.LogException("Web download exception", ex);
                        }
                        if (ex is NotSupportedException)
                        {
                            moLoggingService.LogException("Not Supported Exception", ex);
                        }

                        return null;
                    }
                }
                string[] reducedLocale = ptCurrentLocale?.Split('.');
                ptCurrentLocale = reducedLocale[0] + "."+ reducedLocale[1]+ "."+ reducedLocale[2];

                cUpdateInfo result = ReadUpdateInfosFromJSON(ltJson, ptCurrentLocale);
                if (result != null)
                {
                    return result;
                }
                moLoggingService.LogInfo(cLoggingMessages.LOGMSG_NO_UPDATE_AVAILABLE);
            }
            else
            {
                moLoggingService.LogInfo(cLoggingMessages.LOGMSG_INVALID_UPDATE_URL);
            }

            return null;
        }

        /**
        * @brief Reads the parsed update infos from the JSON file from the server.

        *@codeRef: SWRQT_CUpdateService_IsUpdateAvailable
        */
        private cUpdateInfo ReadUpdateInfosFromJSON(string ptJson, string ptLocalVersion)
        {
            foreach (JObject msg in JArray.Parse(ptJson).Children<JObject>())
            {
                foreach (JProperty entry in msg.Properties())
                {
                    if (entry.Name.Equals("data", StringComparison.Ordinal))
                    {
                        foreach (JObject data in JArray.Parse(entry.Value.ToString()).Children<JObject>())
                        {
                            string ltServerVersion = data.SelectToken("selector.version")?.ToString();

                            if (IsNewerVersionAvailable(ltServerVersion, ptLocalVersion) == 0)
                            {
                                string ltCurrentLanguage = moSettings.UserLanguage;
                                string ltBlocked = data.SelectToken("configuration.type")?.ToString();
                                string ltMessage = data.SelectToken("configuration.messages.start-up." + ltCurrentLanguage)?.ToString();
                                if(ltMessage == null)
                                {
                                    ltMessage = DRASALIO_UPDATE_MESSAGE;
                                }

                                string ltTargetURL = data.SelectToken("configuration.targetUrl")?.ToString();
                                bool lbBlockResult = !ltBlocked.Equals("warning", StringComparison.Ordinal);

                                return new cUpdateInfo(
                                    ltServerVersion,
                                    lbBlockResult,
                                    ltMessage,
                                    new Uri(ltTargetURL));
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// This Method is an extension to the Compare Method of the Semver SemVersion class.
        /// This Methods compares two version.
        /// </summary>
        /// <param name="poFirstVer">The first version which will be compared</param>
        /// <param name="poSecondVer">The second version which will be compared</param>
        /// <param name="pcOperator">The operator which defines the relation of the version to itself.</param>
        /// <param name="poCurrentVersion">The version which will be compared against the other version</param>
        /// <returns>True if the current version lies in the range given by the two versions</returns>
        private bool InRangeOfVersions(SemVersion poFirstVer, SemVersion poSecondVer, char pcOperator, SemVersion poCurrentVersion)
        {
            if (pcOperator == '<')
            {
                if (SemVersion.CompareSortOrder(poFirstVer, poCurrentVersion) == -1)
                {
                    if ((SemVersion.CompareSortOrder(poCurrentVersion, poSecondVer) == 0 && (mbEqualFlag)) ||
                        SemVersion.CompareSortOrder(poCurrentVersion, poSecondVer) == -1)
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                if (pcOperator == '>')
                {
                    if (SemVersion.CompareSortOrder(poSecondVer, poCurrentVersion) == -1)
                    {
                        if ((SemVersion.CompareSortOrder(poCurrentVersion, poFirstVer) == 0 && (mbEqualFlag)) ||
                            SemVersion.CompareSortOrder(poCurrentVersion, poFirstVer) == -1)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// This Method compares version two SemVersion instances on bigger than, smaller than, or equal with operator usage. 
        /// </summary>
        /// <param name="ptFoundVersion">The version or version range which was found on the server</param>
        /// <param name="ptLocalVersion">The local version from the application</param>
        /// <returns>
        /// 0 if the local version matches the found version or lies in the found range.
        /// A nonzero value otherwise, -1 if there was an error during the comparison.
        /// </returns>
        private int IsNewerVersionAvailable(string ptFoundVersion, string ptLocalVersion)
        {
            //Test for correct versioning
            try
            {
                SemVersion myVers = SemVersion.Parse(ptLocalVersion, SemVersionStyles.Any);

                if (SemVersion.TryParse(ptFoundVersion, SemVersionStyles.Any, out SemVersion cloudVersion))
                {
                    return SemVersion.CompareSortOrder(cloudVersion, myVers);
                }

                //Test for operator usage like < 1.2.3
                mbEqualFlag = false;

                string[] sentence;
                if (ptFoundVersion.Contains("<"))
                {
                    sentence = ptFoundVersion.Split('<');
                }
                else
                {
                    if (ptFoundVersion.Contains(">"))
                    {
                        sentence = ptFoundVersion.Split('>');
                    }
                    else
                    {
                        sentence = Array.Empty<string>();
                    }
                }

                SemVersion[] reducedCloudVersion = new SemVersion[sentence.Length];
                for (int i = 0; i < sentence.Length; i++)
                {
                    if (sentence[i].Contains("="))
                    {
                        mbEqualFlag = true;
                    }

                    sentence[i] = sentence[i].Replace('x', '0');
                    sentence[i] = sentence[i].Replace("=", "");
                    sentence[i] = sentence[i].Replace(" ", "");

                    if (String.IsNullOrEmpty(sentence[i]))
                    {
                        sentence[i] = "0.0.0";
                    }

                    if (!SemVersion.TryParse(sentence[i], SemVersionStyles.Any, out reducedCloudVersion[i]))
                    {
                        return -1;
                    }
                }

                if (reducedCloudVersion.Length == 2)
                {
                    if (ptFoundVersion.Contains("<"))
                    {
                        //IF version of cloud is higher than my version return 0 for several usage
                        //can be with one, or up to three digits, if it has more than three digits, return -1
                        if (InRangeOfVersions(reducedCloudVersion[0], reducedCloudVersion[1], '<', myVers))
                        {
                            return 0;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    if (ptFoundVersion.Contains(">"))
                    {
                        //IF version of cloud is higher than my version return 0 for several usage
                        //can be with one, two or three digits, if it has more than three digits, return -1
                        if (InRangeOfVersions(reducedCloudVersion[0], reducedCloudVersion[1], '>', myVers))
                        {
                            return 0;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                }
                else if (reducedCloudVersion.Length == 1)
                {
                    SemVersion defaultVersion = new SemVersion(0, 0, 0);
                    if (ptFoundVersion.Contains("<"))
                    {
                        //IF version of cloud is higher than my version return 0 for several usage
                        //can be with one, two or three digits, if it has more than three digits, return -1
                        if (InRangeOfVersions(defaultVersion, reducedCloudVersion[0], '<', myVers))
                        {
                            return 0;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    if (ptFoundVersion.Contains(">"))
                    {
                        //IF version of cloud is higher than my version return 0 for several usage
                        //can be with one, two or three digits, if it has more than three digits, return -1
                        if (InRangeOfVersions(reducedCloudVersion[0], defaultVersion, '>', myVers))
                        {
                            return 0;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                }
                return -1;
            }
            catch (System.Exception ex)
            {
                this.moLoggingService.LogException("Error while parsing the versions", ex);
                return -1;
            }
        }

        /**
            * @brief Performs the Update of the DrasaLio Smartpix Plugin.

            *@codeRef: SWRQT_CUpdateService_PerformUpdate
        */
        public void PerformUpdate(cUpdateInfo poUpdateInfo)
        {
            if (poUpdateInfo != null)
            {
                moSettings = moSettingsService.GetSettingsFromStorage();

                using (WebClient loClient = new WebClient())
                {
                    try
                    {
                        if (poUpdateInfo.UpdateURL != null)
                        {
                            moLoggingService.LogInfo(cLoggingMessages.LOGMSG_NEW_UPDATE_AVAILABLE_AND_INSTALLED);
                            string ltMSIPath = moOperatingSystemService.GetLocalTempFolderPath() + DRASALIO_UPDATE_NAME;

                            loClient.DownloadFile(poUpdateInfo.UpdateURL, ltMSIPath);

                            string ltMSIPathWithQuotes = '"' + ltMSIPath + '"';

                            var loProcess = new Process()
                            {
                                StartInfo = new ProcessStartInfo
                                {
                                    FileName = "msiexec",
                                    Arguments = @"/i " + ltMSIPathWithQuotes
                                }
                            };

                            loProcess.Start();
                            loProcess.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex is InvalidOperationException || ex is WebException)
                        {
                            moLoggingService.LogException("Error while downloading update msi.", ex);
                        }
                        else if (ex is ArgumentNullException)
                        {
                            moLoggingService.LogException("Error while downloading update msi. Nullpointer is thrown", ex);
                        }
                        else if (ex is Win32Exception)
                        {
                            moLoggingService.LogException("Process error while trying to install the new update msi", ex);
                        }
                        else
                        {
                            moLoggingService.LogException("Unknown Exception occurs", ex);
                        }
                    }
                }
            }
            else
            {
                moLoggingService.LogError(cLoggingMessages.LOGMSG_UPDATE_ERROR);
            }
        }

        /**
            * @brief Log messages if the update was cancelled by the user

            *@codeRef: SWRQT_CUpdateService_LogUpdateDismissed
        */
        public void LogUpdateDismissed()
        {
            moLoggingService.LogInfo(cLoggingMessages.LOGMSG_NEW_UPDATE_AVAILABLE_REMIND_LATER);
        }

        /// <summary>
        /// Executes a webrequest to the UpdateInformations server, 
        /// checks if the server has the right certificate and certification chain.
        /// </summary>
        /// <param name="poUpdateURL"> the URL to the update information file.</param>
        private void CallServerForInfoUpdateURL(Uri poUpdateURL)
        {
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckIfCertificateIsValid);
            ((HttpWebRequest)WebRequest.Create(poUpdateURL)).GetResponse();
        }

        /// <summary>
        /// Callbackfunction IsCertificateValid,
        /// checks if the server has the correct certificate
        /// returns true if the Certificate is correct
        /// </summary>
        /// <param name="poSender"> The Object where the certificate is getting checked.</param>
        /// <param name="poCertificate"> The Certificate which needs to be checked.</param>
        /// <param name="poChain"> Chain of certificates. </param>
        /// <param name="poSslpolicyerrors"> eventual policy errors</param>
        /// <returns>True if everything is okay with the certificate, false otherwise.</returns>
        private static bool CheckIfCertificateIsValid(object poSender,
                                                      X509Certificate poCertificate,
                                                      X509Chain poChain,
                                                      SslPolicyErrors poSslpolicyerrors)
        {
            if (poCertificate == null)
            {
                return false;
            }

            if (poSslpolicyerrors != SslPolicyErrors.None)
            {
                return false;
            }

            //validated certificate date
            if(DateTime.Compare(DateTime.Now, DateTime.Parse(poCertificate.GetEffectiveDateString())) < 0
                || DateTime.Compare(DateTime.Now, DateTime.Parse(poCertificate.GetExpirationDateString())) > 0)
            {
                return false;
            }

            //   DOMAIN NAME        //
            string[] ltSubjectParts = poCertificate.Subject.Split(new char[] { ',' });
            string ltCommonName = ltSubjectParts.FirstOrDefault(s => s.Contains("CN="));

            if (ltCommonName == null)
            {
                return false;
            }

            string[] splitDomain = ltCommonName.Split(new char[] { '=' });

            if (splitDomain.Length != 2 || splitDomain[0] != "CN")
            {
                return false;
            }

            string tDnsName = cEncryptData.DecryptStringFromBytesAes(Convert.FromBase64String(moSettingsService.GetSettingsFromStorage().DNSName), 
                                                                     cEncryptData.CreateKey32(ENCRYPT_NAME), 
                                                                     cEncryptData.CreateIV16(ENCRYPT_NAME));

            if (splitDomain[1].Equals(tDnsName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
