/*
 * Protocol with id, name and a flag marking it unknown.
 */
namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class ProtocolObject
	{
		public long Id { get; set; }
		public string ProtocolName { get; set; }
		public bool IsUnknown { get; set; }
	}
}
