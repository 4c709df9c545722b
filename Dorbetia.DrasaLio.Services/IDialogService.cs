using System;
using System.Threading.Tasks;
using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.Models.Messages;
using static Dorbetia.DrasaLio.Models.Messages.cLoggingMessages;

/// @page IDialogServiceFileDescription IDialogService
/// 
/// @subpage IDialogServiceClassDescription
/// 
/// @subpage IDialogServiceDependencyGraph
/// 

/// @page IDialogServiceClassDescription Class Description
/// 
/// Interface to handle the methods of the DialogService.
/// 

///	@page IDialogServiceDependencyGraph dependency graph
///	@dotfile IDialogServiceDependency.dot
///	@image html IDialogServiceDependency.svg "IDialogService dependency graph"
///

namespace Dorbetia.DrasaLio.Services
{
    public interface IDialogService
    {
        Task<bool> DisplayMessage(string ptTitle, string ptMessage, bool pbDisplayCancel);

        Task<bool> UpdateAvailable(string ptTitle, string ptMessage, bool pbDisplayCancel);

        /// <summary>
        /// Both counts are plain ints; nothing in this signature requires piEntriesTransfered to be
        /// at most piEntriesOnPen.
        /// </summary>
        Task<bool> TransferSuccessful(int piEntriesOnPen, int piEntriesTransfered);

        /// <summary>
        /// The result pairs a bool with an eInsulinUsageType, so callers read both Item1 and Item2,
        /// not a single flag.
        /// </summary>
        Task<Tuple<bool, eInsulinUsageType>> GetInsulinTypeUsage(string ptSerialNumber, eInsulinUsageType peInsulinUsageType,
                                                                 int piEntriesOnPen, eStatusField pePenError);
    }
}
