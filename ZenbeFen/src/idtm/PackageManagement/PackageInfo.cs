/*
 * Holds everything gathered about one package: its path and type, the parsed catalog, devices, UIP
 * list, manufacturer details, and signature and certificate status. Only the path, the file name
 * and the type are fixed at construction; the rest are settable properties filled in later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZenbeFen.idtm.CatalogManagement.DeviceTypeSet;

namespace ZenbeFen.idtm.PackageManagement
{
    public class PackageInfo
    {
        public string PackageFileName { get; }

        public FdiDtm.Common.PackageType PackageType { get; }

        public String PackagePath { get; }

        public PackageState PackageState { get; set; }

        // the catalog of the content
        public FdiDtm.Common.Catalog Catalog { get; set; }

        // the device list
        public List<DeviceType> Devices { get; set; }

        // the UipList
        public ICollection<string> Uips { get; set; }

        // the manufacturer name
        public string ManufacturerName { get; set; }

        // the manufacturer logo name
        public string ManufacturerImage { get; set; }
        public string ManufacturerContact { get; set; }
        public string ManufacturerUrl { get; set; }

        public SignatureStatus SignatureStatus { get; set; }

        public CertificateStatus CertificateStatus { get; set; }

        public FdiDtm.Common.FdiRegistrationCert RegistrationCert { get; set; }

        /// <summary>
        /// When this constructor is used on its own, PackageType keeps its default value.
        /// </summary>
        public PackageInfo(string packagePath)
        {
            PackagePath = packagePath;
            // The file name is derived from the path, so "C:\pkgs\a.fdi" gives "a.fdi".
            PackageFileName = Path.GetFileName(packagePath);

            // Both lists start empty rather than null, so callers can add to them straight away.
            Devices = new List<DeviceType>();
            Uips = new List<string>();
        }

        public PackageInfo(FdiDtm.Common.PackageType packageType, string packagePath)
            : this(packagePath)
        {
            PackageType = packageType;
        }
    }
}
