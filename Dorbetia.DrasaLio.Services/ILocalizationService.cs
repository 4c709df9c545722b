using System.Collections.Generic;
using Dorbetia.DrasaLio.Models;

/// @page ILocalizationServiceFileDescription ILocalizationService
/// 
/// @subpage ILocalizationServiceClassDescription
/// 
/// @subpage ILocalizationServiceDependencyGraph
/// 

/// @page ILocalizationServiceClassDescription Class Description
/// 
/// Interface to handle the methods of the LocalizationService.
/// 

///	@page ILocalizationServiceDependencyGraph dependency graph
///	@dotfile ILocalizationServiceDependency.dot
///	@image html ILocalizationServiceDependency.svg "ILocalizationService dependency graph"
///

namespace Dorbetia.DrasaLio.Services
{
    public interface ILocalizationService
    {
        void ApplyLanguage(string ptNewCulture);

        /// <summary>
        /// Exposed as a List, not a read-only view, so nothing here stops callers from adding or
        /// removing entries.
        /// </summary>
        List<cLocale> SupportedLanguages { get; }
        
        /// <summary>
        /// Maps a language string to a cLocale, the same type listed in SupportedLanguages.
        /// </summary>
        cLocale GetCultureForLanguage(string ptLanguage);
    }
}
