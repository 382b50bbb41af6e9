/*
 * One device type revision as text, tied to the owner's id.
 */
namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class DeviceTypeRevisionObject
	{
		public long IdDeviceType { get; set; }
		public string DeviceTypeRevision { get; set; }
	}
}
