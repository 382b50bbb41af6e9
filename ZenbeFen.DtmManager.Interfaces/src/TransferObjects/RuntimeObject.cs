/*
 * Runtime with its id and name.
 */
namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class RuntimeObject
	{
		public long Id { get; set; }
		public string RuntimeName { get; set; }
	}
}
