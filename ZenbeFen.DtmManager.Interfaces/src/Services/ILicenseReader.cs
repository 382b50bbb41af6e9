/*
 * Reads a licence file against a public key string and pairs the licence with a flags status.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;
    using System;

    public interface ILicenseReader
    {
        Tuple<DtmLicenseV1, LicenseParseStatus> Read(string licenseFilePath, string publicKey);
    }
}
