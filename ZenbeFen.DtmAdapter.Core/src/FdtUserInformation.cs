/*
 * Immutable, data-contract serializable record of user name, role and project that derives a user
 * level from the role string and builds an Fdt.UserInfo at construction. Roles "observer" and
 * "operator" map to the Fdt User level; "maintenance" and "planningEngineer" map to Administrator;
 * any other role, including null, becomes Observer and so User.
 */
using System.Runtime.Serialization;
using ZenbeFen.DtmAdapter.Core.Extensions;

namespace ZenbeFen.DtmAdapter.Core
{
	[DataContract]
	internal sealed class FdtUserInformation
	{
		[DataMember]
		private readonly string _UserName;

		[DataMember]
		private readonly string _UserRole;

		[DataMember]
		private readonly string _ProjectName;

		[DataMember]
		private readonly FdtUserLevel _UserLevel;

		[DataMember]
		private readonly Fdt.UserInfo _UserInfo;

		/// <summary>
		/// Shared default with no user or project name and the observer role.
		/// </summary>
		public static readonly FdtUserInformation UnknownObserver = new(null, "observer", null);

		public FdtUserInformation(string userName, string userRole, string projectName)
		{
			_UserName = userName;
			_UserRole = userRole;
			_ProjectName = projectName;
			// _UserLevel must be set before the initializer below, which reads UserLevel through
			// ConvertUserLevel.
			_UserLevel = ParseUserRole(userRole);
			_UserInfo = new Fdt.UserInfo
			{
				Name = userName,
				ProjectName = projectName,
				Level = ConvertUserLevel(UserLevel)
			};
		}

		public string UserName
		{
			get
			{
				return _UserName;
			}
		}

		public string UserRole
		{
			get
			{
				return _UserRole;
			}
		}

		public string ProjectName
		{
			get
			{
				return _ProjectName;
			}
		}

		public FdtUserLevel UserLevel
		{
			get
			{
				return _UserLevel;
			}
		}

		public Fdt.UserInfo UserInfo
		{
			get
			{
				return _UserInfo;
			}
		}

		private FdtUserLevel ParseUserRole(string value)
		{
			// Matching is exact and case-sensitive: "Operator" or "planningengineer" fall to the
			// default and yield Observer.
			return value switch
			{
				"observer" => FdtUserLevel.Observer,
				"operator" => FdtUserLevel.Operator,
				"maintenance" => FdtUserLevel.Maintenance,
				"planningEngineer" => FdtUserLevel.PlanningEngineer,
				_ => FdtUserLevel.Observer,
			};
		}

		private Fdt.UserInfo.UserLevel ConvertUserLevel(FdtUserLevel fdtUserLevel)
		{
			if (fdtUserLevel.IsObserver() || fdtUserLevel.IsOperator())
			{
				return Fdt.UserInfo.UserLevel.User;
			}
			return Fdt.UserInfo.UserLevel.Administrator;
		}
	}
}
