/*
 * Serializable license status; NotLicensed implicitly takes the value 1.
 */
using System.Runtime.Serialization;

namespace ZenbeFen.FdiDtm.DeviceModelManagement.Licensing
{
	[DataContract]
	public enum LicenseType
	{
		[EnumMember] Licensed = 0,
		[EnumMember] NotLicensed
	}
}
