/*
 * Manufacturer record with id, numeric code, name, web and contact details, and its protocol.
 */
namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class DeviceManufacturerObject
	{
		public long Id { get; set; }
		public int ManufacturerCode { get; set; }
		public string ManufacturerName { get; set; }
		public string ManufacturerUrl { get; set; }
		public string ManufacturerContact { get; set; }
		public ProtocolObject Protocol { get; set; }
	}
}
