/*
 * Extends builtin dialog support with settable callbacks for action requests and warning dialogs.
 * It adds start and completion notices keyed by an invoke-action Guid and an edit context,
 * completion firing for a transaction Guid, and cancellation.
 */
using System;
using ZenbeFen.FdiDtm.FdiLayer.ActionManagement;
using Fdi.DeviceModelServices.Managed;
using Fdt.Align;
using Fdt.Dict;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Ui;
using Fdt.Ids;

namespace ZenbeFen.FdiDtm.FdiLayer
{	
	internal interface IDmsBuiltinDialogSupport : IBuiltinDialogSupport
	{
		ActionManagement.HandleActionRequest HandleActionRequestCallback { get; set; }
		WarningMessageDialog WarningMessageDialogCallback { get; set; }

		Guid InvokeActionId { get; }
		void ActionStarted(Guid invokeActionId, EditContext editContext);
		void ActionCompleted(Guid invokeActionId, EditContext editContext);

		void FireBuiltinCompletion(Guid trsId, ActionResponse response);
		void MarkActionRequestAsCanceled();

		/// <summary>
		/// The completion callback is optional and defaults to null.
		/// </summary>
		void ForceCancelAction(EditContext editContext, Action actionsCompleted = null);
	}
}
