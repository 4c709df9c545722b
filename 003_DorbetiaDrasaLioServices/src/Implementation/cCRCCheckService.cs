using System;
using System.Text;
using Dorbetia.DrasaLio.Services.Implementation;


namespace Dorbetia.DrasaLio.Services.Implementation
{
	/// <summary>
	/// Computes the CRC over the byte form of a text stream.
	/// </summary>
	internal class cCRCCheckService
	{
		/// <summary>
		/// Creates the crc.
		/// </summary>
		/// <returns>CRC.</returns>
		/// <param name="ptSPXMLStream">Smart pix data.</param>
		public Int32 CreateSmartPixCRC(ref string ptSPXMLStream)
		{
			// Registering the code-page provider more than once has no further effect, so calling
			// this on every invocation is harmless.
			Encoding.RegisterProvider (CodePagesEncodingProvider.Instance);
			cCRC loCrc = new cCRC ();
			// A null stream throws. An empty stream returns 0 rather than a CRC value.
			if (ptSPXMLStream.Length > 0)
			{
				// The bytes, and so the CRC, depend on the platform's Encoding.Default.
				byte[] lbyData = Encoding.Default.GetBytes (ptSPXMLStream);
                return loCrc.CRC(lbyData, lbyData.Length);
            }
			return 0;
		}
	}
}
