/*
 * Computes a 16-bit table-driven CRC over a byte array, which cCRCCheckService uses on the code
 * page 1252 bytes of a text. The constructor sets the parameters and fills the 256-entry table;
 * CRC then does one table lookup per input byte. Each input byte is bit-reversed over 8 bits
 * before it enters the register. The final register is bit-reversed over 16 bits and then XORed
 * with miFinal. Every shift is built from masks and multiplication, so values stay within 16 bits
 * inside the 32-bit Int32 fields.
 */
using System;


namespace Dorbetia.DrasaLio.Services.Implementation
{
    /// <summary>
    /// This Class is used to calculate the CRC 16 (CCITT) CRC of the SmartPixData received from the client application
    /// </summary>
    public class cCRC
    {
        /// <summary>
        /// Generator polynomial; CalcCRCTable XORs it into the register whenever a 1 bit is shifted
        /// out of bit 15.
        /// </summary>
        private Int32 miPoly;
        /// <summary>
        /// Start value of the register for each CRC call. With an empty input the result is this
        /// value reflected and XORed with miFinal, which gives 0xFFFF here.
        /// </summary>
        private Int32 miInit;
        private Int32 miFinal;
        private Boolean mbReverseData;
        private Boolean mbReverseCRC;
        /// <summary>
        /// Entry n holds the register after eight shift steps that start with n in the high byte;
        /// every entry fits in 16 bits.
        /// </summary>
        private Int32 [] maCRCTbl = new Int32 [256];

        /// <summary>
        /// Constructor for class cCRC
        /// </summary>
        public cCRC()
        {
            miInit = 0xFFFF;
            miPoly = 0x1021;
            miFinal = 0x0000;
            // With both reflection flags on, the input bytes and the result are bit-reversed,
            // giving the least-significant-bit-first form of the CRC.
            mbReverseData = true;
            mbReverseCRC = true;
            // The table depends on miPoly, so it has to be built after the fields are set; calling
            // it again rebuilds the same table.
            CalcCRCTable();
        }


        /// <summary>
        /// Calculation of the CRC-16 CCITT-CRC
        /// </summary>
        public void CalcCRCTable()
        {
            Int32 lCRC;
            byte ldIndex;

            for (Int32 liCount = 0; liCount <= 255; liCount++)
            {
                // Both branches place the index in the high byte, giving liCount * 256; for
                // example, 1 gives 0x0100.
                if (Convert.ToBoolean(liCount & 0x80))
                {
                    lCRC = (liCount & 0x7F) * 256 | 32768;
                }
                else
                {
                    lCRC = (liCount & 0x7F) * 256;
                }

                // Each pass shifts left by one bit inside 16 bits: bits 0-13 move up by the
                // multiplication, bit 14 moves to bit 15 through the OR, and the old bit 15 is
                // dropped. When the dropped bit was 1, the polynomial is XORed in. Tracing index
                // 1: 0x0100 reaches 0x8000 after seven passes, and the eighth pass drops that bit
                // and leaves 0x1021.
                for (ldIndex = 1; ldIndex <= 8; ldIndex++)
                {
                    if (Convert.ToBoolean(lCRC & 32768))
                    {
                        if (Convert.ToBoolean(lCRC & 16384))
                        {
                            lCRC = (lCRC & 16383) * 2 | 32768;
                        }
                        else
                        {
                            lCRC = (lCRC & 16383) * 2;
                        }

                        lCRC ^= miPoly;
                    }
                    else
                    {
                        if (Convert.ToBoolean(lCRC & 16384))
                        {
                            lCRC = (lCRC & 16383) * 2 | 32768;
                        }
                        else
                        {
                            lCRC = (lCRC & 16383) * 2;
                        }
                    }
                }

                maCRCTbl[liCount] = lCRC;
            }
        }


        /// <summary>
        /// CRC function
        /// </summary>
        /// <param name="paData">*byte to array with the CCITT CRC</param>
        /// <param name="piDataLength">length of the array which contains the calculated CRC</param>
        public Int32
            CRC
            (
                byte [] paData,
                Int32 piDataLength
            )

