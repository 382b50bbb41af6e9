/*
 * Builds a fixed catalogue of DtmOperationExecutionGroup instances and exposes them as static
 * readonly fields. Each instance is constructed once from a name string, an execution type and a
 * thread type. The fields are sorted into nested static classes by area, so a caller picks a group
 * with a path such as ExG.Communication.GoOnline. No method runs here, and the only state is these
 * shared instances. Most groups pair Synchronous with the Default thread type, while Exec,
 * DeviceModel.Release, Function.ExecMessage, Ui.Exec and Ui.ExecUi are Asynchronous, and only
 * Ui.ExecUi uses the UiFunction thread type.
 */
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using ZenbeFen.FdiDtm.Core;

namespace ZenbeFen.FdiDtm
{
    /// <summary>
    /// Static and internal, so the groups are reachable only inside this assembly and the class is
    /// never instantiated; each nested class is its own type, and its field initializers run for
    /// that type rather than for ExG as a whole.
    /// </summary>
    internal static class ExG
    {
        /// <summary>
        /// Top-level group named Exec, asynchronous on the default thread type; it is a separate
        /// instance from Ui.Exec, which uses the name UiFunction.Exec.
        /// </summary>
        public static readonly DtmOperationExecutionGroup Exec = new DtmOperationExecutionGroup("Exec", DtmOperationExecutionType.Asynchronous, DtmOperationThreadType.Default);

