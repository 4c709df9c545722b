/*
 * Runs the main shell: it tracks which child view is shown, keeps the user in settings until they
 * are saved with a valid SmartPix path, and reacts to messenger messages about connection state,
 * errors, transfers, invalid paths and updates. ViewAppeared wires up every subscription, then
 * either starts the work through StartWork or locks the user in and sends them to settings through
 * CheckSettingsOrSmartPixMissing. A later successful save lifts the lock through the SettingsSaved
 * handler. The update dialogs and the transfer handling pause the scheduler and resume it in
 * finally blocks.
 */
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Plugin.Messenger;
using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.Models.DrasaLioEventArgs;
using Dorbetia.DrasaLio.Models.Messages;
using Dorbetia.DrasaLio.Services;
using Dorbetia.DrasaLio.Services.Implementation;
using Dorbetia.DrasaLio.UI.Core.Localization;
using Dorbetia.DrasaLio.UI.Core.ViewModel.Base;
using System;
using System.Threading.Tasks;

namespace Dorbetia.DrasaLio.UI.Core.ViewModel
{
    public class cMainViewModel : cDrasaLioViewBaseViewModel
    {
        /// <summary>
        /// This flag is static and private, so only this class changes it. It is cleared while the
        /// settings are unsaved or the SmartPix path is invalid, and set back once both checks pass.
        /// </summary>
        private static bool mbIsNavigationFromSettingsPossible = true;

        private IMvxNavigationService moMvxNavigationService;
        private IOperatingSystemService moOperatingSystemService;
        private IMvxMessenger moMvxMessanger;
        private MvxSubscriptionToken moConnectionStateChangedMessageToken;
        private MvxSubscriptionToken moErrorOccuredMessageToken;
        private MvxSubscriptionToken moTransferCompleteMessageToken;
        private MvxSubscriptionToken moSmartPixPathNotValidMessageToken;
        private MvxSubscriptionToken moUpdateAvailableMessageToken;
        private IDialogService moDialogService;
        private ISettingsService moSettingsService;
        private ISchedulerService moSchedulerService;
        private IUpdateService moUpdateService;
        private Task moUpdateCheckTask;
        /// <summary>
        /// Result of the last path check made by AreSettingsValid, which is the only place it is
        /// written.
        /// </summary>
        private bool mbValidSmartPixPath;

        /// <summary>
        /// Within this class it changes only in the AfterNavigate handler. BeforeNavigate and
        /// OnConnectionStateChanged read it to know which child view is showing.
        /// </summary>
        private eViews meCurrentView;

        public eViews CurrentView
        {
            get => meCurrentView;
            set => SetProperty(ref meCurrentView, value);
        }

        /// <summary>
        /// Only stores the services. Nothing is subscribed until ViewAppeared, so messages
        /// published before then do not reach this instance.
        /// </summary>
        public cMainViewModel(IMvxNavigationService poNavigationService,
                              IOperatingSystemService poOperatingSystemService,
                              IMvxMessenger poMvxMessenger,
                              IDialogService poDialogService,
                              ISettingsService poSettingsService,
                              ISchedulerService poSchedulerService,
                              IUpdateService poUpdateService)
        {
            moMvxNavigationService = poNavigationService;
            moOperatingSystemService = poOperatingSystemService;

            moMvxMessanger = poMvxMessenger;

            moDialogService = poDialogService;
            moSettingsService = poSettingsService;
            moSchedulerService = poSchedulerService;
            moUpdateService = poUpdateService;
        }

        /// <summary>
        /// Maps the type of the view model just shown to eViews by exact type match. A navigation
        /// with no view model, or to any other type, leaves CurrentView as it was; for example,
        /// showing cAboutViewModel sets eViews.About.
        /// </summary>
        private void MoMvxNavigationService_AfterNavigate(object poSender, IMvxNavigateEventArgs poEventArgs)
        {
            Type oViewModelType = poEventArgs.ViewModel?.GetType();

            if (oViewModelType is null)
            {
                return;
            }

            if (oViewModelType.Equals(typeof(cStatusViewModel)))
            {
                CurrentView = eViews.Status;
            }
            else if (oViewModelType.Equals(typeof(cSettingsViewModel)))
            {
                CurrentView = eViews.Settings;
            }
            else if (oViewModelType.Equals(typeof(cAboutViewModel)))
            {
                CurrentView = eViews.About;
            }
        }

