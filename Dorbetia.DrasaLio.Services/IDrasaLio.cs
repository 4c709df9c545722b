namespace Dorbetia.DrasaLio.Services
{
    public interface IDrasaLio
    {
        int ReadACR122ULogEntries(ref string ltDataStream);

        int IsNFCPadConnected();

        int IsEchoPenConnected();
    }
}
