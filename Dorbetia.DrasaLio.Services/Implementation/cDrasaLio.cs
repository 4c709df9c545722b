using System;
using System.Runtime.InteropServices;
using System.Threading;


namespace Dorbetia.DrasaLio.Services.Implementation
{
    /// <summary>
    /// this class is the implementation of the interface IDrasaLio
    /// </summary>
    public class cDrasaLio : IDrasaLio
    {
        private const string DRASALIO_DLL_IMPORT = "DrasaLio.dll";
        /// <summary>
        /// Static lock, so every native call from all instances is serialized. The device is never
        /// queried concurrently.
        /// </summary>
        private static object soLock = new object();


        [DllImport
			(
				DRASALIO_DLL_IMPORT,
				EntryPoint =  "isNFCPadConnected",
				CallingConvention = CallingConvention.StdCall
			)]
        static private extern Int32 isNFCPadConnected ();


        [DllImport
            (
                DRASALIO_DLL_IMPORT,
                EntryPoint = "isEchoPenConnected",
                CallingConvention = CallingConvention.StdCall
            )]
        static private extern Int32 isEchoPenConnected();

        /// <summary>
        /// VBByRefStr passes the string as a writable buffer that the native function fills in
        /// place. The caller must supply a string long enough for the result.
        /// </summary>
        [DllImport
			(
				DRASALIO_DLL_IMPORT,
				EntryPoint = "readACR122ULogEntries",
				CallingConvention = CallingConvention.StdCall
			)]
		static private extern Int32 readACR122ULogEntries(
			[In, Out, MarshalAs(UnmanagedType.VBByRefStr)]
			ref string ptDrasaLioData);

        /// <summary>
        /// Function to call the read function of the dll
        /// </summary>
        public Int32 ReadACR122ULogEntries(ref string ptDataStream)
        {
            lock (soLock)
            {
                Int32 liReturn = readACR122ULogEntries(ref ptDataStream);

                // The pause is held inside the lock, so the next native call waits until it ends.
                Thread.Sleep(500);

                return liReturn;
            }
        }

        /// <summary>
        /// Function to call the check function of the dll
        /// </summary>
        public Int32 IsNFCPadConnected()
        {
            lock (soLock)
            {
                Int32 liReturn = isNFCPadConnected();

                // The pause is held inside the lock, which spaces consecutive device queries at
                // least 200 ms apart.
                Thread.Sleep(200);

                return liReturn;
            }
        }

        /// <summary>
        /// Function to call the check function of the dll
        /// </summary>
        public Int32 IsEchoPenConnected()
        {
            lock (soLock)
            {
                Int32 liReturn = isEchoPenConnected();

                Thread.Sleep(200);

                return liReturn;
            }
        }
    }
}
