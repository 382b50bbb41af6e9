/*
 * Gathers the catalog facts for one device type in a package and derives two values from raw
 * inputs: the classification enum and a DD revision taken from the EDD file name. All values are
 * set once in the constructor. The lists and dictionary passed in are stored as references, so
 * later changes by the caller show through.
 */
using System.Collections.Generic;
using ZenbeFen.FdiDtm.Common;
using System;
using System.Globalization;
using System.IO;

namespace ZenbeFen.DtmManager.Interfaces.DataObjects.PackageCatalog
{
	public sealed class PackageDeviceInfo
	{
		private readonly ClassificationId _ClassificationId;

		public string PackageId { get; private set; }
		public string PackageVersion { get; private set; }
		public string DeviceTypeName { get; private set; }
		public string ManufacturerName { get; private set; }
		public DateTime? PackageLastModifiedDate { get; private set; }

		public PackageDeviceInfo(
			string packageId,
			string packageVersion,
			int manufacturerId,
			string manufacturerName,
			string eddGuid,
			int deviceTypeId,
			string deviceTypeName,
			string fdiClassificationId,
			string eddFullPath,
			List<int> deviceRevisions,
			List<string> communicationInterfaceVersions,
			List<CommunicationProfile> communicationProfiles,
			Dictionary<Guid, PackageUipInfo> uips,
			string catalogXmlPath)
		{
			PackageId = packageId;
			PackageVersion = packageVersion;

			DeviceTypeId = deviceTypeId;
			DeviceTypeName = deviceTypeName;

			this.ManufacturerId = manufacturerId;
			EddGuid = eddGuid;

			ManufacturerName = manufacturerName;

			// An unparsable or null classification string leaves the default enum value, with no
			// error raised.
			Enum.TryParse<ClassificationId>(fdiClassificationId, out _ClassificationId);

			EddFullPath = eddFullPath;
			DeviceRevisions = deviceRevisions;

			// Path.GetFileNameWithoutExtension returns null only for a null path, so a null EDD
			// path skips revision parsing and DDRevision stays 0.
			var filenameWoExt = Path.GetFileNameWithoutExtension(eddFullPath);
			if(null != filenameWoExt)
			{
				string revisionString = null;
				// Only names of four or six characters carry a revision, in their last two
				// characters; for example "0A1B" gives "1B". Any other length leaves
				// revisionString null.
				switch(filenameWoExt.Length)
				{
					case 4:
						revisionString = filenameWoExt.Substring(2, 2);
						break;

					case 6:
						revisionString = filenameWoExt.Substring(4, 2);
						break;
				}

				int revisionInt;
				// The two characters parse as hex, so "1B" becomes 27; a null string or non-hex
				// text fails and DDRevision stays 0.
				if(int.TryParse(
						revisionString,
						NumberStyles.HexNumber,
						CultureInfo.InstalledUICulture,
						out revisionInt))
				{
					this.DDRevision = revisionInt;
				}
			}

			CommunicationInterfaceVersions = communicationInterfaceVersions;
			CommunicationProfiles = communicationProfiles;
			Uips = uips;
			CatalogXmlPath = catalogXmlPath;
		}

		public ClassificationId ClassificationId
		{
			get
			{
				return _ClassificationId;
			}
		}

		public string EddFullPath { get; private set; }
		public List<int> DeviceRevisions { get; private set; }
		public int DDRevision { get; private set; }
		public int ManufacturerId { get; private set; }
		public int DeviceTypeId { get; private set; }
		public List<string> CommunicationInterfaceVersions { get; private set; }
		public List<CommunicationProfile> CommunicationProfiles { get; private set; }
		public Dictionary<Guid, PackageUipInfo> Uips { get; private set; }
		public string EddGuid { get; private set; }
		public string CatalogXmlPath { get; private set; }
	}
}
