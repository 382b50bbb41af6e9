/*
 * Mutable record of one package file: its path, type, state, catalog, device types, UIP names,
 * manufacturer details and signature and certificate checks. Path and type are fixed at
 * construction; the rest is filled in afterwards.
 */
using System.Collections.Generic;
using ZenbeFen.FdiDtm.Common;
using System.IO;
using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Interfaces.DataObjects
{
	public class PackageInfo
	{
		/// <summary>
		/// Both collections start empty so callers can add without null checks; PackageFileName is
		/// the last path segment, so "dir\pkg.bin" gives "pkg.bin".
		/// </summary>
		public PackageInfo(string packagePath)
		{
			PackagePath = packagePath;
			Devices = new List<DeviceTypeSet.DeviceType>();
			Uips = new List<string>();
			PackageFileName = Path.GetFileName(packagePath);
		}

		/// <summary>
		/// Without this overload PackageType keeps its default value.
		/// </summary>
		public PackageInfo(PackageType packageType, string packagePath)
			: this(packagePath)
		{
			PackageType = packageType;
		}

		public string PackageFileName { get; }
		public PackageType PackageType { get; }
		public string PackagePath { get; }
		public PackageState PackageState { get; set; }
		public Catalog Catalog { get; set; }
		public ICollection<DeviceTypeSet.DeviceType> Devices { get; set; }
		public ICollection<string> Uips { get; set; }
		public string ManufacturerName { get; set; }
		public string ManufacturerImage { get; set; }
		public string ManufacturerContact { get; set; }
		public string ManufacturerUrl { get; set; }
		public SignatureStatus SignatureStatus { get; set; }
		public CertificateStatus CertificateStatus { get; set; }
		public FdiRegistrationCert RegistrationCert { get; set; }
	}
}
