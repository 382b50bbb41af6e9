/*
 * Computes a file's hash with the algorithm named by the caller, reading the whole file through a
 * stream that is closed afterwards.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;

namespace ZenbeFen.iDtm.CatalogManagement;

[ExcludeFromCodeCoverage]
internal static class DirectoryUtil
{
    public static byte[] HashFile(string algorithmName, FileInfo fileInfo)
    {
        using HashAlgorithm algorithm = HashAlgorithm.Create(algorithmName);
        using FileStream stream = fileInfo.OpenRead();
        return algorithm.ComputeHash(stream);
    }
}