        /// <summary>
        /// Asks the update service about the running version and takes one of three paths: a
        /// blocking update, an optional update, or none. pbButtonCheck is true for the settings
        /// button's message and false for the startup check, and it matters only in the none case,
        /// where it decides whether a message is shown.
        /// </summary>
        private async Task CheckForUpdates(bool pbButtonCheck)
        {
            cUpdateInfo oUpdateInfo = moUpdateService.IsUpdateAvailable(moOperatingSystemService.GetVersion());

            // A blocking update offers no cancel choice and ignores the dialog result: once the
            // dialog closes, the update runs, the scheduler stops and the application exits.
            if (oUpdateInfo is not null && oUpdateInfo.Block)
            {
                try
                {
                    moSchedulerService.Pause = true;
                    // ConfigureAwait(false) lets the code after the dialog continue on a pool
                    // thread, so the update and exit calls that follow are not tied to the UI
                    // thread.
                    await moDialogService.UpdateAvailable(DrasaLioTranslation.UI_UpdateAvailable_Titel, oUpdateInfo.UpdateMessage, false).ConfigureAwait(false);
                }
                finally
                {
                    // Resumed here, before PerformUpdate runs, even if the dialog throws.
                    moSchedulerService.Pause = false;
                }

                moUpdateService.PerformUpdate(oUpdateInfo);
                moSchedulerService.StopService();
                moOperatingSystemService.ExitApplication();
            }
            else if (oUpdateInfo is not null)
            {
                try
                {
                    moSchedulerService.Pause = true;
                    bool bInstallUpdate = await OnUpdateAvailable(oUpdateInfo.UpdateMessage).ConfigureAwait(false);

                    // Accepting runs the same update, stop and exit sequence as the blocking case.
                    // Declining is only logged.
                    if (bInstallUpdate)
                    {
                        moUpdateService.PerformUpdate(oUpdateInfo);
                        moSchedulerService.StopService();
                        moOperatingSystemService.ExitApplication();
                    }
                    else
                    {
                        moUpdateService.LogUpdateDismissed();
                    }
                }
                finally
                {
                    moSchedulerService.Pause = false;
                }
            }
            else
            {
                if (pbButtonCheck)
                {
                    ShowDisplayMessage(DrasaLioTranslation.UI_NoUpdateAvailable_Titel, DrasaLioTranslation.UI_NoUpdateAvailable_Message, false);
                }
            }
        }

        /// <summary>
        /// Messenger handlers return void, so this async void wrapper bridges to the task-returning
        /// check and passes ButtonPressed on unchanged.
        /// </summary>
        private async void OnUpdateCheck(cUpdateAvailableMessage poUpdateAvailableMessage)
        {
            await CheckForUpdates(poUpdateAvailableMessage.ButtonPressed).ConfigureAwait(false);
        }

        private void OnInvalidSmartPixPath(cSmartPixPathNotValidMessage poSmartPixPathNotValidMessage)
        {
            CheckSettingsOrSmartPixMissing();
        }

        /// <summary>
        /// Shared path for a failed startup check and for a cSmartPixPathNotValidMessage: it stops
        /// the scheduler, sets the static lock, shows one of two messages and moves to settings.
        /// The lock is set before navigating, so when the user is already on settings,
        /// BeforeNavigate cancels this navigation and they stay there.
        /// </summary>
        private void CheckSettingsOrSmartPixMissing()
        {
            moSchedulerService.StopService();
            mbIsNavigationFromSettingsPossible = false;

            cSettings oSettings = moSettingsService.GetSettingsFromStorage();
            // IsSavedByUser separates a first run, which gets the "not saved" text, from saved
            // settings whose SmartPix path no longer passes the check, which get the invalid-path
            // text.
            if (oSettings.IsSavedByUser)
            {
                ShowDisplayMessage(DrasaLioTranslation.UI_SmartPix_InvalidPath_Titel, DrasaLioTranslation.UI_SmartPix_InvalidPath_Message, false);
            }
            else
            {
                ShowDisplayMessage(DrasaLioTranslation.UI_Settings_Not_Saved_Title, DrasaLioTranslation.UI_Settings_Not_Saved_Message, false);
            }
            moMvxNavigationService.Navigate<cSettingsViewModel>();
        }