        {
            Int32 liHelp1;
            Int32 liHelp2;
            Int32 liHelp3;

            Int32 liCRCReturn = miInit;
            for (Int32 liCount = 0; liCount <= piDataLength - 1; liCount++)
            {
                // liHelp1 is the register's low byte moved to the high byte, with bit 7 going to
                // bit 15 through the OR.
                liHelp1 = (liCRCReturn & 127) * 256;
                if (Convert.ToBoolean(liCRCReturn & 128))
                {
                    liHelp1 |= 32768;
                }

                // liHelp2 is the register's high byte moved down, the register shifted right by
                // eight; clearing bit 0 changes nothing because the division drops the whole low
                // byte.
                liHelp2 = (liCRCReturn & 32766) / 256;
                if (Convert.ToBoolean(liCRCReturn & 32768))
                {
                    liHelp2 |= 128;
                }

                // A null array is read as piDataLength zero bytes. A length above the array's size
                // throws IndexOutOfRangeException, and a length of zero or less skips the loop.
                if (mbReverseData == true)
                {
                    {
                        if (!(paData == null))
                        {
                            liHelp3 = Reflect(paData [liCount], 8);
                        }
                        else
                        {
                            liHelp3 = 0;
                        }
                    }
                }
                else
                {
                    {
                        if (!(paData == null))
                        {
                            liHelp3 = paData [liCount];
                        }
                        else
                        {
                            liHelp3 = 0;
                        }
                    }
                }

                // & binds tighter than ^, so this is the register shifted left eight within 16
                // bits, XOR the table entry for the high byte XOR the data byte.
                liCRCReturn =
                    (liHelp1 & 65280
                    ^ maCRCTbl [liHelp2 ^ liHelp3]);
            }

            if (mbReverseCRC == true)
            {
                // ReflectAny reverses all 16 bits; for example, 0x0001 becomes 0x8000.
                liCRCReturn = ReflectAny(liCRCReturn);
            }

            liCRCReturn ^= miFinal;
            return liCRCReturn;
        }

        /// <summary>
        /// Same bit reversal as Reflect, with the width fixed at 16 bits.
        /// </summary>
        private static Int32
            ReflectAny
            (
                Int32 piIn
            )
        {
            Int32 liHelp;
            Int32 liShifter1;
            Int32 liShifter2;
            Int32 liReflect2;
            Int32 liReflect1;
            Int32 liReflector;
            Int32 liCount;

            liReflector = 0x0;

            liReflect1 = 16;
            liShifter1 = 1;

            liReflect2 = (Int32) Math.Pow(2, liReflect1 - 1);
            liShifter2 = liReflect2;

            for (liCount = 0; liCount <= liReflect1 - 1; liCount++)
            {
                if (Convert.ToBoolean(piIn & liShifter2))
                {
                    liReflector |= liShifter1;
                }

                liShifter2 = (liShifter2 / 2) & (~liReflect2);

                liHelp = (liShifter1 & 0x3FFF) * 2;
                if (Convert.ToBoolean(liShifter1 & 0x4000))
                {
                    liShifter1 = liHelp | 0x8000;
                }
                else
                {
                    liShifter1 = liHelp;
                }
            }

            return liReflector;
        }


        /// <summary>
        /// Reverses the lowest piReflect bits of piIn and ignores any higher bits. liShifter2 walks
        /// down from the top bit of the width while liShifter1 walks up from bit 0, and each set
        /// bit is copied to its mirror position. With a width of 8, 0x12 (00010010) becomes 0x48
        /// (01001000). Only widths up to 16 work, since liShifter1 is shifted within 16 bits.
        /// </summary>
        private static Int32
            Reflect
            (
                Int32 piIn,
                Int32 piReflect = 16
            )
        {
            Int32 liHelp;
            Int32 liShifter1;
            Int32 liShifter2;
            Int32 liReflect2;
            Int32 liReflector;
            Int32 liCount;

            liReflector = 0x0;

            liShifter1 = 1;

            liReflect2 = (Int32) Math.Pow(2, piReflect - 1);
            liShifter2 = liReflect2;

            for (liCount = 0; liCount <= piReflect - 1; liCount++)
            {
                if (Convert.ToBoolean(piIn & liShifter2))
                {
                    liReflector |= liShifter1;
                }

                liShifter2 = (liShifter2 / 2) & (~liReflect2);

                liHelp = (liShifter1 & 0x3FFF) * 2;
                if (Convert.ToBoolean(liShifter1 & 0x4000))
                {
                    liShifter1 = liHelp | 0x8000;
                }
                else
                {
                    liShifter1 = liHelp;
                }
            }

            return liReflector;
        }
    }
}
