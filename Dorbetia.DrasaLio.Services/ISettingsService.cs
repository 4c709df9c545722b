using Dorbetia.DrasaLio.Models;
using System;

/// @page ISettingsServiceFileDescription ISettingsService
/// 
/// @subpage ISettingsServiceClassDescription
/// 
/// @subpage ISettingsServiceDependencyGraph
/// 

/// @page ISettingsServiceClassDescription Class Description
/// 
/// Interface to handle the methods of the SettingsService.
/// 

///	@page ISettingsServiceDependencyGraph dependency graph
///	@dotfile ISettingsServiceDependency.dot
///	@image html ISettingsServiceDependency.svg "ISettingsService dependency graph"
///

namespace Dorbetia.DrasaLio.Services
{
    public interface ISettingsService
    {
        /// <summary>
        /// EventHandler carries no settings data, so handlers that need the new values call
        /// GetSettingsFromStorage.
        /// </summary>
        event EventHandler SettingsSaved;

        cSettings GetSettingsFromStorage();

        /// <summary>
        /// Reports the save outcome as a bool.
        /// </summary>
        bool SaveSettingsToStorage(cSettings poSettings);
    }
}