        /// <summary>
        /// The scheduler is paused while the status view model's static handler runs, and is
        /// resumed in finally even if that handler throws.
        /// </summary>
        private async void OnTransferComplete(cTransferCompleteMessage poTransferCompleteMessage)
        {
            try
            {
                moSchedulerService.Pause = true;
                await cStatusViewModel.OnTransferComplete(poTransferCompleteMessage).ConfigureAwait(false);
            }
            finally
            {
                moSchedulerService.Pause = false;
            }
        }

        /// <summary>
        /// Forwards straight to the status view model's static handler, without pausing the
        /// scheduler.
        /// </summary>
        private void OnErrorOccured(cErrorOccuredMessage poErrorOccuredMessage)
        {
            cStatusViewModel.OnErrorOccured(poErrorOccuredMessage);
        }

        /// <summary>
        /// Passes true so the dialog offers a cancel choice. A true result means the user agreed to
        /// install.
        /// </summary>
        private async Task<bool> OnUpdateAvailable(string ptUpdateMessage)
        {
            return await moDialogService.UpdateAvailable(DrasaLioTranslation.UI_UpdateAvailable_Titel, ptUpdateMessage, true).ConfigureAwait(false);
        }

        /// <summary>
        /// While locked, every navigation away from settings is cancelled; only a save that passes
        /// both checks lifts the lock. The checks only choose which message to show, and none is
        /// shown when both pass.
        /// </summary>
        private void MoMvxNavigationService_BeforeNavigate(object poSender, IMvxNavigateEventArgs poEventArguments)
        {
            // Reads the stored settings rather than the form's copy, so unsaved edits do not
            // count. Navigation into settings from another view is never blocked, because the test
            // starts with CurrentView.
            if (CurrentView == eViews.Settings && !mbIsNavigationFromSettingsPossible)
            {
                poEventArguments.Cancel = true;
                cSettings oSettings = moSettingsService.GetSettingsFromStorage();
                if (!oSettings.IsSavedByUser)
                {
                    ShowDisplayMessage(DrasaLioTranslation.UI_Settings_Not_Saved_Title, DrasaLioTranslation.UI_Settings_Not_Saved_Message, false);
                }
                else
                {
                    if (!moOperatingSystemService.CheckForValidSmartPixPath(oSettings.SmartPixLocation))
                    {
                        ShowDisplayMessage(DrasaLioTranslation.UI_SmartPix_InvalidPath_Titel, DrasaLioTranslation.UI_SmartPix_InvalidPath_Message, false);
                    }
                }
            }
        }

        /// <summary>
        /// Because this is async void, callers continue at once; CheckSettingsOrSmartPixMissing,
        /// for example, may navigate before the message is closed. The dialog's result is
        /// discarded.
        /// </summary>
        private async void ShowDisplayMessage(string ptTitel, string ptMessage, bool pbDisplayCancel)
        {
            await moDialogService.DisplayMessage(ptTitel, ptMessage, pbDisplayCancel).ConfigureAwait(true);
        }

        /// <summary>
        /// Ignored while the settings lock holds. Off the status view, it only navigates there and
        /// does not forward this message; on the status view, the same message feeds both the
        /// connection-state handler and the reading-state handler.
        /// </summary>
        private void OnConnectionStateChanged(cConnectionStateChangedMessage poConnectionStateMessage)
        {
            if (mbIsNavigationFromSettingsPossible)
            {
                if (CurrentView != eViews.Status)
                {
                    OnStatusClicked();
                    return;
                }
                cStatusViewModel.OnConnectionStateChanged(poConnectionStateMessage);
                cStatusViewModel.OnReadingStateChanged(poConnectionStateMessage);
            }
        }

