using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.ResxLocalization;
using MvvmCross.ViewModels;
using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.Services;
using Dorbetia.DrasaLio.Services.Implementation;
using System.Reflection;

namespace Dorbetia.DrasaLio.UI.Core
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            MvxResxTextProvider oResxTextProvider = new MvxResxTextProvider(Localization.DrasaLioTranslation.ResourceManager);
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProvider>(oResxTextProvider);

            // cDrasaLio is registered by hand because the scan below only picks up types whose
            // names end in "Service".
            Mvx.IoCProvider.RegisterSingleton<IDrasaLio>(new DrasaLio.Services.Implementation.cDrasaLio());

            var oImplementationAssembly = typeof(cSettingsService).Assembly;
            // Every type in the implementation assembly ending in "Service" is bound to all of its
            // interfaces and created on first resolve.
            CreatableTypes(oImplementationAssembly)
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            Mvx.IoCProvider.RegisterSingleton<ILocalizationService>(new Localization.cLocalizationService());

            // The stored language is applied once at start, after the platform services are registered.
            Mvx.IoCProvider.Resolve<ILocalizationService>().ApplyLanguage(Mvx.IoCProvider.Resolve<ISettingsService>().GetSettingsFromStorage().UserLanguage);

            RegisterAppStart<ViewModel.cMainViewModel>();
        }
    }
}
