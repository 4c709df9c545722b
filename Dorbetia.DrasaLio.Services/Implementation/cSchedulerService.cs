/*
 * Polls the pen and NFC pad connection states about once a second until StopService clears the run
 * flag. A new pen connection or a forced request reads the pen out, has the SmartPix connection
 * service write a transfer XML, and launches the configured application with that file. Connection
 * changes are found by comparing the current states with the last seen ones, then logged and
 * published to the UI through the messenger. After a transfer, the pen's last readout index and
 * time are stored and an in-memory timestamp is set. That timestamp drives deletion of old
 * transfer files on start, and later in a window just before midnight once the last readout is
 * more than 48 hours old.
 */
using MvvmCross.Plugin.Messenger;
using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.Models.Messages;
using Dorbetia.DrasaLio.Services;
using Dorbetia.DrasaLio.Services.Implementation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Dorbetia.DrasaLio.Services.Implementation
{
    public class cSchedulerService : ISchedulerService
    {
        #region Variables

        /// <summary>
        /// Current states from the latest poll; mbLastPenConnected and mbLastPadConnected hold the
        /// previous ones, which ConnectionStateChanged compares against and then overwrites.
        /// </summary>
        private bool mbPenConnected;
        private bool mbPadConnected;

        private bool mbLastPenConnected;
        private bool mbLastPadConnected;
        private bool mbRun;
        /// <summary>
        /// Set by ForceReadout and consumed on the next loop pass: it triggers a readout if a pen
        /// is connected, and is discarded if not.
        /// </summary>
        private bool mbForceReadout;
        private const string PENDATA_READING = "";
        /// <summary>
        /// Bounds of the nightly cleanup window used by CheckIfDeleteOutDatedFiles; both ends are
        /// exclusive, so the check passes only for times strictly between 23:59:50 and 23:59:59.
        /// </summary>
        private TimeSpan moStartTimeStamp = new TimeSpan(23, 59, 50);        
        private TimeSpan moEndTimeStamp = new TimeSpan(23, 59, 59);
        private const string UI_FOOTER_LOG = "©2020 Telvimex Diabetes Care ACCU-CHEK and ACCU-CHEK SMARTPIX are trademarks of Telvimex.";
        private const string PEN_DATA_XML_NAME = "PenData.xml";

        /// <summary>
        /// Time of the last successful transfer or cleanup; DateTime.MinValue until either has
        /// happened, which CheckIfDeleteOutDatedFiles treats as a reason to delete at once.
        /// </summary>
        private DateTime mdtLastDataReceivedDate;

        #endregion Variables

        #region Services

        private IPenConnectionService moPenConnectionService;
        private ISmartPixConnectionService moSmartPixConnectionService;
        private IStorageService moStorageService;
        private ISettingsService moSettingsService;
        private IOperatingSystemService moOperatingSystemService;
        private IDrasaLioService moDrasaLioService;
        private ILoggingService moLoggingService;
        private IMvxMessenger moMessenger;
        #endregion Services

        /// <summary>
        /// Records from the latest pen readout; null after a failed read, and kept between loop
        /// passes.
        /// </summary>
        private List<cPenConnectionService.RecordData> mcolDrasaLioData;

        /// <summary>
        /// Path of the last written transfer file; DeleteOutdatedFiles also reuses this field for
        /// the path it deletes.
        /// </summary>
        private string mtFileLocation;

        public bool Run
        {
            get => mbRun;
            set => mbRun = value;
        }
        /// <summary>
        /// Checked at the top of each loop pass; while true, the loop only waits 200 ms and skips
        /// device polling and the cleanup check.
        /// </summary>
        public bool Pause { get; set; }
        public bool UpdateAccepted { get; set; }

        public cSchedulerService(IStorageService poStorageService, ISettingsService poSettingService, IPenConnectionService poPenConnectionService, ISmartPixConnectionService poSmartPixConnectionService, IOperatingSystemService poOperatingSystemService, IDrasaLioService poDrasaLioService, IMvxMessenger poMvxMessenger, ILoggingService poLoggingService)
        {
            moStorageService = poStorageService;
            moSettingsService = poSettingService;
            moPenConnectionService = poPenConnectionService;
            moSmartPixConnectionService = poSmartPixConnectionService;
            moOperatingSystemService = poOperatingSystemService;
            moDrasaLioService = poDrasaLioService;
            moMessenger = poMvxMessenger;
            moLoggingService = poLoggingService;
        }

        /// <summary>
        /// Start background scheduler serivce.
        /// </summary>
        /// <returns></returns>
        public async void StartService()
        {
            moLoggingService.LogInfo(cLoggingMessages.LOGMSG_PLUGIN_START);
            moLoggingService.LogInfo(cLoggingMessages.LOGMSG_DRASALIO_VERSION + moOperatingSystemService.GetVersion());
            moLoggingService.LogInfo(UI_FOOTER_LOG);

            // The loop below runs until StopService clears this flag; because the method is async
            // void, callers get no task and control returns to them at the first await.
            mbRun = true;
            UpdateAccepted = false;
            // With pbIsStarted true, old transfer files are removed on every start whatever the last
            // readout time.
            CheckIfDeleteOutDatedFiles(true);
            while (mbRun)
            {
                if (Pause)
                {
                    await Task.Delay(200).ConfigureAwait(true);
                    continue;
                }

                // Pad state is polled before pen state, both on the thread pool; with
                // ConfigureAwait(false) the rest of the pass may continue on a pool thread.
                mbPadConnected = await Task.Run(moPenConnectionService.GetNFCPadConnectionState).ConfigureAwait(false);
                mbPenConnected = await Task.Run(moPenConnectionService.GetPenConnectionState).ConfigureAwait(false);

                if (!mbPenConnected)
                {
                    // A force request made while no pen is attached is dropped, not kept for the
                    // next connection.
                    mbForceReadout = false;

                    // Only a change since the previous pass publishes a message and brings the
                    // application forward; a steady disconnection just runs the cleanup check each
                    // pass.
                    if (ConnectionStateChanged())
                    {
                        cConnectionStateChangedMessage loConnectionStateChangedMessage = new cConnectionStateChangedMessage(this, mbPenConnected, PENDATA_READING, mbPadConnected);
                        moMessenger.Publish(loConnectionStateChangedMessage);

                        // Show SmartPix app when pen is disconnected.
                        moOperatingSystemService.ShowApplication();
                    }

                    // Called on every pass without a pen, so the nightly window is checked about
                    // once a second.
                    CheckIfDeleteOutDatedFiles(false);
                }
                else if (ConnectionStateChanged() || mbForceReadout) // pen connected
                {
                    // ConnectionStateChanged is evaluated before mbForceReadout, so the last
                    // states are updated even on a forced readout. A pen that stays connected is
                    // read only once, until it is reconnected or ForceReadout is called.
                    mbForceReadout = false;

                    // Show SmartPix app when pen is connected.
                    moOperatingSystemService.ShowApplication();

                    // The configured application path is checked before reading; if it is invalid,
                    // the pen is not read and a path-not-valid message is published instead.
                    if (moOperatingSystemService.CheckForValidSmartPixPath(moSettingsService.GetSettingsFromStorage().SmartPixLocation))
                    {
                        // clear "Pen is connected label"
                        cConnectionStateChangedMessage loReadingMessage = new cConnectionStateChangedMessage(this, mbPenConnected, PENDATA_READING, mbPadConnected, true);
                        // This message carries true and the PENDATA_READING text before the
                        // readout; the one after it carries the pen serial number and false.
                        moMessenger.Publish(loReadingMessage);

                        // Outcomes: a non-empty list is written to a file and handed off; null
                        // without cancellation publishes a pen-reading error; a cancellation
                        // resets the cancel flag; a non-null empty list without cancellation does
                        // nothing further.
                        mcolDrasaLioData = await Task.Run(moPenConnectionService.ReadOutPen).ConfigureAwait(false);
                       
                        cConnectionStateChangedMessage loConnectionStateChangedMessage = new cConnectionStateChangedMessage(this, mbPenConnected, moPenConnectionService.PenSerialNumber, mbPadConnected, false);
                        moMessenger.Publish(loConnectionStateChangedMessage); // clear "Pen is connected label"
                        // Read after the readout, so it reflects a cancel made during the
                        // transfer.
                        bool lbCancel = moPenConnectionService.CanceldTransferring;
                        // if readout is successful
                        if (mcolDrasaLioData != null && mcolDrasaLioData.Count > 0)
                        {
                            cPenData loPenData = moPenConnectionService.PenDataObject;

                            // create new xml-file for SmartPix
                            try
                            {
                                // CreateXMLFile rethrows write failures after logging; catching
                                // them here keeps the loop running.
                                mtFileLocation = moSmartPixConnectionService.CreateXMLFile(mcolDrasaLioData, loPenData);
                            }
                            catch (Exception)
                            {
                                // CreateXMLFile has logged why the file could not be written, e.g. a
                                // read-only PenData.xml. SmartPix is not started then.
                                mtFileLocation = string.Empty;
                            }

                            // start SmartPix application
                            if (mtFileLocation.Length > 0 && moSmartPixConnectionService.StartSmartPix(mtFileLocation))
                            {
                                //Save serialNumber,lastReadoutIndex and LastReadoutDatetime
                                string lsSerialNumber = moPenConnectionService.PenSerialNumber;
                                // Index and time are stored by two overloads of UpdateLastReadOut,
                                // keyed by pen serial number and application location, and only
                                // once the application has been started.
                                moStorageService.UpdateLastReadOut(lsSerialNumber, moPenConnectionService.LastReadoutIndex, moSettingsService.GetSettingsFromStorage().SmartPixLocation);
                                moStorageService.UpdateLastReadOut(lsSerialNumber, moPenConnectionService.LastReadoutDateTime, moSettingsService.GetSettingsFromStorage().SmartPixLocation);

                                // Also restarts the 48-hour period checked by
                                // CheckIfDeleteOutDatedFiles.
                                SetLocalLastReadOut(DateTime.Now);
                            }
                        }
                        else if (mcolDrasaLioData == null && !lbCancel)
                        {
                            cErrorOccuredMessage loErrorOccuredMessage = new cErrorOccuredMessage(this, cErrorOccuredMessage.eErrorType.PenReadingError);
                            moMessenger.Publish(loErrorOccuredMessage);
                        }
                        else if(lbCancel)
                        {
                            // Cleared so the next readout is not treated as cancelled.
                            moPenConnectionService.CanceldTransferring = false;
                        }
                    }
                    else
                    {
                        cSmartPixPathNotValidMessage loSmartPixPathNotValid = new cSmartPixPathNotValidMessage(this, true);
                        moMessenger.Publish(loSmartPixPathNotValid);
                    }
                }

                // Blocks the current thread for about one second between passes, which sets the
                // polling rate.
                System.Threading.Thread.Sleep(1000);
            }
        }

        public void StopService()
        {
            moLoggingService.LogInfo(cLoggingMessages.LOGMSG_PLUGIN_EXIT);
            // The loop sees the cleared flag at its next check, so a pass already in progress
            // finishes first.
            mbRun = false;
        }

        public void ForceReadout()
        {
            mbForceReadout = true;
        }

        /// <summary>
        /// Does nothing unless DeleteTransferFilesEnabled is set. Otherwise it deletes at once on
        /// start or when no transfer or cleanup has happened yet, and later only inside the
        /// pre-midnight window once the last one is over 48 hours old. Example: last readout day 1
        /// at 10:00 and a check on day 3 at 23:59:55; now minus 48 hours is day 1 at 23:59:55,
        /// later than 10:00, so files are deleted.
        /// </summary>
        public void CheckIfDeleteOutDatedFiles(bool pbIsStarted)
        {
            if (moSettingsService.GetSettingsFromStorage().DeleteTransferFilesEnabled == true)
            {
                if (mdtLastDataReceivedDate == DateTime.MinValue || pbIsStarted)
                {
                    DeleteOutdatedFiles();
                }
                else
                {
                    TimeSpan ltCurrentTime = DateTime.Now.TimeOfDay;
                    if (ltCurrentTime.CompareTo(moStartTimeStamp) == 1 && ltCurrentTime.CompareTo(moEndTimeStamp) == -1)
                    {
                        if (DateTime.Now.AddHours(-48).CompareTo(mdtLastDataReceivedDate) > 0)
                        {
                            // DeleteOutdatedFiles sets the timestamp to now, so the remaining
                            // passes in the same window do not delete again.
                            DeleteOutdatedFiles();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when either state differs from the last seen one. It logs each change,
        /// adding the serial number to a pen disconnect, and stores the current states; a second
        /// call in the same pass therefore returns false.
        /// </summary>
        private bool ConnectionStateChanged()
        {
            if (mbLastPadConnected == mbPadConnected && mbLastPenConnected == mbPenConnected)
                return false;

            if (mbPadConnected != mbLastPadConnected)
            {
                string lsText = mbPadConnected ? cLoggingMessages.LOGMSG_PAD_CONNECTED : cLoggingMessages.LOGMSG_PAD_DISCONNECTED;
                moLoggingService.LogInfo(lsText);
            }

            if (mbPenConnected != mbLastPenConnected)
            {
                string lsText = mbPenConnected ? cLoggingMessages.LOGMSG_PEN_CONNECTED : cLoggingMessages.LOGMSG_PEN_DISCONNECTED + moPenConnectionService.PenSerialNumber;
                moLoggingService.LogInfo(lsText);
            }

            mbLastPenConnected = mbPenConnected;
            mbLastPadConnected = mbPadConnected;
            return true;
        }

        public void DeleteOutdatedFiles()
        {
            try
            {
                // delete PenData.xml file from storage
                mtFileLocation = moOperatingSystemService.GetSavePathFromSPIni(moSettingsService.GetSettingsFromStorage().SmartPixLocation);
                // The save path comes from the application's INI via the configured location. A
                // path equal to the local folder gets the file directly in it; any other path gets
                // the subfolder from the OS service plus the file name from the logging constants.
                if (mtFileLocation.Equals(moOperatingSystemService.GetLocalFolderPath(), StringComparison.Ordinal))
                {
                    mtFileLocation = Path.Combine(mtFileLocation, PEN_DATA_XML_NAME);
                }
                else
                {
                    mtFileLocation = Path.Combine(mtFileLocation, moOperatingSystemService.GetJALDETIA_PEN_SUBFOLDER_PATH() + cLoggingMessages.ACSPIX_FILENAME);
                }

                // Only an existing file is deleted; a missing one is skipped without error.
                if (mtFileLocation != null && File.Exists(mtFileLocation))
                {
                    File.Delete(mtFileLocation);
                }
            }
            // Any failure is caught, e.g. a read-only file, denied access or no save path, since an
            // exception here would end the scheduler loop.
            catch (Exception loEx)
            {
                moLoggingService.LogException("Error while deleting old files", loEx);
            }

            // Runs even after a failed deletion, so the 48-hour period restarts in either case.
            SetLocalLastReadOut(DateTime.Now);
        }

        public void SetLocalLastReadOut(DateTime pdtLastReadOut)
        {
            // The same timestamp is exposed through LocalLastReadOut and is compared in
            // CheckIfDeleteOutDatedFiles.
            mdtLastDataReceivedDate = pdtLastReadOut;
        }

        public DateTime LocalLastReadOut
        {
            get => mdtLastDataReceivedDate;
        }

        public void LogTaskCanceledCauseOfUpdate(Exception poEx)
        {
            moLoggingService.LogException("Task is canceled during an update is proceeded", poEx);
        }
    }
}
