using System;
using Dorbetia.DrasaLio.Services.Implementation;

/// @page IStorageServiceFileDescription IStorageService
/// 
/// @subpage IStorageServiceClassDescription
/// 
/// @subpage IStorageServiceDependencyGraph
/// 

/// @page IStorageServiceClassDescription Class Description
/// 
/// Interface to handle the methods of the StorageService.
/// 

///	@page IStorageServiceDependencyGraph dependency graph
///	@dotfile IStorageServiceDependency.dot
///	@image html IStorageServiceDependency.svg "IStorageService dependency graph"
///

namespace Dorbetia.DrasaLio.Services
{
    public interface IStorageService
    {
        string CreateJSONFile(Object poPenData);

        /// <summary>
        /// Generic over T, so the caller chooses the type the JSON text is read into.
        /// </summary>
        T ReadJSONFile<T>(string ptJSON);

        bool DeletePenDataJSONFile(string ptJson, string ptSmartPixExePath);

        /// <summary>
        /// Each local-file method takes ptSmartPixExePath along with the serial number, so callers
        /// must pass it on every call.
        /// </summary>
        bool SaveJsonDataToLocalPC(string ptJson, string ptSerialNumber, string ptFileType, string ptSmartPixExePath);

        void DeleteJsonFromLocalDrive(string ptSerialNumber, string ptFileType, string ptSmartPixExePath);

        DateTime GetLastReadoutDateForSerialNumber(string ptSerialNumber, string ptSmartPixExePath);

        int GetLastReadoutIndexForSerialNumber(string ptSerialNumber, string ptSmartPixExePath);

        int GetLastInsulintype(string ptSerialNumber, string ptSmartPixExePath);

        /// <summary>
        /// Checks the serial number alone, without a path.
        /// </summary>
        bool CheckValidSerialNumber(string ptSerialNumber);

        /// <summary>
        /// Generic over T, so the update value may be of any type.
        /// </summary>
        bool UpdateLastReadOut<T>(string ptSerialNumber, T poUpdateReadout, string ptSmartPixExePath);

        string ReadJsonDataFromLocalPC(string ptFileName, string ptFileTyp, string ptSmartPixExePath);
    }
}
