/*
 * Holds a DTM operation controller plus identifying data, and on PossibleDeadlockDetected, in
 * DEBUG builds only, asks a DtmOperationManager controller for its current status and passes any
 * non-null status to DeadlocklessManualDtmOperation.IsNoneOrAnyOtherPresent.
 */
using System;
using System.Diagnostics;
using ZenbeFen.FdiDtm.Core;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Core.Managers;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace ZenbeFen.DtmAdapter.Core
{
	internal sealed class DeadlockDigger
	{
		public DtmLoggerInstanceType DtmComponentType { get; set; }

		public Guid InstanceId { get; set; }
		public IDtmOperationController DtmOperationController { get; set; }

		public void PossibleDeadlockDetected()
		{
			PossibleDeadlockDetectedInternal();
		}

		/// <summary>
		/// Conditional("DEBUG") drops every call to this method when DEBUG is undefined, so
		/// PossibleDeadlockDetected does nothing in release builds.
		/// </summary>
		[Conditional("DEBUG")]
		private void PossibleDeadlockDetectedInternal()
		{
			// Only a DtmOperationManager offers GetCurrentStatus; a null controller or any other
			// implementation skips the check.
			if (DtmOperationController is DtmOperationManager operationManagerInstance)
			{
				DtmOperationInformation operationInformation = operationManagerInstance.GetCurrentStatus();
				if (operationInformation != null)
				{
					DeadlocklessManualDtmOperation.IsNoneOrAnyOtherPresent(operationInformation);
				}
			}
		}

		public void UpdateExecutionHistory()
		{
		}
	}
}
