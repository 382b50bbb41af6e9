/*
 * Device classification with its id and name.
 */
namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class DeviceClassificationObject
	{
		public long Id { get; set; }
		public string DeviceClassificationName { get; set; }
	}
}
