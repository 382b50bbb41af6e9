/*
 * Manufacturer as named in a license: code, name and protocol.
 */
namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class LicenseManufacturerObject
	{
		public int ManufacturerCode { get; set; }
		public string ManufacturerName { get; set; }
		public ProtocolObject Protocol { get; set; }
	}
}
