/*
 * Message handlers write shared static state and then ask the instance built last to announce the
 * four properties, which only read that state. The forced-readout command goes to the scheduler
 * service. The transfer and error handlers resolve the dialog service from the IoC container and
 * show a dialog.
 */
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using Dorbetia.DrasaLio.Models.Messages;
using Dorbetia.DrasaLio.Services;
using Dorbetia.DrasaLio.UI.Core.Localization;
using Dorbetia.DrasaLio.UI.Core.ViewModel.Base;

namespace Dorbetia.DrasaLio.UI.Core.ViewModel
{
    /// <summary>
    /// Shows the pad and pen state. The state is kept static, so the calls of cMainViewModel work
    /// before a status view exists, and a status view created later shows the last state.
    /// </summary>
    public class cStatusViewModel : cDrasaLioViewBaseViewModel
    {
        /// <summary>
        /// Set by each constructor, so only the newest instance is notified; an older instance
        /// still bound to a view gets no change events.
        /// </summary>
        private static cStatusViewModel moCurrent;
        private static bool mbPadConnected;
        private static bool mbPenConnected;
        private static string mtPenSerialNumber;
        private static bool mbIsPenReading;

        private ISchedulerService moSchedulerService;

        public cStatusViewModel(ISchedulerService poSchedulerService)
        {
            moSchedulerService = poSchedulerService;
            moCurrent = this;
        }

        public bool PadConnected => mbPadConnected;

        public bool PenConnected => mbPenConnected;

        public string PenSerialNumber => mtPenSerialNumber;

        public bool IsPenReading => mbIsPenReading;

        private MvxCommand moForceReadoutCommand;

        /// <summary>
        /// Created on first read and then reused; it calls ForceReadout on the scheduler given to
        /// the constructor.
        /// </summary>
        public MvxCommand ForceReadoutCommand => moForceReadoutCommand ?? (moForceReadoutCommand = new MvxCommand(moSchedulerService.ForceReadout));

        /// <summary>
        /// Takes the pen state only when HasPenStateChanged and the pad state only when
        /// HasPadStateChanged.
        /// </summary>
        public static void OnConnectionStateChanged(cConnectionStateChangedMessage poMessage)
        {
            // A message in which only the pad changed leaves the pen's connection flag and serial
            // number as they were.
            if (poMessage.HasPenStateChanged)
            {
                mbPenConnected = poMessage.PenConnected;
                mtPenSerialNumber = poMessage.PenSerialNumber;
            }
            if (poMessage.HasPadStateChanged)
            {
                mbPadConnected = poMessage.PadConnected;
            }
            // With no instance built yet, the state is only stored and is shown once a status view
            // model reads it.
            moCurrent?.RaiseStateChanged();
        }

        /// <summary>
        /// Only IsPenReading is taken from this message; its connection flags are left alone.
        /// </summary>
        public static void OnReadingStateChanged(cConnectionStateChangedMessage poMessage)
        {
            mbIsPenReading = poMessage.IsPenReading;
            moCurrent?.RaiseStateChanged();
        }

        public static async Task OnTransferComplete(cTransferCompleteMessage poMessage)
        {
            // The dialog service runs the dialog modally, so this task completes only when the
            // user closes the transfer dialog.
            await Mvx.IoCProvider.Resolve<IDialogService>().TransferSuccessful(poMessage.EntrieOnPen, poMessage.Transfered).ConfigureAwait(false);
        }

        public static void OnErrorOccured(cErrorOccuredMessage poMessage)
        {
            // Other error types show nothing here.
            if (poMessage.ErrorType == cErrorOccuredMessage.eErrorType.PenReadingError)
            {
                // The dialog task is not awaited, so this returns while the message is still open;
                // false hides the cancel button.
                Mvx.IoCProvider.Resolve<IDialogService>().DisplayMessage(DrasaLioTranslation.UI_PenReadingError_Titel, DrasaLioTranslation.UI_PenReadingError_Message, false);
            }
        }

        /// <summary>
        /// All four names are raised on each change, including those whose value stayed the same.
        /// </summary>
        private void RaiseStateChanged()
        {
            RaisePropertyChanged(nameof(PadConnected));
            RaisePropertyChanged(nameof(PenConnected));
            RaisePropertyChanged(nameof(PenSerialNumber));
            RaisePropertyChanged(nameof(IsPenReading));
        }
    }
}
