using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorbetia.DrasaLio.Models.Messages;
using Dorbetia.DrasaLio.Services.Implementation;
using static Dorbetia.DrasaLio.Services.Implementation.cPenConnectionService;

/// @page IPenConnectionServiceFileDescription IPenConnectionService
/// 
/// @subpage IPenConnectionServiceClassDescription
/// 
/// @subpage IPenConnectionServiceDependencyGraph
/// 

/// @page IPenConnectionServiceClassDescription Class Description
/// 
/// Interface to handle the methods of the PenConnectionService.
/// 

///	@page IPenConnectionServiceDependencyGraph dependency graph
///	@dotfile IPenConnectionServiceDependency.dot
///	@image html IPenConnectionServiceDependency.svg "IPenConnectionService dependency graph"
///

namespace Dorbetia.DrasaLio.Services
{
    public interface IPenConnectionService
    {
        /// <summary>
        /// The only settable member of this interface; every other property is get-only.
        /// </summary>
        bool CanceldTransferring { get; set; }

        cPenData PenDataObject { get; }

        string PenSerialNumber { get; }

        DateTime LastReadoutDateTime { get; }

        int LastReadoutIndex { get; }

        /// <summary>
        /// Asynchronous; callers await the RecordData list, and the get-only properties are read
        /// separately.
        /// </summary>
        Task<List<RecordData>> ReadOutPen();

        /// <summary>
        /// The same two connection checks appear on IDrasaLioService, so an implementation can
        /// forward them.
        /// </summary>
        bool GetPenConnectionState();

        bool GetNFCPadConnectionState();
    }
}
