/*
 * Declares the audit trail contract. Parameter changes are first prepared as a DtmOperation that
 * yields audit notifications, then sent along with the online flag. Uploads, downloads, methods,
 * UIPs and prints are reported as start and finish pairs, and most finish calls carry a result
 * state and failure text.
 */
using System;
using Fdt;
using Guid = System.Guid;
using JetBrains.Annotations;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Monads;
using Fdi.DeviceModelServices.Managed;
using Fdt.Dtm.CommonComponent.Contract.Services;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Frame.AuditTrail;

namespace ZenbeFen.FdiDtm.DeviceModelManagement
{
	internal interface IDtmAuditTrail
	{
		DtmOperation<FdtList<AuditTrailNotification>> PrepareModifiedParameterNotification(DtmOperationExecutionGroup exg, EditContext context, bool applyChanges);
		/// <summary>
		/// Takes the operation returned by PrepareModifiedParameterNotification, so the two calls
		/// go in that order.
		/// </summary>
		void SendModifiedParameterNotification(DtmOperation<FdtList<AuditTrailNotification>> dtmOperation, bool isOnline);

		void StartUpload();
		void StartDownload();
		void FinishUpload(FunctionExecutionResultState resultState, string failureInfo);
		void FinishDownload(FunctionExecutionResultState resultState, string failureInfo);

		void StartMethod([NotNull] string nodePath, bool isOnline);
		void FinishMethod([NotNull] string nodePath, bool isOnline, FunctionExecutionResultState resultState, string failureInfo);

		/// <summary>
		/// UIP calls identify the function by Guid and print calls by int. FinishUip takes no
		/// result state.
		/// </summary>
		void StartUip([NotNull] string title, Guid functionId, bool isOnline);
		void FinishUip([NotNull] string title, Guid functionId, bool isOnline);

		void StartPrint([NotNull] string title, int functionId, bool isOnline);
		void FinishPrint([NotNull] string title, int functionId, bool isOnline, FunctionExecutionResultState resultState, string failureInfo);
	}
}
