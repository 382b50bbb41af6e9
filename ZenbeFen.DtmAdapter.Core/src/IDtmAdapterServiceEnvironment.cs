/*
 * Extends the DTM service environment contract with the adapter system tag, a read-only frame and
 * the current user's information; DtmAdapterServiceEnvironment implements it and DtmAdapterService
 * casts its environment to it.
 */
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Frame;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.Infrastructure;
using ZenbeFen.Infrastructure.LightInject;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Core.Managers;

namespace ZenbeFen.DtmAdapter.Core
{
	internal interface IDtmAdapterServiceEnvironment : IDtmServiceEnvironment
	{
		string DtmAdapterSystemTag { get; set; }

		IFrame Frame { get; }

		FdtUserInformation UserInformation { get; set; }
	}
}
