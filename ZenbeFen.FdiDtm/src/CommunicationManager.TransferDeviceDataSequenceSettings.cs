/*
 * Holds everything one read-from-device or write-to-device sequence needs as it moves through the
 * eleven queued steps of CommunicationManager. This covers the caller's operation and its
 * cancellation token, progress output, audit-trail callbacks, persistence and lock contexts, and
 * the localized texts for each outcome. Setting CancellationToken hooks the token so that a cancel
 * request both signals an internal event and raises CancellationRequested. The lock-retry loop
 * polls that event, and the up/download cancellation hook listens to CancellationRequested. The
 * generic subclass adds the function that starts the actual DMS upload or download.
 */
using System;
using System.Linq;
using System.Text;
using ZenbeFen.FdiDtm.CommunicationManagement;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.FdiDtm.FdiLayer;
using Fdi.DeviceModelServices.Managed;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Frame.AuditTrail;

namespace ZenbeFen.FdiDtm
{
    partial class CommunicationManager
    {
        private class TransferDeviceDataSequenceSettings
        {
            /// <summary>
            /// The caller's FDT operation; step 9 completes or fails it, so the caller's End call
            /// sees the sequence's final result.
            /// </summary>
            public ManualDtmOperation Context { get; set; }

            private DtmOperationCancellationToken _CancellationToken;

            public DtmOperationCancellationToken CancellationToken
            {
                get { return _CancellationToken; }
                // Setting the token registers OnCancellationRequested as its cancel notification,
                // so the token must be assigned before cancellation can be observed. A null value
                // would fail on the registration call.
                set
                {
                    _CancellationToken = value;
                    _CancellationToken.SetCancelNotificationAction(OnCancellationRequested);
                }
            }

            public event EventHandler CancellationRequested;

            /// <summary>
            /// Returns whether the cancel event was signalled within the timeout.
            /// CheckLicenseAndGetLocks uses a 1000 ms timeout here as the pause between lock
            /// attempts, so a cancel ends the pause early.
            /// </summary>
            public bool WaitCancellationTokenSignaled(int millisecondsTimeout)
            {
                return CancellationTokenSignaled.Wait(millisecondsTimeout);
            }

            private readonly CompletedEvent CancellationTokenSignaled = new CompletedEvent(false);

            /// <summary>
            /// Cache for GetDataTransferResultDescription; stays null until the first call builds
            /// the text.
            /// </summary>
            private string _DataTransferResultDescription;

            public IProgressConnector ProgressConnector { get; set; }

            public ManualDtmOperation WaitTransferDataSequenceOperation { get; set; }

            public FdiUpDownloadDialog FdiUpDownloadDialog { get; set; }

            public Action AuditTrailStartAction { get; set; }

            public Action<FunctionExecutionResultState, string> AuditTrailFinishAction { get; set; }

            public EditContext PersistenceEditContext { get; set; }

            public ParameterFilter PersistenceParameterFilter { get; set; }

            public DeviceLockContext DeviceLockContext { get; set; }

            public string OperationName { get; set; }

            public string LocalizedOperationTitle { get; set; }

            public string LocalizedNotLicensedError { get; set; }

            public string LocalizedDatasetNotLockedError { get; set; }

            public string LocalizedModalFunctionRunningError { get; set; }

            public string LocalizedSuccessResult { get; set; }

            public string LocalizedFailResult { get; set; }

            /// <summary>
            /// Maps the transfer result to the success or failure text; SuccessWithWarnings shares
            /// the success text, and any other value throws.
            /// </summary>
            public string GetDataTransferResultLocalizedText(UploadDownloadResult result)
            {
                switch (result)
                {
                    case UploadDownloadResult.Failed:
                        return LocalizedFailResult;
                    case UploadDownloadResult.Success:
                    case UploadDownloadResult.SuccessWithWarnings:
                        return LocalizedSuccessResult;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(result), result, "Unknown value.");
                }
            }

            public string GetDataTransferResultDescription(UploadDownloadResult result)
            {
                // The first call fixes the text and later calls return it unchanged, whatever
                // result they pass. Step 8 (message box) builds it first, and step 9 reuses the
                // same text for the failure exception.
                if (_DataTransferResultDescription == null)
                {
                    var sb = new StringBuilder(GetDataTransferResultLocalizedText(result));
                    // When the dialog collected errors or warnings, they follow on a new line. For
                    // example, a failed upload with errors gives "Read data from device failed", a
                    // line break, and then the dialog's messages.
                    if (FdiUpDownloadDialog.AreErrorsPresent || FdiUpDownloadDialog.AreWarningsPresent)
                    {
                        sb.AppendLine();
                        sb.Append(FdiUpDownloadDialog.GetMessages());
                    }
                    _DataTransferResultDescription = sb.ToString();
                }

                return _DataTransferResultDescription;
            }

            private void OnCancellationRequested()
            {
                // Signals the event first so a lock-retry pause wakes, then notifies subscribers
                // such as OnUpDownloadCancellation.
                CancellationTokenSignaled.SetCompleted();
                CancellationRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        private class TransferDeviceDataSequenceSettings<TDmsOperationResult> : TransferDeviceDataSequenceSettings
        {
            /// <summary>
            /// Starts the DMS upload or download and returns its operation; step 4 invokes it once
            /// and continues on its result.
            /// </summary>
            public Func<ManualDtmOperation<TDmsOperationResult>> EnqueueDmsDataTransferOperationFunc { get; set; }
        }
    }
}
