/*
 * Declares int-returning device calls; log entries come back through the ref string.
 */
namespace Dorbetia.DrasaLio.Services
{
    public interface IDrasaLio
    {
        int ReadACR122ULogEntries(ref string ptDataStream);

        int IsNFCPadConnected();

        int IsEchoPenConnected();
    }
}
