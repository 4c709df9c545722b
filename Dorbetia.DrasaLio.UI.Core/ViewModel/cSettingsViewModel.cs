/*
 * Edits the stored settings in place. Initialize loads them, fills the language list, selects the
 * stored language and checks the SmartPix path. The commands change the path, request an update
 * check by publishing a message, and save; saving sets IsSavedByUser, applies the language and
 * writes the object back through the settings service.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.Models.Messages;
using Dorbetia.DrasaLio.Services;
using Dorbetia.DrasaLio.UI.Core.ViewModel.Base;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;

namespace Dorbetia.DrasaLio.UI.Core.ViewModel
{
    public class cSettingsViewModel : cDrasaLioViewBaseViewModel
    {
        private IOperatingSystemService moOperatingSystemService;
        private ISettingsService moSettingsService;
        private ILocalizationService moLocalizationService;
        private IMvxMessenger moMessenger;

        /// <summary>
        /// Holds what GetSettingsFromStorage returned. Bindings and commands change it directly,
        /// and only OnSaveClicked writes it back.
        /// </summary>
        private cSettings moSettings;
        private List<cLocale> mcolLanguages;
        private bool mbIsSmartPixLocationValid;

        public cSettingsViewModel(IOperatingSystemService poOperatingSystemService,
                                  ISettingsService poSettingsService,
                                  ILocalizationService poLocalizationService,
                                  IMvxMessenger poMvxMessenger)
        {
            moOperatingSystemService = poOperatingSystemService;
            moLocalizationService = poLocalizationService;
            moSettingsService = poSettingsService;
            moMessenger = poMvxMessenger;
        }

        /// <summary>
        /// Settings and Languages must be set before the language lookup, because both the lookup
        /// and the UserLanguageForUI getter dereference them.
        /// </summary>
        public override Task Initialize()
        {
            moSettings = moSettingsService.GetSettingsFromStorage();

            Languages = moLocalizationService.SupportedLanguages;
            GetLanguageFromSupportedList();
            IsSmartPixLocationValid = moOperatingSystemService.CheckForValidSmartPixPath(moSettings.SmartPixLocation);
            return base.Initialize();
        }

        private void GetLanguageFromSupportedList()
        {
            // The stored language may be a short code or a full name: values under five characters
            // are matched against IsoTwoLetterLanguageName, longer ones against LanguageName.
            // Because the setter stores LanguageName, a match on a code such as "en" rewrites it
            // as the full name; no match yields null, which the setter ignores.
            if (!string.IsNullOrEmpty(moSettings.UserLanguage) && moSettings.UserLanguage.Length < 5)
            {
                UserLanguageForUI = Languages.Where(x => x.IsoTwoLetterLanguageName.Equals(moSettings.UserLanguage, System.StringComparison.Ordinal)).FirstOrDefault();
            }
            else
            {
                UserLanguageForUI = Languages.Where(x => x.LanguageName.Equals(moSettings.UserLanguage, System.StringComparison.Ordinal)).FirstOrDefault();
            }
        }

        public cSettings Settings
        {
            get => moSettings;
            set => SetProperty(ref moSettings, value);
        }

        public List<cLocale> Languages
        {
            get => mcolLanguages;
            private set => SetProperty(ref mcolLanguages, value);
        }

        public cLocale UserLanguageForUI
        {
            get
            {
                // Matches by LanguageName with an ordinal, case-sensitive comparison, so it
                // returns null until the stored value holds a full name.
                return mcolLanguages.Where(x => x.LanguageName.Equals(moSettings.UserLanguage, System.StringComparison.Ordinal)).FirstOrDefault();
            }
            set
            {
                // Null is ignored, so a cleared selection keeps the previous language. The change
                // is raised by hand because the value is computed.
                if (value is not null)
                {
                    moSettings.UserLanguage = value.LanguageName;
                    RaisePropertyChanged(nameof(UserLanguageForUI));
                }
            }
        }

        public bool IsSmartPixLocationValid
        {
            get => mbIsSmartPixLocationValid;
            set => SetProperty(ref mbIsSmartPixLocationValid, value);
        }

        private MvxCommand moChooseSmartPixCommand;

        public MvxCommand ChooseSmartPixCommand => moChooseSmartPixCommand ?? (moChooseSmartPixCommand = new MvxCommand(OnChooseSmartPixClicked));

        private void OnChooseSmartPixClicked()
        {
            string tSmartPixFullname = moOperatingSystemService.SelectSmartPixExe(Settings.SmartPixLocation);
            // An empty or blank result keeps the old path, but validity is checked again either
            // way.
            if (!string.IsNullOrWhiteSpace(tSmartPixFullname))
            {
                Settings.SmartPixLocation = tSmartPixFullname;
            }
            IsSmartPixLocationValid = moOperatingSystemService.CheckForValidSmartPixPath(Settings.SmartPixLocation);
        }

        private MvxCommand moCheckForUpdatesCommand;

        public MvxCommand CheckForUpdatesCommand => moCheckForUpdatesCommand ?? (moCheckForUpdatesCommand = new MvxCommand(OnCheckForUpdatesClicked));

        /// <summary>
        /// Does no check of its own: the main view model handles the message, and ButtonPressed set
        /// to true makes it report when no update exists.
        /// </summary>
        private void OnCheckForUpdatesClicked()
        {
            var oCheckVersionMessage = new cUpdateAvailableMessage(this,true);
            moMessenger.Publish(oCheckVersionMessage);
        }

        private MvxCommand moSaveCommand;

        public MvxCommand SaveCommand => moSaveCommand ?? (moSaveCommand = new MvxCommand(OnSaveClicked));

        private void OnSaveClicked()
        {
            // The flag is set before the write so storage records that the user saved. The
            // language is applied at once, before the write.
            Settings.IsSavedByUser = true;
            moLocalizationService.ApplyLanguage(Settings.UserLanguage);
            moSettingsService.SaveSettingsToStorage(Settings);
        }
    }
}
