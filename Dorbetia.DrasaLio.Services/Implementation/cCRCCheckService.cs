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
				// The CRC is taken over the code page 1252 bytes of the text, whatever the
				// platform's default encoding is.
				byte[] lbyData = Encoding.GetEncoding (1252).GetBytes (ptSPXMLStream);
                return loCrc.CRC(lbyData, lbyData.Length);
            }
			return 0;
		}
	}
}
