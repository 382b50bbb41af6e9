using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    ///     Class contains a static method to verify and decrypt the signature of the DTM license file and DTM configuration file.
    ///     <para>Method Signatur is RSA/SHA512Managed.</para>
    /// </summary>
    public static class DtmLicense
    {
        /// <summary>
        ///     This method verifies the signature of the iDTM license file or configuration with the key that is read from iDTM public key file.
        /// </summary>
        /// <param name="licenseFilePath">Path to the encrypted signed iDTM license file </param>
        /// <param name="key">Public rsa key for verification</param>
        /// <returns>License as string</returns>
        internal static string Decrypt(string licenseFilePath, string key)
        {
            // FromXmlString replaces the 1024 bit default with the supplied key, so the actual
            // size comes from the key.
            RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(1024);
            rsaProvider.FromXmlString(key);

            try
            {
                using (StringReader reader = new StringReader(File.ReadAllText(licenseFilePath)))
                {
                    // The first line is the Base64 signature; all remaining text, line breaks
                    // included, is the signed payload.
                    string signatureEncrypted = reader.ReadLine();
                    string licenseDataBase64Encoded = reader.ReadToEnd();

                    if (string.IsNullOrEmpty(signatureEncrypted) || string.IsNullOrEmpty(licenseDataBase64Encoded))
                    {
                        throw new InvalidDataException("The license data is invalid.");
                    }

                    // Verify the signature over the license data UTF8 encoded.
                    SHA512Managed hash = new SHA512Managed();
                    // The hash covers the Base64 text itself, not the decoded bytes, so any
                    // whitespace change breaks verification.
                    byte[] hashBytes = hash.ComputeHash(Encoding.UTF8.GetBytes(licenseDataBase64Encoded));
                    byte[] signatureEncryptedBytes = Convert.FromBase64String(signatureEncrypted);

                    if (!rsaProvider.VerifyHash(
                        hashBytes,
                        CryptoConfig.MapNameToOID("SHA512"),
                        signatureEncryptedBytes))
                    {
                        throw new InvalidDataException("The license data is invalid.");
                    }

                    // Decoding happens only after the signature has been verified.
                    byte[] licenseDataBytes = Convert.FromBase64String(licenseDataBase64Encoded);
                    licenseDataBytes = TrimByteOrderMarker(licenseDataBytes);
                    return Encoding.UTF8.GetString(licenseDataBytes);
                }
            }
            finally
            {
                // Clear releases the key in every path, including thrown exceptions.
                rsaProvider.Clear();
            }
        }

        /// <summary>
        /// Strips a UTF-16 or UTF-8 byte order mark so the UTF-8 decode does not start with a stray
        /// character. A UTF-16 body is still decoded as UTF-8, only without its mark.
        /// </summary>
        private static byte[] TrimByteOrderMarker(byte[] original)
        {
            byte[] trimmedCopy = original;

            if (original.Length >= 2)
            {
                if (original[0] == 0xFF && original[1] == 0xFE)
                {
                    // UTF-16 endian/order
                    trimmedCopy = new byte[original.Length - 2];
                    for (int i = 0; i < trimmedCopy.Length; i++)
                    {
                        trimmedCopy[i] = original[i + 2];
                    }
                }
                else if (original[0] == 0xFE && original[1] == 0xFF)
                {
                    // UTF-16 endian/order
                    trimmedCopy = new byte[original.Length - 2];
                    for (int i = 0; i < trimmedCopy.Length; i++)
                    {
                        trimmedCopy[i] = original[i + 2];
                    }
                }
                else
                {
                    // Two-byte input with no UTF-16 mark is returned unchanged.
                    if (original.Length >= 3)
                    {
                        if (original[0] == 0xEF && original[1] == 0xBB && original[2] == 0xBF)
                        {
                            // UTF-8
                            trimmedCopy = new byte[original.Length - 3];
                            for (int i = 0; i < trimmedCopy.Length; i++)
                            {
                                trimmedCopy[i] = original[i + 3];
                            }
                        }
                    }
                    else
                    {
                        // No Endian-Order
                        trimmedCopy = original;
                    }
                }
            }

            return trimmedCopy;
        }
    }
}
