// Stands in for the EDD engine's managed API (Fdi.DeviceModelServices.Managed, native C++/CLI):
// the engine's service interface and its factory. Every Start* call is asynchronous: it
// answers through the ICallback it is given, under the CallIdentifier it is given.
using System.Collections.Generic;
using Fdi.DeviceModelServices.Managed.Communication;

namespace Fdi.DeviceModelServices.Managed
{
    /// <summary>What the engine is configured with for one device instance.</summary>
    public sealed class DeviceModelConfiguration
    {
        /// <summary>The folder of the device type's unpacked FDI package (catalog, EDD).</summary>
        public string PackagePath { get; set; }

        public CommunicationProtocol Protocol { get; set; }

        public ILogging Logging { get; set; }

        public IBuiltinDialogSupport BuiltinDialogSupport { get; set; }
    }

    public interface IDeviceModelServices
    {
        /// <summary>Loads the device model; fails with a ConfigurationFailedError.</summary>
        void StartConfigure(CallIdentifier callIdentifier, DeviceModelConfiguration configuration, ICallback<VoidResult> callback);

        void StartCancel(CallIdentifier callIdentifier);

        void StartEnableCommunication(CallIdentifier callIdentifier, IDeviceCommunication deviceCommunication, ICallback<VoidResult> callback);

        void StartDisableCommunication(CallIdentifier callIdentifier, ICallback<VoidResult> callback);

        /// <summary>Drops the cached device values (after direct access to the device).</summary>
        void StartInvalidateCache(CallIdentifier callIdentifier, ICallback<VoidResult> callback);

        void StartCreateEditContext(CallIdentifier callIdentifier, EditContext parentEditContext, ICallback<EditContext> callback);

        void StartCloseEditContext(CallIdentifier callIdentifier, EditContext editContext, ICallback<VoidResult> callback);

        /// <summary>Applies (or drops) the changes of an edit context into its parent.</summary>
        void StartCommit(CallIdentifier callIdentifier, EditContext editContext, bool applyChanges, ICallback<CommitResult> callback);

        /// <summary>The parameters an edit context changed (not yet committed), with their new values.</summary>
        void StartGetModifiedParameters(CallIdentifier callIdentifier, EditContext editContext, ICallback<IEnumerable<Parameter>> callback);

        void StartBrowse(CallIdentifier callIdentifier, EditContext editContext, string nodePath, ICallback<IEnumerable<BrowseResult>> callback);

        void StartRead(CallIdentifier callIdentifier, EditContext editContext, IEnumerable<ReadSpecifier> readSpecifiers, ICallback<IEnumerable<ReadResult>> callback);

        void StartWrite(CallIdentifier callIdentifier, EditContext editContext, IEnumerable<WriteSpecifier> writeSpecifiers, ICallback<IEnumerable<WriteResult>> callback);

        void StartCreateSubscription(CallIdentifier callIdentifier, EditContext editContext, uint requestedUpdateRate, IDataChangeCallback dataChangeCallback, ICallback<CreateSubscriptionResult> callback);

        void StartDeleteSubscription(CallIdentifier callIdentifier, SubscriptionId subscriptionId, ICallback<VoidResult> callback);

        void StartSubscribe(CallIdentifier callIdentifier, SubscriptionId subscriptionId, IEnumerable<MonitoredItemSpecifier> monitoredItems, ICallback<IEnumerable<SubscribeResult>> callback);

        void StartUnsubscribe(CallIdentifier callIdentifier, SubscriptionId subscriptionId, IEnumerable<MonitoredItemId> monitoredItemIds, ICallback<IEnumerable<UnsubscribeResult>> callback);

        /// <summary>Runs an EDD method (action); its dialogs go to the configured IBuiltinDialogSupport.</summary>
        void StartInvokeAction(CallIdentifier callIdentifier, EditContext editContext, string nodePath, ICallback<Value> callback);

        /// <summary>Reads every uploadable parameter from the device into the offline data set.</summary>
        void StartUpload(CallIdentifier callIdentifier, IUpDownloadDialog dialog, ICallback<UploadResult> callback);

        /// <summary>Writes every downloadable parameter of the offline data set to the device.</summary>
        void StartDownload(CallIdentifier callIdentifier, IUpDownloadDialog dialog, ICallback<DownloadResult> callback);

        /// <summary>The offline data set's parameter values (for the DTM's persistence).</summary>
        void StartGetOfflineParameters(CallIdentifier callIdentifier, ICallback<IEnumerable<Parameter>> callback);

        /// <summary>Restores offline parameter values (from the DTM's persistence).</summary>
        void StartSetOfflineParameters(CallIdentifier callIdentifier, IEnumerable<Parameter> parameters, ICallback<VoidResult> callback);
    }

    public static class DeviceModelServicesFactory
    {
        public static IDeviceModelServices Create() => new Engine.DeviceModelServices();
    }
}
