using System.Collections.Generic;
using Dorbetia.DrasaLio.Services.Implementation;

/// @page ISmartPixConnectionServiceFileDescription ISmartPixConnectionService
/// 
/// @subpage ISmartPixConnectionServiceClassDescription
/// 
/// @subpage ISmartPixConnectionServiceDependencyGraph
/// 

/// @page ISmartPixConnectionServiceClassDescription Class Description
/// 
/// Interface to handle the methods of the SmartPixConnectionService.
/// 

///	@page ISmartPixConnectionServiceDependencyGraph dependency graph
///	@dotfile ISmartPixConnectionServiceDependency.dot
///	@image html ISmartPixConnectionServiceDependency.svg "ISmartPixConnectionService dependency graph"
///

namespace Dorbetia.DrasaLio.Services
{
    public interface ISmartPixConnectionService
    {
        /// <summary>
        /// Takes the RecordData list nested in cPenConnectionService together with the cPenData,
        /// and returns a string.
        /// </summary>
        string CreateXMLFile(List<Implementation.cPenConnectionService.RecordData> plReadOutData, cPenData poPenData);

        bool DeleteXMLFile(string ptFileLocation);

        /// <summary>
        /// The CRC value comes back as a string, not a number.
        /// </summary>
        string CalculateCRCValue(string ptXmlFile);

        /// <summary>
        /// Returns bool so the caller can tell whether the start succeeded.
        /// </summary>
        bool StartSmartPix(string ptFile);
    }
}
