using System;

/// @page ISchedulerServiceFileDescription ISchedulerService
/// 
/// @subpage ISchedulerServiceClassDescription
/// 
/// @subpage ISchedulerServiceDependencyGraph
/// 

/// @page ISchedulerServiceClassDescription Class Description
/// 
/// Interface to handle the methods of the SchedulerService.
/// 

///	@page ISchedulerServiceDependencyGraph dependency graph
///	@dotfile ISchedulerServiceDependency.dot
///	@image html ISchedulerServiceDependency.svg "ISchedulerService dependency graph"
///

namespace Dorbetia.DrasaLio.Services
{
    public interface ISchedulerService
    {
        bool Run { get; set; }

        bool Pause { get; set; }

        void StartService();

        void StopService();

        void DeleteOutdatedFiles();

        void SetLocalLastReadOut(DateTime pdtLastReadOut);

        void ForceReadout();

        void CheckIfDeleteOutDatedFiles(bool pbIsStarted);

        void LogTaskCanceledCauseOfUpdate(Exception poEx);
    }
}