        /// <summary>
        /// Starts the program's work once the main view and its content control exist. Messages
        /// are delivered on the main thread, since the scheduler publishes from pool threads and
        /// the handlers navigate and open dialogs.
        /// </summary>
        public override void ViewAppeared()
        {
            base.ViewAppeared();
            moConnectionStateChangedMessageToken = moMvxMessanger.SubscribeOnMainThread<cConnectionStateChangedMessage>(OnConnectionStateChanged);
            moErrorOccuredMessageToken = moMvxMessanger.SubscribeOnMainThread<cErrorOccuredMessage>(OnErrorOccured);
            moTransferCompleteMessageToken = moMvxMessanger.SubscribeOnMainThread<cTransferCompleteMessage>(OnTransferComplete);
            moSmartPixPathNotValidMessageToken = moMvxMessanger.SubscribeOnMainThread<cSmartPixPathNotValidMessage>(OnInvalidSmartPixPath);
            moUpdateAvailableMessageToken = moMvxMessanger.SubscribeOnMainThread<cUpdateAvailableMessage>(OnUpdateCheck);
            moMvxNavigationService.AfterNavigate += MoMvxNavigationService_AfterNavigate;
            moMvxNavigationService.BeforeNavigate += MoMvxNavigationService_BeforeNavigate;
            moSettingsService.SettingsSaved += MoSettingsService_SettingsSaved;

            // Valid settings go straight to work; anything else locks the user in settings.
            if (AreSettingsValid())
            {
                StartWork();
            }
            else
            {
                CheckSettingsOrSmartPixMissing();
            }

            // Off the UI thread, since the check downloads the update info; silent when there is none.
            moUpdateCheckTask = Task.Run(() => CheckForUpdates(false));
        }

        /// <summary>
        /// True when the stored settings were saved by the user and hold a valid SmartPix path.
        /// </summary>
        private bool AreSettingsValid()
        {
            cSettings oSettings = moSettingsService.GetSettingsFromStorage();
            mbValidSmartPixPath = moOperatingSystemService.CheckForValidSmartPixPath(oSettings.SmartPixLocation);
            // Both parts are required: saved settings with an invalid exe path give false, and so
            // does a valid path in settings the user never saved. The path check runs in every
            // case, so the field is always refreshed.
            return oSettings.IsSavedByUser && mbValidSmartPixPath;
        }

        /// <summary>
        /// Lifts the settings lock, shows the status view and starts the scheduler unless its loop
        /// already runs.
        /// </summary>
        private void StartWork()
        {
            // The lock is cleared before navigating, so BeforeNavigate lets the move from settings
            // to status through.
            mbIsNavigationFromSettingsPossible = true;
            moMvxNavigationService.Navigate<cStatusViewModel>();
            // Checking Run keeps StartService from being called on a loop that is already running.
            if (!moSchedulerService.Run)
            {
                moSchedulerService.StartService();
            }
        }

        /// <summary>
        /// Finishes the setup: while locked, a successful save that now passes both checks starts
        /// the work.
        /// </summary>
        private void MoSettingsService_SettingsSaved(object poSender, EventArgs poEventArgs)
        {
            // Only a BooleanEventArgs with Value true counts as a successful save. Any other
            // argument type, a false value, or a save while unlocked is ignored, so ordinary saves
            // during normal work restart nothing. For example, a locked view with a successful
            // save and a now-valid path calls StartWork, while the same save with a bad path
            // leaves the lock in place.
            if (!mbIsNavigationFromSettingsPossible && poEventArgs is BooleanEventArgs oSaveResult && oSaveResult.Value && AreSettingsValid())
            {
                StartWork();
            }
        }

