/*
 * Immutable pair of a device type code and a manufacturer code, both fixed at construction.
 */
namespace ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer
{
	public sealed class WildcardLicensedDeviceType
	{
		public readonly int DeviceTypeCode;
		public readonly int ManufacturerCode;

		public WildcardLicensedDeviceType(int deviceTypeCode, int manufacturerCode)
		{
			this.DeviceTypeCode = deviceTypeCode;
			this.ManufacturerCode = manufacturerCode;
		}
	}
}
