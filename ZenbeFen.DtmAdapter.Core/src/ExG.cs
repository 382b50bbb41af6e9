/*
 * Shared static execution groups that label DTM operations by area (core, GUI, host), each with a
 * name and an execution type. Groups given DtmParallel or DtmSequential pass it explicitly; the
 * rest take the constructor's default type.
 */
using ZenbeFen.FdiDtm.Core;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace ZenbeFen.DtmAdapter.Core
{
	/// <summary>
	/// Each group is a static readonly field, so every operation naming a group refers to the same
	/// instance.
	/// </summary>
	internal static class ExG
	{
		public static class Core
		{
			/// <summary>
			/// Exec passes DtmParallel; the six groups after it pass DtmSequential.
			/// </summary>
			public static readonly DtmOperationExecutionGroup Exec = new("Core.Exec", DtmOperationExecutionType.DtmParallel);
			public static readonly DtmOperationExecutionGroup Startup = new("Core.Startup", DtmOperationExecutionType.DtmSequential);
			public static readonly DtmOperationExecutionGroup ShutDown = new("Core.ShutDown", DtmOperationExecutionType.DtmSequential);
			public static readonly DtmOperationExecutionGroup UpDownload = new("Core.UpDownload", DtmOperationExecutionType.DtmSequential);
			public static readonly DtmOperationExecutionGroup OutgoingEvents = new("Core.OutgoingEvents", DtmOperationExecutionType.DtmSequential);
			public static readonly DtmOperationExecutionGroup ConnectionManagement = new("Core.ConnectionManagement", DtmOperationExecutionType.DtmSequential);
			public static readonly DtmOperationExecutionGroup CommunicationManagement = new("Core.CommunicationManagement", DtmOperationExecutionType.DtmSequential);
			/// <summary>
			/// From here to TransactionManagementNestedRequests the core groups pass no execution
			/// type and use the default.
			/// </summary>
			public static readonly DtmOperationExecutionGroup CommunicationManagementNestedRequests = new("Core.CommunicationManagement.NestedRequests");
			public static readonly DtmOperationExecutionGroup SyncDatasetTransactions = new("Core.SyncDatasetTransactions");
			public static readonly DtmOperationExecutionGroup GetParameters = new("Core.GetParameters");
			public static readonly DtmOperationExecutionGroup SetParameters = new("Core.SetParameters");
			public static readonly DtmOperationExecutionGroup TransactionManagement = new("Core.TransactionManagement");
			public static readonly DtmOperationExecutionGroup TransactionManagementNestedRequests = new("Core.TransactionManagement.NestedRequests");
			/// <summary>
			/// GuiMessageConnector is the only other parallel core group besides Exec.
			/// </summary>
			public static readonly DtmOperationExecutionGroup GuiMessageConnector = new("Core.GuiMessageConnector", DtmOperationExecutionType.DtmParallel);
		}

		public static class Gui
		{
			/// <summary>
			/// InitAndRelease, InitSequence and ReleaseSequence use the default execution type.
			/// </summary>
			public static readonly DtmOperationExecutionGroup InitAndRelease = new("Gui.InitAndRelease");
			public static readonly DtmOperationExecutionGroup InitSequence = new("Gui.InitSequence");
			public static readonly DtmOperationExecutionGroup ReleaseSequence = new("Gui.ReleaseSequence");
			public static readonly DtmOperationExecutionGroup DtmUiMessaging = new("Gui.IDtmUiMessaging", DtmOperationExecutionType.DtmParallel);
			/// <summary>
			/// Event and Exec share the name "Gui.Exec" but are separate instances: Event uses the
			/// default type, Exec passes DtmParallel.
			/// </summary>
			public static readonly DtmOperationExecutionGroup Event = new("Gui.Exec");
			public static readonly DtmOperationExecutionGroup Exec = new("Gui.Exec", DtmOperationExecutionType.DtmParallel);
		}

		public static class Host
		{
			/// <summary>
			/// Both host groups are parallel and carry the "FDT12Host" prefix instead of "Host".
			/// </summary>
			public static readonly DtmOperationExecutionGroup IncomingFdtCalls = new("FDT12Host.IncomingCalls", DtmOperationExecutionType.DtmParallel);

			public static readonly DtmOperationExecutionGroup OutgoingFdtCalls = new("FDT12Host.OutgoingCalls", DtmOperationExecutionType.DtmParallel);
		}
	}
}