        /// <summary>
        /// Detaches the navigation handlers, the settings handler and all five messenger
        /// subscriptions so this instance stops receiving events.
        /// </summary>
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            moMvxNavigationService.AfterNavigate -= MoMvxNavigationService_AfterNavigate;
            moMvxNavigationService.BeforeNavigate -= MoMvxNavigationService_BeforeNavigate;
            moSettingsService.SettingsSaved -= MoSettingsService_SettingsSaved;

            moMvxMessanger.Unsubscribe<cConnectionStateChangedMessage>(moConnectionStateChangedMessageToken);
            moMvxMessanger.Unsubscribe<cErrorOccuredMessage>(moErrorOccuredMessageToken);
            moMvxMessanger.Unsubscribe<cTransferCompleteMessage>(moTransferCompleteMessageToken);
            moMvxMessanger.Unsubscribe<cSmartPixPathNotValidMessage>(moSmartPixPathNotValidMessageToken);
            moMvxMessanger.Unsubscribe<cUpdateAvailableMessage>(moUpdateAvailableMessageToken);
        }

        private MvxCommand moStatusCommand;

        public MvxCommand StatusCommand
        {
            // The command is created on first read and cached. The setter replaces it and raises a
            // change notification; the other commands follow the same pattern.
            get => moStatusCommand ?? (moStatusCommand = new MvxCommand(OnStatusClicked));
            set => SetProperty(ref moStatusCommand, value);
        }

        private void OnStatusClicked()
        {
            moMvxNavigationService.Navigate<cStatusViewModel>();
        }

        private MvxCommand moSettingsCommand;

        public MvxCommand SettingsCommand
        {
            get => moSettingsCommand ?? (moSettingsCommand = new MvxCommand(OnSettingsClicked));
            set => SetProperty(ref moSettingsCommand, value);
        }

        private void OnSettingsClicked()
        {
            moMvxNavigationService.Navigate<cSettingsViewModel>();
        }

        private MvxCommand moAboutCommand;

        public MvxCommand AboutCommand
        {
            get => moAboutCommand ?? (moAboutCommand = new MvxCommand(OnAboutClicked));
            set => SetProperty(ref moAboutCommand, value);
        }

        private void OnAboutClicked()
        {
            moMvxNavigationService.Navigate<cAboutViewModel>();
        }

        private MvxCommand moCloseCommand;

        public MvxCommand CloseCommand
        {
            get => moCloseCommand ?? (moCloseCommand = new MvxCommand(OnCloseClicked));
            set => SetProperty(ref moCloseCommand, value);
        }
        /// <summary>
        /// Only hides the window; unlike ExitCommand, it does not stop the scheduler.
        /// </summary>
        private void OnCloseClicked()
        {
            moOperatingSystemService.HideApplication();
        }

        private MvxAsyncCommand moExitCommand;

        public MvxAsyncCommand ExitCommand
        {
            get => moExitCommand ?? (moExitCommand = new MvxAsyncCommand(OnExitClicked));
            set => SetProperty(ref moExitCommand, value);
        }

        /// <summary>
        /// Exits only after the user confirms in a dialog that offers cancel. The scheduler is
        /// stopped before the exit call, in the same order as the update paths.
        /// </summary>
        private async Task OnExitClicked()
        {
            bool bExit = await moDialogService.DisplayMessage(DrasaLioTranslation.UI_ConfirmExit, DrasaLioTranslation.UI_ConfirmExitMessage, true).ConfigureAwait(true);
            if (bExit)
            {
                moSchedulerService.StopService();
                moOperatingSystemService.ExitApplication();
            }
        }

        private MvxCommand moMinimizeApplicationCommand;

        /// <summary>
        /// Get-only, unlike the other commands, so it cannot be replaced.
        /// </summary>
        public MvxCommand MinimizeApplicationCommand => moMinimizeApplicationCommand ?? (moMinimizeApplicationCommand = new MvxCommand(OnMinimizeApplicationClicked));

        private void OnMinimizeApplicationClicked()
        {
            moOperatingSystemService.MinimizeApplication();
        }
    }
}
