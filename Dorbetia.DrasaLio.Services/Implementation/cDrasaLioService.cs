using System;
using System.Text;


namespace Dorbetia.DrasaLio.Services.Implementation
{
    /// <summary>
    /// This class is used to get the data from the Pen
    /// </summary>
    public class cDrasaLioService : IDrasaLioService
    {
        private IDrasaLio moDrasaLio;

        /// <summary>
        /// Pre-filled buffer that gives the native read 20000 characters to write into.
        /// </summary>
        private string mtDataStream = new string('.', 20000);


        private Boolean mbPenConnectionStatus;
        private Boolean mbPadConnectionStatus;

        public cDrasaLioService
            (
                IDrasaLio poDrasaLio
            )
        {
            moDrasaLio = poDrasaLio;
        }


        /// <summary>
        /// Returns the return value of the read function of the dll
        /// </summary>
        public Int32 DrasaLioDataReturnValue()
        {
            // Reset before the read, since an earlier read may have shortened the buffer.
            mtDataStream = new String('.', 20000);
            return moDrasaLio.ReadACR122ULogEntries(ref mtDataStream);
        }

        /// <summary>
        /// function to get the byte array from the dll and encode it with the CodePate 1252 into a byte a array
        /// </summary>
        public byte [] GetDataStreamFromPen()
        {
            byte [] ltDataArray = null;

            // Reset before each read so that the native call again gets a full buffer.
            mtDataStream = new String('.', 20000);

            // A negative return value means the read failed, and null is returned.
            if (moDrasaLio.ReadACR122ULogEntries(ref mtDataStream) >= 0)
            {
                ltDataArray = Encoding.UTF8.GetBytes(mtDataStream);

                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

                // Code page 1252 turns each character into one byte. FormateData decodes with the
                // same page, and characters outside it become '?'.
                Encoding fileEncoding = Encoding.GetEncoding(1252);

                return Encoding.Convert
                    (
                        Encoding.UTF8,
                        fileEncoding,
                        ltDataArray
                    );
            }

            return ltDataArray;
        }


        /// <summary>
        /// Returns the state if the pen is connected
        /// </summary>
        public Boolean GetPenConnectionState()
        {
            // Both devices are always queried, because the two calls are separate statements
            // rather than a short-circuited expression.
            mbPadConnectionStatus = moDrasaLio.IsNFCPadConnected() == 1;
            mbPenConnectionStatus = moDrasaLio.IsEchoPenConnected() == 1;

            return mbPadConnectionStatus && mbPenConnectionStatus;
        }

        /// <summary>
        /// Returns if the NFC PAD is connected
        /// </summary>
        public Boolean GetNFCPadConnectionState()
        {
            return moDrasaLio.IsNFCPadConnected() == 1;
        }
    }
}
