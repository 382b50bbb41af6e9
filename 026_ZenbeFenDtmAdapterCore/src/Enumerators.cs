using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.Core
{
	public enum StorageState
	{
		Transient,
		Persistent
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
