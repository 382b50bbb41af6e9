/*
 * Outgoing notifications raised toward the caller for parameter changes, errors, progress, upload
 * and download results, closed applications, function and online state changes, release
 * preparation, finished invoked functions, scan responses, audit entries and transaction bounds.
 */
namespace ZenbeFen.DtmAdapter.Managers.LifetimeManagement
{
    internal interface IOutgoingEventManager
    {
        // an invoked function has changed these values
        void OnParameterChanged(string parameter);

        void OnErrorMessage(string errorMessage);

        // progress
        void OnProgress(
            string title,
            short percent,
            bool show);

        // upload / download responses
        void OnUploadFinished(
            string invokeId,
            bool success);

        /// <summary>
        /// Reports the end of a download for invokeId, with success as its outcome.
        /// </summary>
        void OnDownloadFinished(
            string invokeId,
            bool success);

        // simple notifications
        void OnApplicationClosed(string invokeId);
        void OnFunctionChanged();
        void OnChannelFunctionChanged(string channelPath);
        void OnPrint(string functionCall);
        void OnNavigation();
        void OnOnlineStateChanged(
            bool onlineState); 

        void OnPreparedToRelease();

        /// <summary>
        /// Signals that communication is prepared for release, as distinct from OnPreparedToRelease
        /// for the whole object.
        /// </summary>
        void OnPreparedToReleaseCommunication();


        // function result
        void OnInvokedFunctionFinished(
            string invokeId,
            bool success);

        // communication
        void OnScanResponse(
            string invokeId,
            string response);

        /// <summary>
        /// Passes one audit trail log entry as a string.
        /// </summary>
        void OnAuditTrailEvent(string logEntry);

        /// <summary>
        /// The two transaction events return a bool, unlike the void notifications above.
        /// </summary>
        bool OnEndTransaction();

        bool OnStartTransaction();
    }
}
