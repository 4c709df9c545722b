using Dorbetia.DrasaLio.Models.Messages;
using static Dorbetia.DrasaLio.Models.Messages.cLoggingMessages;

/// @page IDrasaLioServiceFileDescription IDrasaLioService
/// 
/// @subpage IDrasaLioServiceClassDescription
/// 
/// @subpage IDrasaLioServiceDependencyGraph
/// 

/// @page IDrasaLioServiceClassDescription Class Description
/// 
/// Interface to handle the methods for the DrasaLioService.
/// 

///	@page IDrasaLioServiceDependencyGraph dependency graph
///	@dotfile IDrasaLioServiceDependency.dot
///	@image html IDrasaLioServiceDependency.svg "IDrasaLioService dependency graph"
///

namespace Dorbetia.DrasaLio.Services
{
    public interface IDrasaLioService
    {
        /// <summary>
        /// An int return code whose meaning the implementation defines, not this interface.
        /// </summary>
        int DrasaLioDataReturnValue();

        bool GetPenConnectionState();

        bool GetNFCPadConnectionState();

        /// <summary>
        /// Returns raw bytes; the signature promises neither a non-null nor a non-empty array.
        /// </summary>
        byte[] GetDataStreamFromPen();
    }
}
