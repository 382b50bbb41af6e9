/*
 * Reports the manager version, the supported FDI technology version and the names of supported
 * protocols.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using System;

    public interface ISupportedInfoService
    {
        Version GetManagerVersion();

        Version GetSupportedFdiTechnologyVersion();

        string[] GetSupportedProtocols();
    }
}
