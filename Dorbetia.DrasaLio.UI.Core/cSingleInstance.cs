/*
 * Helpers for a single-instance check: they list the processes that share the current process
 * name, itself included, treat a null list or one with at most one entry as single, and can kill
 * the current process.
 */
using System.Diagnostics;


namespace Dorbetia.DrasaLio.UI.Core
{
    public static class cSingleInstance
    {
        public static bool IsSingleInstance(Process[] parrProcessList)
        {
            return parrProcessList is null || parrProcessList.Length <= 1;
        }

        public static Process[] GetAllDrasaLioProcesses()
        {
            string tCurrentApplicationName = Process.GetCurrentProcess().ProcessName;
            return Process.GetProcessesByName(tCurrentApplicationName);
        }

        public static void KillProcess()
        {
            Process.GetCurrentProcess().Kill();
        }
    }
}
