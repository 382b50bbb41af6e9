/*
 * Full record of one stored device type, linking it to its package, classification, manufacturer,
 * communication interfaces, revisions and license entries, with file paths for its EDD and
 * catalog.
 */
using System.Collections.Generic;

namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class DeviceTypeObject
	{
		public long Id { get; set; }
		public string DeviceTypeGuid { get; set; }
		public string DeviceTypeName { get; set; }
		public int DeviceTypeCode { get; set; }
		public string EddFilePath { get; set; }
		public string CatalogXmlPath { get; set; }
		public PackageObject Package { get; set; }
		public DeviceClassificationObject Classification { get; set; }
		public DeviceManufacturerObject Manufacturer { get; set; }
		public IEnumerable<CommunicationInterfaceObject> CommunicationInterfaces { get; set; }
		public IEnumerable<DeviceTypeRevisionObject> DeviceTypeRevisions { get; set; }
		/// <summary>
		/// A device type may link to a regular license entry, a wildcard one, or neither; nothing
		/// here enforces a choice.
		/// </summary>
		public LicenseDeviceTypeObject LicenseDeviceType { get; set; }
		public WildcardLicenseObject WildcardLicense { get; set; }
		public string DeploymentLocation { get; set; }
	}
}
