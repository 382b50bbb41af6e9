/*
 * Wildcard license link for a device type, with an optional assignment time.
 */
using System;

namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class WildcardLicenseObject
	{
		public long IdDeviceType { get; set; }
		public DateTime? Assigned { get; set; }
		public DeviceTypeObject DeviceType { get; set; }
	}
}
