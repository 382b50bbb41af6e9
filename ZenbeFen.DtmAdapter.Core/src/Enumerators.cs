using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.Core
{
	/// <summary>
	/// Where the DTM's data stand: not yet set (IdleState), newly created, stored by the frame, modified since, or held
	/// in the frame's data set.
	/// </summary>
	public enum StorageState
	{
		Transient,
		Persistent,
		IdleState,
		Created,
		Stored,
		Modified,
		Dataset
	}

	/// <summary>
	/// The member order defines the underlying values 0 to 3, and the order rises with privilege.
	/// </summary>
	[DataContract]
	public enum FdtUserLevel
	{
		[EnumMember]
		Observer,

		[EnumMember]
		Operator,

		[EnumMember]
		Maintenance,

		[EnumMember]
		PlanningEngineer
	}
}
