/*
 * Contract that answers whether a device type, identified by its EddGuid, is licensed.
 */
using ZenbeFen.FdiDtm.Common;
using Fdt.Dtm.CommonComponent.Contract.Services;
using Fdt.Dtm.DataAccess;
using JetBrains.Annotations;

namespace ZenbeFen.FdiDtm.DeviceModelManagement.Licensing
{
	internal interface ILicenseValidator
	{
		bool IsLicensed(EddGuid deviceType);
	}
}
