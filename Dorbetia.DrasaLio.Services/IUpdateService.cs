/*
 * IsUpdateAvailable returns null when no update applies; PerformUpdate logs an error if handed
 * null.
 */
using Dorbetia.DrasaLio.Services.Implementation;

namespace Dorbetia.DrasaLio.Services
{
    public interface IUpdateService
    {
        cUpdateInfo IsUpdateAvailable(string ptCurrentLocale);

        void PerformUpdate(cUpdateInfo poUpdateInfo);

        void LogUpdateDismissed();
    }
}
