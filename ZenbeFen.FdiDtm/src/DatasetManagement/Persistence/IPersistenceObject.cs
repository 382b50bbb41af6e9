/*
 * Contract for persisted objects that carry a settable format version number.
 */
namespace ZenbeFen.FdiDtm.DatasetManagement.Persistence
{
	public interface IPersistenceObject
	{
		int PersistenceVersion { get; set; }
	}
}
