/*
 * Argument and result of storing one device type from a package. The argument carries the package,
 * device type, options and any conflicts so far; the result carries the stored object and its own
 * conflicts.
 */
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmManager.Interfaces.Services
{
	public class StoreDeviceTypeArg
	{
		public PackageInfo Package
		{
			get;
			set;
		}

		public DeviceTypeSet.DeviceType DeviceType
		{
			get;
			set;
		}

		public FindConflictsOptions FindConflictsOptions
		{
			get;
			set;
		}

		public Conflicts Conflicts
		{
			get;
			set;
		} = new Conflicts();
	}

	public class StoreDeviceTypeResult
	{
		public StoreDeviceTypeResult()
		{
			this.Conflicts = new Conflicts();
		}

		public PackageInfo Package
		{
			get;
			set;
		}

		public DeviceTypeSet.DeviceType DeviceType
		{
			get;
			set;
		}

		public DeviceTypeObject DeviceTypeObject
		{
			get;
			set;
		}

		public Conflicts Conflicts { get; set; }

		/// <summary>
		/// Success depends only on a stored object being present, not on whether Conflicts is
		/// empty.
		/// </summary>
		public bool IsSuccess => DeviceTypeObject != null;
	}
}
