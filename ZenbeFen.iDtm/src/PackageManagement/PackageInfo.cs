/*
 * Holds what is known about one package file: the path, file name and type, fixed at construction,
 * plus a settable state, parsed catalog, device and UIP lists, manufacturer data, and signature
 * and certificate results.
 */
using System.Collections.Generic;
using System.IO;
using ZenbeFen.FdiDtm.Common;
using static ZenbeFen.iDtm.CatalogManagement.DeviceTypeSet;
using DeviceType = ZenbeFen.iDtm.CatalogManagement.DeviceTypeSet.DeviceType;

namespace ZenbeFen.iDtm.PackageManagement
{
    public class PackageInfo
    {
        public string PackageFileName { get; }
        public PackageType PackageType { get; }
        public string PackagePath { get; }
        
        public PackageState PackageState { get; set; }

        public Catalog Catalog { get; set; }

        public List<DeviceType> Devices { get; set; }
        public ICollection<string> Uips { get; set; }

        public string ManufacturerName { get; set; }
        public string ManufacturerImage { get; set; }
        public string ManufacturerContact { get; set; }
        public string ManufacturerUrl { get; set; }

        public SignatureStatus SignatureStatus { get; set; }
        public CertificateStatus CertificateStatus { get; set; }

        public FdiRegistrationCert RegistrationCert { get; set; }

        /// <summary>
        /// The lists start empty rather than null, so callers can add to them directly;
        /// PackageFileName keeps only the last path segment, e.g. C:\pkgs\device.pkg gives
        /// device.pkg.
        /// </summary>
        public PackageInfo(string packagePath)
        {
            PackagePath = packagePath;
            PackageFileName = Path.GetFileName(packagePath);
            Devices = new List<DeviceType>();
            Uips = new List<string>();
        }
        /// <summary>
        /// The one-argument constructor leaves PackageType at its default value.
        /// </summary>
        public PackageInfo(PackageType packageType, string packagePath):this(packagePath)
        {
            PackageType =packageType;
        }
    }
}
