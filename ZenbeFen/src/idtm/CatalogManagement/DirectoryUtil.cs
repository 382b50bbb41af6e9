/*
 * Hashes a file's contents with a hash algorithm chosen by name.
 */
using System.IO;
using System.Security;

namespace ZenbeFen.idtm.CatalogManagement
{
    static class DirectoryUtil
    {
        public static byte[] HashFile(string algorithmName, FileInfo fileInfo)
        {
            using (var hashAlgo = System.Security.Cryptography.HashAlgorithm.Create(algorithmName))
            {
                using (var fs = fileInfo.OpenRead())
                {
                    // The file is hashed as a stream, and both the algorithm and the stream are
                    // disposed once the digest is returned.
                    return hashAlgo.ComputeHash(fs);
                }
            }
        }
    }
}
