/*
 * License entry for one device type, with its classification, name, code, manufacturer, usage
 * flag, optional not-maintained date and signature text.
 */
using System;

namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class LicenseDeviceTypeObject
	{
		public string DeviceClassification { get; set; }
		public string DeviceTypeName { get; set; }
		public LicenseManufacturerObject LicenseManufacturer { get; set; }

		public bool IsItUsed { get; set; }

		public long LicenseDeviceTypeId { get; set; }

		public int DeviceTypeCode { get; set; }

		public DateTime? NotMaintained { get; set; }

		public string Signature { get; set; }
	}
}