        /// <summary>
        /// Operation groups of the report facility.
        /// </summary>
        public static class Report
        {
            /// <summary>
            /// The three report groups all have the same settings, synchronous on the default
            /// thread type, and differ only in their name strings, so each report step gets its own
            /// instance.
            /// </summary>
            public static readonly DtmOperationExecutionGroup GenerateSync = new DtmOperationExecutionGroup("Report.GenerateSync", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup ReadSync = new DtmOperationExecutionGroup("Report.ReadSync", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup SequenceSync = new DtmOperationExecutionGroup("Report.SequenceSync", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
        }

        /// <summary>
        /// Operation groups of the device model handling.
        /// </summary>
        public static class DeviceModel
        {
            /// <summary>
            /// LockSync and SyncDmsRelease are synchronous, but Release is asynchronous, so within
            /// this class only the release group differs in execution type.
            /// </summary>
            public static readonly DtmOperationExecutionGroup LockSync = new DtmOperationExecutionGroup("DeviceModel.LockSync", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            /// <summary>
            /// A different instance from Ui.Release even though the field names match; Ui.Release
            /// is synchronous and this one is asynchronous.
            /// </summary>
            public static readonly DtmOperationExecutionGroup Release = new DtmOperationExecutionGroup("DeviceModel.Release", DtmOperationExecutionType.Asynchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup SyncDmsRelease = new DtmOperationExecutionGroup("DeviceModel.SyncDmsRelease", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
        }

        /// <summary>
        /// The name strings in this class carry an ExG. prefix, unlike those of the other nested
        /// classes; each string is passed to the constructor as written.
        /// </summary>
        public static class Function
        {
            /// <summary>
            /// ExecMessage is asynchronous, while SyncFunctionInfo is synchronous; both use the
            /// default thread type.
            /// </summary>
            public static readonly DtmOperationExecutionGroup ExecMessage = new DtmOperationExecutionGroup("ExG.Function.ExecMessage", DtmOperationExecutionType.Asynchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup SyncFunctionInfo = new DtmOperationExecutionGroup("ExG.Function.SyncFunctionInfo", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
        }

        /// <summary>
        /// The dataset name strings add another dot-separated level, as in
        /// Dataset.InstanceData.ReadWriteSync, while the field names stay flat.
        /// </summary>
        public static class Dataset
        {
            public static readonly DtmOperationExecutionGroup InstanceDataReadWriteSync = new DtmOperationExecutionGroup("Dataset.InstanceData.ReadWriteSync", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup DeviceDataReadWriteSync = new DtmOperationExecutionGroup("Dataset.DeviceData.ReadWriteSync", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);

            /// <summary>
            /// Transactions get their own synchronous group, separate from the instance-data and
            /// device-data read/write groups, even though all three share the same settings.
            /// </summary>
            public static readonly DtmOperationExecutionGroup DatasetTransactionSync = new DtmOperationExecutionGroup("Dataset.Transaction.Sync", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
        }

        /// <summary>
        /// All eleven communication groups are synchronous on the default thread type and differ
        /// only in name, so each communication step has its own instance: start/stop/abort, going
        /// online or offline, online work, up/download calls and sequences, hardware scan,
        /// reconnect, delayed disconnect, status read and sequence stop.
        /// </summary>
        public static class Communication
        {
            public static readonly DtmOperationExecutionGroup StartStopAbortSync = new DtmOperationExecutionGroup("Communication.StartStopAbortSync", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);

            /// <summary>
            /// GoOnline and GoOffline are two separate instances with matching settings, so holding
            /// one group does not mean holding the other.
            /// </summary>
            public static readonly DtmOperationExecutionGroup GoOnline = new DtmOperationExecutionGroup("Communication.GoOnline", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup GoOffline = new DtmOperationExecutionGroup("Communication.GoOffline", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);

            public static readonly DtmOperationExecutionGroup DoOnline = new DtmOperationExecutionGroup("Communication.DoOnline", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);

            /// <summary>
            /// A single up/download call and a whole up/download sequence use separate groups that
            /// have identical settings.
            /// </summary>
            public static readonly DtmOperationExecutionGroup UpDownloadCallSync = new DtmOperationExecutionGroup("Communication.UpDownloadCallSync", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup UpDownloadSequenceSync = new DtmOperationExecutionGroup("Communication.UpDownloadSequenceSync", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);

            public static readonly DtmOperationExecutionGroup DoHardwareScan = new DtmOperationExecutionGroup("Communication.DoHardwareScan", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);

            public static readonly DtmOperationExecutionGroup AbortAndReconnect = new DtmOperationExecutionGroup("Communication.AbortAndReconnect", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup DelayedDisconnect = new DtmOperationExecutionGroup("Communication.DelayedDisconnect", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);

            public static readonly DtmOperationExecutionGroup ReadDeviceStatus = new DtmOperationExecutionGroup("Communication.ReadDeviceStatus", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);

            public static readonly DtmOperationExecutionGroup StopCommunicationSequence = new DtmOperationExecutionGroup("Communication.StopCommunicationSequence", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
        }

        /// <summary>
        /// All seven device model service groups are synchronous on the default thread type.
        /// </summary>
        public static class DeviceModelServices
        {
            public static readonly DtmOperationExecutionGroup Comm = new DtmOperationExecutionGroup("DeviceModelServices.Comm", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup StartStopCommunication = new DtmOperationExecutionGroup("DeviceModelServices.StopCommunication", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);

            /// <summary>
            /// Subscriptions and SyncCreateSubscriptionOnline are separate instances; the second
            /// takes the dotted name DeviceModelServices.CreateSubscription.Online rather than one
            /// that matches its field name.
            /// </summary>
            public static readonly DtmOperationExecutionGroup Subscriptions = new DtmOperationExecutionGroup("DeviceModelServices.Subscriptions", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup SyncCreateSubscriptionOnline = new DtmOperationExecutionGroup("DeviceModelServices.CreateSubscription.Online", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);

            /// <summary>
            /// Committing an edit context and closing a delayed edit context each have their own
            /// group, and neither is shared with Ui.SyncCloseEditContext.
            /// </summary>
            public static readonly DtmOperationExecutionGroup SyncCommitEditContext = new DtmOperationExecutionGroup("DeviceModelServices.SyncCommitEditContext", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup SyncCloseDelayedEditContext = new DtmOperationExecutionGroup("DeviceModelServices.SyncCloseDelayedEditContext", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup SyncInvokeActions = new DtmOperationExecutionGroup("DeviceModelServices.SyncInvokeActions ", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
        }

        /// <summary>
        /// The UI groups use the UiFunction. prefix in their name strings rather than the class
        /// name Ui; fourteen of the sixteen fields are synchronous.
        /// </summary>
        public static class Ui
        {
            /// <summary>
            /// Init, Release, Event and StatusEvent are synchronous on the default thread type.
            /// </summary>
            public static readonly DtmOperationExecutionGroup Init = new DtmOperationExecutionGroup("UiFunction.Init", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup Release = new DtmOperationExecutionGroup("UiFunction.Release", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup Event = new DtmOperationExecutionGroup("UiFunction.Event", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup StatusEvent = new DtmOperationExecutionGroup("UiFunction.StatusEvent", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            /// <summary>
            /// Exec and ExecUi are both asynchronous and differ only in thread type: Default here,
            /// UiFunction for ExecUi.
            /// </summary>
            public static readonly DtmOperationExecutionGroup Exec = new DtmOperationExecutionGroup("UiFunction.Exec", DtmOperationExecutionType.Asynchronous, DtmOperationThreadType.Default);
            /// <summary>
            /// The only field in ExG built with DtmOperationThreadType.UiFunction; every other
            /// group uses Default.
            /// </summary>
            public static readonly DtmOperationExecutionGroup ExecUi = new DtmOperationExecutionGroup("UiFunction.ExecUi", DtmOperationExecutionType.Asynchronous, DtmOperationThreadType.UiFunction);

            /// <summary>
            /// The remaining Sync groups are synchronous on the default thread type, each with its
            /// own instance, running from embedded windows through to startup info.
            /// </summary>
            public static readonly DtmOperationExecutionGroup SyncEmbeddedWindows = new DtmOperationExecutionGroup("UiFunction.SyncEmbeddedWindows", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup SyncCloseEditContext = new DtmOperationExecutionGroup("UiFunction.SyncCloseEditContext", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup SyncHeaderSubscriptions = new DtmOperationExecutionGroup("UiFunction.SyncHeaderSubscriptions", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup SyncDeviceModel = new DtmOperationExecutionGroup("UiFunction.SyncDeviceModel", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup SyncDeviceModelSubscriptions = new DtmOperationExecutionGroup("UiFunction.SyncDeviceModelSubscriptions", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup SyncDeviceModelActions = new DtmOperationExecutionGroup("UiFunction.SyncDeviceModelActions", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup SyncAccessControl = new DtmOperationExecutionGroup("UiFunction.SyncAccessControl", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup SyncDirectAccess = new DtmOperationExecutionGroup("UiFunction.SyncDirectAccess", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup SyncUipWindowActions = new DtmOperationExecutionGroup("UiFunction.SyncUipWindowActions", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
            public static readonly DtmOperationExecutionGroup SyncGetUipStartupInfo = new DtmOperationExecutionGroup("UiFunction.SyncGetUipStartupInfo", DtmOperationExecutionType.Synchronous, DtmOperationThreadType.Default);
        }
    }
}
