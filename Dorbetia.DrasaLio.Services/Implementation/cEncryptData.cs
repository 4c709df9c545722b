using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;


namespace Dorbetia.DrasaLio.Services.Implementation
{
    /// <summary>
    /// This class is used to encode and decode data which is send to or received from the client
    /// </summary>
    public static class cEncryptData
    {
        /// <summary>
        /// UTF-32 takes 4 bytes per character, so only the first 8 characters count. Shorter input
        /// is padded with 1. Example: "ab" gives 8 bytes from the string and 24 bytes of 1.
        /// </summary>
        public static byte [] CreateKey32
            (
                string ptKeyString
            )

        {
            byte [] lbyHelp = Encoding.UTF32.GetBytes(ptKeyString);

            // 32 bytes makes this an AES-256 key.
            byte [] lbyReturn = new byte [32] ;

            for (int liCount = 0; liCount < lbyReturn.Length; liCount++)
            {
                if (lbyHelp.Length > liCount)
                {
                    lbyReturn [liCount] = lbyHelp [liCount];
                }
                else
                {
                    lbyReturn [liCount] = 1;
                }
            }

            return lbyReturn;
        }

        /// <summary>
        /// UTF-16 takes 2 bytes per character, so only the first 8 characters count. The rest is
        /// padded with 2.
        /// </summary>
        public static byte [] CreateIV16
            (
                string ptIV
            )

        {
            byte [] lbyHelp = Encoding.Unicode.GetBytes(ptIV);

            // 16 bytes matches the AES block size that the IV requires.
            byte [] lbyReturn = new byte [16];

            for (int liCount = 0; liCount < lbyReturn.Length; liCount++)
            {
                if (lbyHelp.Length > liCount)
                {
                    lbyReturn [liCount] = lbyHelp [liCount];
                }
                else
                {
                    lbyReturn [liCount] = 2;
                }
            }

            return lbyReturn;
        }

        public static byte [] EncryptData
            (
                string ptPlainText,
                byte [] pbyKey,
                byte [] pbyIV
            )
        {
            // Check arguments.
            if (ptPlainText == null || ptPlainText.Length <= 0)
            {
                throw new ArgumentNullException("ptPlainText");
            }

            if (pbyKey == null || pbyKey.Length <= 0)
            {
                throw new ArgumentNullException("pbyKey");
            }

            if (pbyIV == null || pbyIV.Length <= 0)
            {
                throw new ArgumentNullException("pbyIV");
            }

            byte [] lbyEncrypted;
            // Create an Aes object
            // with the specified key and IV.
            using (Aes loAesAlg = Aes.Create())
            {
                // The Key setter throws unless the length is a valid AES key size (16, 24 or 32
                // bytes). The IV must be 16 bytes.
                loAesAlg.Key = pbyKey;
                loAesAlg.IV = pbyIV;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform loEncryptor = loAesAlg.CreateEncryptor(loAesAlg.Key, loAesAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream loMs = new MemoryStream())
                {
                    using (CryptoStream loCsEncrypt = new CryptoStream(loMs, loEncryptor, CryptoStreamMode.Write))
                    {
                        // The writer encodes the text as UTF-8. Disposing it also closes the
                        // CryptoStream, which writes the final padded block.
                        using (StreamWriter loSwEncrypt = new StreamWriter(loCsEncrypt))
                        {
                            //Write all data to the stream.
                            loSwEncrypt.Write(ptPlainText);
                        }

                        // Read only after the writer is disposed. Reading earlier would miss the
                        // last block.
                        lbyEncrypted = loMs.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.
            return lbyEncrypted;
        }

        /// <summary>
        /// Reverses EncryptData when given the same key and IV. CBC with the default padding
        /// matches the encryptor's defaults.
        /// </summary>
        public static string DecryptStringFromBytesAes(byte [] poCipherText, byte [] poKey, byte [] poIV)
        {
            // Check arguments.
            if (poCipherText == null || poCipherText.Length <= 0)
            {
                throw new ArgumentNullException("poCipherText");
            }
            if (poKey == null || poKey.Length <= 0)
            {
                throw new ArgumentNullException("poKey");
            }
            if (poIV == null || poIV.Length <= 0)
            {
                throw new ArgumentNullException("poIV");
            }


            // Declare the string used to hold
            // the decrypted text.
            string ltPlaintext = null;

            // Create an Aes object
            // with the specified key and IV.
            using (Aes loAesAlg = Aes.Create())
            {
                loAesAlg.Mode = CipherMode.CBC;

                loAesAlg.Key = poKey;
                loAesAlg.IV = poIV;

                // Create a decrytor to perform the stream transform.
                ICryptoTransform loDecryptor = loAesAlg.CreateDecryptor(loAesAlg.Key, loAesAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream loMsDecrypt = new MemoryStream(poCipherText))
                {
                    // A wrong key or IV, or corrupted data, normally fails with a
                    // CryptographicException during the padding check when the stream is read.
                    using (CryptoStream loCsDecrypt = new CryptoStream(loMsDecrypt, loDecryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader loSrDecrypt = new StreamReader(loCsDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            ltPlaintext = loSrDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return ltPlaintext;

        }


    }
}
