/*
 * Fills Version once, at construction, by formatting the operating-system service's version into
 * the localized UI_Version text. With a null service, Version stays null and no property change is
 * raised.
 */
using MvvmCross.ViewModels;
using Dorbetia.DrasaLio.Services;
using Dorbetia.DrasaLio.UI.Core.Localization;
using Dorbetia.DrasaLio.UI.Core.ViewModel.Base;

namespace Dorbetia.DrasaLio.UI.Core.ViewModel
{
    public class cAboutViewModel : cDrasaLioViewBaseViewModel
    {
        private string mtVersion;

        public string Version
        {
            get => mtVersion;
            set => SetProperty(ref mtVersion, value);
        }

        public cAboutViewModel(IOperatingSystemService poOperatingSystemservice)
        {
            if (poOperatingSystemservice is not null)
            {
                Version = string.Format(DrasaLioTranslation.UI_Version, poOperatingSystemservice.GetVersion());
            }
        }
    }
}
