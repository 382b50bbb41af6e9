// Stands in for the EDD engine's managed API (Fdi.DeviceModelServices.Managed, native C++/CLI):
// the interfaces the host (the DTM) implements and hands to the engine: device communication,
// logging, data-change notification, built-in dialogs of EDD methods and the up/download dialog.
using System.Collections.Generic;
using Fdi.DeviceModelServices.Managed.Communication;

namespace Fdi.DeviceModelServices.Managed
{
    /// <summary>Carries the engine's transactions to the device.</summary>
    public interface IDeviceCommunication
    {
        void StartTransactions(CallIdentifier callIdentifier, IEnumerable<TransactionRequest> transactionRequest, ICallback<IEnumerable<TransactionResponse>> callback);

        void CancelTransactions(CallIdentifier callIdentifier);
    }

    public interface ILogging
    {
        bool IsDebugEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }
        void LogDebug(string logSource, string message);
        void LogError(string logSource, string message);
        void LogFatal(string logSource, string message);
        void LogInfo(string logSource, string message);
        void LogWarn(string logSource, string message);
    }

    public interface IDataChangeCallback
    {
        void OnDataChanged(SubscriptionId subscriptionId, IEnumerable<ChangeNotificationData> values);
    }

    /// <summary>The dialogs an EDD method (action) opens through the host; each request is FDI UID XML.</summary>
    public interface IBuiltinDialogSupport
    {
        void StartShowAcknowledgeDialog(EditContext editContext, CallIdentifier callIdentifier, string acknowledgmentRequest, ICallback<VoidResult> callback);
        void StartShowDelayMessageDialog(EditContext editContext, CallIdentifier callIdentifier, string delayMessageRequest, ICallback<VoidResult> callback);
        void StartShowParameterInputDialog(EditContext editContext, CallIdentifier callIdentifier, string inputRequest, ICallback<VoidResult> callback);
        void StartShowInputDialog(EditContext editContext, CallIdentifier callIdentifier, string inputRequest, ICallback<Value> callback);
        void StartShowMenuDialog(EditContext editContext, CallIdentifier callIdentifier, string showMenuRequest, ICallback<uint> callback);
        void StartShowMethodAbortedDialog(EditContext editContext, CallIdentifier callIdentifier, string abortRequest, ICallback<VoidResult> callback);
        void StartShowSelectionDialog(EditContext editContext, CallIdentifier callIdentifier, string selectionRequest, ICallback<uint> callback);
        void StartUpdateDialogInformation(EditContext editContext, CallIdentifier callIdentifier, string infoRequest, ICallback<VoidResult> callback);
        void StartAbortingNotification(EditContext editContext, CallIdentifier callIdentifier, string abortingNotification, ICallback<VoidResult> callback);
        void StartOnMethodDebugInfo(EditContext editContext, CallIdentifier callIdentifier, string methodDebugXmlOutput, ICallback<string> callback);
    }

    public enum ErrorDialogResult
    {
        Continue,
        Ignore,
        Abort,
    }

    /// <summary>Progress and messages of an upload or download.</summary>
    public interface IUpDownloadDialog
    {
        public sealed class MessageDescriptor
        {
            public MessageDescriptor(string parameter)
            {
                Parameter = parameter;
            }

            public string Parameter { get; }
        }

        public enum LogSeverity
        {
            Information,
            Warning,
            Error,
        }

        void StartUpdateProgressInfo(CallIdentifier callIdentifier, float progressInPercent, string message, ICallback<VoidResult> callback);
        void StartShowWarning(CallIdentifier callIdentifier, MessageDescriptor messageDescriptor, string message, string details, ICallback<VoidResult> callback);
        void StartShowDeveloperWarning(CallIdentifier callIdentifier, MessageDescriptor messageDescriptor, string message, string details, ICallback<VoidResult> callback);
        void StartShowError(CallIdentifier callIdentifier, MessageDescriptor messageDescriptor, string message, string details, ICallback<ErrorDialogResult> callback);
        void StartShowDeveloperError(CallIdentifier callIdentifier, MessageDescriptor messageDescriptor, string message, string details, ICallback<ErrorDialogResult> callback);
        void StartShowFatal(CallIdentifier callIdentifier, MessageDescriptor messageDescriptor, string message, string details, ICallback<VoidResult> callback);
        void StartShowQuestion(CallIdentifier callIdentifier, MessageDescriptor messageDescriptor, string message, string details, ICallback<ErrorDialogResult> callback);
        void StartLogMessage(CallIdentifier callIdentifier, LogSeverity severity, string message, ICallback<VoidResult> callback);
    }

    /// <summary>The outcome of a finished upload (a failed one is reported as an Error).</summary>
    public sealed class UploadResult
    {
    }

    /// <summary>The outcome of a finished download (a failed one is reported as an Error).</summary>
    public sealed class DownloadResult
    {
    }
}
