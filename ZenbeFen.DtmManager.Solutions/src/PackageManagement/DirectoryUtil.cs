/*
 * Hashes a file's full contents with a hash algorithm chosen by name, such as "SHA256", and
 * returns the digest bytes; both the algorithm and the file stream are disposed afterward.
 */
using System.IO;
using System.Security.Cryptography;

namespace ZenbeFen.DtmManager.Solutions.PackageManagement
{
    internal static class DirectoryUtil
    {
        public static byte[] HashFile(string algorithmName, FileInfo fileInfo)
        {
            using (var hashAlgorithm = HashAlgorithm.Create(algorithmName))
            {
                using (var stream = fileInfo.OpenRead())
                {
                    return hashAlgorithm.ComputeHash(stream);
                }
            }
        }
    }
}
