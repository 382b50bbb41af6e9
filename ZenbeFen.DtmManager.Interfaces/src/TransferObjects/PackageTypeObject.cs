/*
 * Package type with its id and name.
 */
namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class PackageTypeObject
	{
		public long Id { get; set; }
		public string PackageTypeName { get; set; }
	}
}
