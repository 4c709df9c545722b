using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.Services;

namespace Dorbetia.DrasaLio.UI.Core.Localization
{
    /// <summary>
    /// Offers English and German and switches the texts of DrasaLioTranslation between them.
    /// </summary>
    public class cLocalizationService : ILocalizationService
    {
        public List<cLocale> SupportedLanguages { get; } = new List<cLocale>
        {
            new cLocale(new CultureInfo("en-US")),
            new cLocale(new CultureInfo("de-DE"))
        };

        /// <summary>
        /// Takes a two-letter ISO code or a full culture name; null when the language is not
        /// supported.
        /// </summary>
        public cLocale GetCultureForLanguage(string ptLanguage)
        {
            return SupportedLanguages.FirstOrDefault(x => x.IsoTwoLetterLanguageName == ptLanguage || x.LanguageName == ptLanguage);
        }

        public void ApplyLanguage(string ptNewCulture)
        {
            cLocale oLocale = GetCultureForLanguage(ptNewCulture);
            if (oLocale is null)
            {
                return;
            }

            DrasaLioTranslation.Culture = oLocale.CultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = oLocale.CultureInfo;
            CultureInfo.CurrentUICulture = oLocale.CultureInfo;
            cLocalizedStrings.Instance.OnLanguageChanged();
        }
    }
}
