/// @page IOperatingSystemServiceFileDescription IOperatingSystemService
/// 
/// @subpage IOperatingSystemServiceClassDescription
/// @subpage IOperatingSystemServiceDependencyGraph
/// 

/// @page IOperatingSystemServiceClassDescription Class Desription
/// 
/// Interface of the OperatingSystemService implementation.
/// It encapsulates the access of the operating system titlebar for windows and unix.
/// 

///	@page IOperatingSystemServiceDependencyGraph dependency graph
///	@dotfile IOperatingSystemServiceDependency.dot
///	@image html IOperatingSystemServiceDependency.svg "IOperatingSystemService dependency graph"
///

namespace Dorbetia.DrasaLio.Services
{
    public interface IOperatingSystemService
    {
        string GetJALDETIA_PEN_SUBFOLDER_PATH();

        void HideApplication();

        void ExitApplication();

        void ShowApplication();

        string GetLocalFolderPath();

        string GetLocalTempFolderPath();

        string GetVersion();

        string SelectSmartPixExe(string ptDefaultFilePath);

        string GetSavePathFromSPIni(string ptSmartPixExePath);

        void MinimizeApplication();

        bool CheckForValidSmartPixPath(string ptPath);

        void StartSmartPix(string ptFilePath, string ptSmartPixPath);
    }
}
