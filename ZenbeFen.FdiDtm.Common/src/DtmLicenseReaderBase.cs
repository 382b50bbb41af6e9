/*
 * Loads the license verification key once, in the static constructor, from an embedded resource of
 * this assembly whose name ends with the given suffix. It decodes the resource's Base64 content as
 * UTF-8 text. A missing resource throws inside the static constructor, so every access to Key then
 * fails with TypeInitializationException.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    ///     Provides the public key used to verify the signed license files.
    ///     <para>The key is read from an embedded resource of this assembly.</para>
    /// </summary>
    public static class DtmLicenseReaderBase
    {
        private const string KeyResourceNameSuffix = "licenseProductSettings.public.key";

        public static readonly string Key;

        static DtmLicenseReaderBase()
        {
            Key = ReadKeyFromEmbeddedResource();
        }

        private static string ReadKeyFromEmbeddedResource()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string[] resourceNames = assembly.GetManifestResourceNames();

            string keyResourceName = null;
            // The loop has no break, so if several resources match, the last one listed wins.
            foreach (string resourceName in resourceNames)
            {
                if (resourceName.EndsWith(KeyResourceNameSuffix))
                {
                    keyResourceName = resourceName;
                }
            }

            if (keyResourceName == null)
            {
                throw new InvalidOperationException("Failed to load license key. Resource not found.");
            }

            using (Stream stream = assembly.GetManifestResourceStream(keyResourceName))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("Failed to load license key.");
                }

                // The key is stored Base64 encoded.
                byte[] keyBytes = Convert.FromBase64String(new StreamReader(stream).ReadToEnd());
                // The decoded text is returned without any check. Invalid Base64 throws
                // FormatException, which also surfaces through type initialization.
                return Encoding.UTF8.GetString(keyBytes);
            }
        }
    }
}
