/*
 * Extends the device data contract with the DTM service role and a setter for the device-side
 * modification state.
 */
using ZenbeFen.FdiDtm.Core;
using Fdt.Datatypes;
using Fdt.Dtm.CommonComponent.Contract.Services;
using Fdt.Dtm.DataAccess;
using Fdt.Exceptions;
using Fdt.Trace;
using JetBrains.Annotations;

namespace ZenbeFen.FdiDtm.DatasetManagement
{
	internal interface IDtmDeviceData : IDeviceData, IDtmService
	{
		void SetModifiedInDevice(ModificationInDevice modificationInDevice);
	}
}
