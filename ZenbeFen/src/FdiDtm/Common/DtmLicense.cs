using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    /// Provides methods to decrypt license file.
    /// </summary>
    public static class DtmLicense
    {
        /// <summary>
        /// Decrypts the specified license.
        /// </summary>
        /// <param name="licenseFilePath"></param>
        /// <param name="key"></param>
        internal static string Decrypt(string licenseFilePath, string key)
        {
            // The key XML replaces the generated 1024-bit key, so the size given here does not
            // limit the key that is loaded.
            var rsaCryptServiceProvider = new RSACryptoServiceProvider(1024);
            rsaCryptServiceProvider.FromXmlString(key);

            try
            {
                // Read hash line and data of license
                string fileContent = File.ReadAllText(licenseFilePath);
                // The first line holds the Base64 RSA signature; all remaining text is the Base64
                // licence body.
                StringReader reader = new StringReader(fileContent);
                string licenseHash = reader.ReadLine();
                string licenseData = reader.ReadToEnd();

                // A file with only one line or an empty body is rejected before any cryptographic
                // work is done.
                if (string.IsNullOrEmpty(licenseHash) || string.IsNullOrEmpty(licenseData))
                {
                    throw new InvalidDataException("The license data is invalid.");
                }

                // Compute Hash fo license data
                SHA512Managed shaManaged = new SHA512Managed();
                // The hash covers the Base64 text exactly as read, including line breaks, so
                // reformatting the file breaks verification.
                byte[] licenseDataHash = shaManaged.ComputeHash(Encoding.UTF8.GetBytes(licenseData));
                byte[] licenseHashBytes = Convert.FromBase64String(licenseHash);

                // Verify Hash
                if (!rsaCryptServiceProvider.VerifyHash(licenseDataHash, CryptoConfig.MapNameToOID("SHA512"), licenseHashBytes))
                {
                    throw new InvalidDataException("The license data is invalid.");
                }

                // Convert decoded byte array to UTF8 encoded string
                var licenseDataBytes = Convert.FromBase64String(licenseData);
                // Removes a leading UTF-16 mark (FF FE or FE FF) or a UTF-8 mark (EF BB BF) before
                // decoding as UTF-8.
                licenseDataBytes = TrimByteOrderMarker(licenseDataBytes);
                var licenseDataContent = Encoding.UTF8.GetString(licenseDataBytes);

                return licenseDataContent;
            }
            finally
            {
                // Clear releases the key material whether verification succeeds or throws.
                rsaCryptServiceProvider.Clear();
            }
        }

        private static byte[] TrimByteOrderMarker(byte[] original)
        {
            byte[] result = original;
            // Inputs shorter than two bytes are returned unchanged.
            if (original.Length>=2)
            {
                if (original[0] == 0xFF && original[1] == 0xFE)
                {
                    // Trim out FF FE (unicode byte order mark)
                    result = new byte[original.Length - 2];
                    for (int i = 0; i < result.Length; i++)
                    {
                        result[i] = original[i + 2];
                    }                    
                }
                else if (original[0] == 0xFE && original[1] == 0xFF)
                {
                    // Trim out FE FF (unicode byte order mark)
                    result = new byte[original.Length - 2];
                    for (int i = 0; i < result.Length; i++)
                    {
                        result[i] = original[i + 2];
                    }
                }
                else if (original.Length >= 3)
                {
                    if (original[0] == 0xEF && original[1] == 0xBB && original[2] == 0xBF)
                    {
                        result = new byte[original.Length - 3];
                        for (int i = 0; i < result.Length; i++)
                        {
                            result[i] = original[i + 3];
                        }
                    }
                }
                else
                {
                    result = original;
                }
            }


            return result;
        }
    }

    /// <summary>
    /// Provides the dtm license key.
    /// </summary>
    public static class DtmLicenseReaderBase
    {
        /// <summary>
        ///<para>
        /// The static constructor initializes the license key.
        ///</para>
        ///</summary>
        static DtmLicenseReaderBase()
        {
            // A missing resource makes this constructor throw, so every later use of the class
            // fails with TypeInitializationException.
            Key = ReadKeyFromEmbeddedResource();
        }

        /// <summary>
        /// Extract the key from the assembly to avoid reading a file from an incorrect location.
        /// </summary>
        private static string ReadKeyFromEmbeddedResource()
        {
            var a = Assembly.GetExecutingAssembly();
            var manifestResourceNames = a.GetManifestResourceNames();
            string bestName = null;
            foreach (var name in manifestResourceNames)
            {
                // open options of the project and check "resources"
                if (name.EndsWith("licenseProductSettings.public.key"))
                {
                    bestName = name;
                }
            }

            if (bestName == null)
            {
                throw new InvalidOperationException("Failed to load license key. Resource not found.");
            }

            using (var stream = a.GetManifestResourceStream(bestName))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("Failed to load license key.");
                }

                var reader = new StreamReader(stream);
                var encryptedTextKey = reader.ReadToEnd();
                // The resource holds Base64 text that decodes to the RSA key XML used by Decrypt.
                var bytes = Convert.FromBase64String(encryptedTextKey);
                var key = Encoding.UTF8.GetString(bytes);
                return key;
            }
        }

        /// <summary>
        /// The FDI xml encoded key.
        /// </summary>
        public static readonly string Key;
    }
}
