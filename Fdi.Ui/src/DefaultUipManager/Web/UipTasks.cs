namespace Fdi.Ui.DefaultUipManager.Web
{
    using System;
    using System.ServiceModel;
    using System.Threading;
    using System.Threading.Tasks;
    using DeviceAccess;
    using Fdi.Frame;
    using Fdi.Frame.AuditTrail;
    using Fdi.Frame.ImportExport;
    using Fdi.Ui.DefaultUipManager.UipHost;
    using Fdi.Ui.Web.Backend;
    using Newtonsoft.Json;

    /// <summary>
    ///     Implements the <see cref="IUipTasks" /> and handles errors and log traces
    /// </summary>
    /// <seealso cref="Fdi.Ui.Web.Backend.IUipTasks" />
    public class UipTasks : IUipTasks
    {
        /// <summary>
        /// Proxy for the hosting service. Every public member forwards to it through one of the
        /// Execute helpers below, so each call is logged and its errors are converted.
        /// </summary>
        private readonly IUipServiceContract _uipServiceProxy;
        /// <summary>
        /// Sink for this class's own call tracing. It is separate from the TraceData and TraceEvent
        /// calls that are forwarded to the host.
        /// </summary>
        private readonly ITrace _logService;
        /// <summary>
        /// Shared counter for Browse, Read and Write, so their transaction ids differ across all
        /// three kinds. Post-increment makes the first id 0. Being a uint, it wraps from 4294967295
        /// back to 0 even though each id is widened to ulong.
        /// </summary>
        private uint _nextTransactionId;

        /// <summary>
        /// Initializes a new instance of the <see cref="Fdi.Ui.DefaultUipManager.Web.UipTasks"/> class.
        /// </summary>
        /// <param name="uipServiceProxy">
        /// The uip service proxy.
        /// </param>
        /// <param name="logService">
        /// The log service.
        /// </param>
        public UipTasks(IUipServiceContract uipServiceProxy, ITrace logService)
        {
            // The constructor stores both dependencies exactly as given. It does not check them
            // for null.
            _uipServiceProxy = uipServiceProxy;
            // Every call writes through this trace both before and after the forwarded call.
            _logService = logService;
        }

        /// <summary>
        ///     Browses the specified node to browse asynchronously.
        /// </summary>
        /// <param name="nodeToBrowse">
        ///     The node to browse.
        /// </param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>
        ///     The <see cref="FdiList{BrowseResult}" />.
        /// </returns>
        public async Task<FdiList<BrowseResult>> BrowseAsync(
            NodeSpecifier nodeToBrowse,
            CancellationToken token)
        {
            // block already canceled or network lost requests
            token.ThrowIfCancellationRequested();

            // ReSharper disable once RedundantNameQualifier
            ulong transactionId = _nextTransactionId++;

            // register for the cancellation events which might indicate that a user
            // requested to cancel or that the executing FDT/FDI component is about to be closed.
            token.Register(
                () =>
                {
                    // Log as well
                    Execute(
                        nameof(IUipServiceContract.CancelBrowse),
                        () => _uipServiceProxy.CancelBrowse(transactionId),
                        new { transactionId, nodeToBrowse });
                });

            // Log as well
            return await ExecuteAsync(
                       nameof(BrowseAsync),
                       () => _uipServiceProxy.BeginBrowse(transactionId, nodeToBrowse, null, null),
                       _uipServiceProxy.EndBrowse,
                       new { transactionId, nodeToBrowse });
        }

        /// <summary>
        ///     Reads the specified attributes to read asynchronously.
        /// </summary>
        /// <param name="attributesToRead">
        ///     The attributes to read.
        /// </param>
        /// <param name="returnInnerErrorInfo">
        ///     A value indicating whether or not partial inner errors are acceptable.
        /// </param>
        /// <param name="maxAge">
        ///     The maximum amount of time, in milliseconds, for which cached data may be returned.
        ///     A value of zero indicates no caching can be used.
        /// </param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>
        ///     The <see cref="FdiList{ReadResult}" />.
        /// </returns>
        public async Task<FdiList<ReadResult>> ReadAsync(
            FdiList<ReadSpecifier> attributesToRead,
            bool returnInnerErrorInfo,
            uint maxAge,
            CancellationToken token)
        {
            // block already canceled or network lost requests
            token.ThrowIfCancellationRequested();

            // ReSharper disable once RedundantNameQualifier
            ulong transactionId = _nextTransactionId++;

            // register for the cancellation events which might indicate that a user
            // requested to cancel or that the executing FDT/FDI component is about to be closed.
            token.Register(
                () =>
                {
                    // Log as well
                    Execute(
                        nameof(IUipServiceContract.CancelRead),
                        () => _uipServiceProxy.CancelRead(transactionId),
                        new { transactionId, attributesToRead });
                });

            // Log as well
            return await ExecuteAsync(
                       nameof(ReadAsync),
                       () => _uipServiceProxy.BeginRead(
                           transactionId,
                           attributesToRead,
                           returnInnerErrorInfo,
                           maxAge,
                           null,
                           null),
                       _uipServiceProxy.EndRead,
                       new { transactionId, attributesToRead });
        }

        /// <summary>
        ///     Writes the specified variables to write asynchronously.
        /// </summary>
        /// <param name="variablesToWrite">
        ///     The variables to write.
        /// </param>
        /// <param name="returnInnerErrorInfo">
        ///     A value indicating whether or not partial inner errors are acceptable.
        /// </param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>
        ///     The <see cref="FdiList{WriteResult}" />.
        /// </returns>
        public async Task<FdiList<WriteResult>> WriteAsync(
            FdiList<WriteSpecifier> variablesToWrite,
            bool returnInnerErrorInfo,
            CancellationToken token)
        {
            // block already canceled or network lost requests
            token.ThrowIfCancellationRequested();

            // ReSharper disable once RedundantNameQualifier
            ulong transactionId = _nextTransactionId++;

            // register for the cancellation events which might indicate that a user
            // requested to cancel or that the executing FDT/FDI component is about to be closed.
            token.Register(
                () =>
                {
                    // Log as well
                    Execute(
                        nameof(IUipServiceContract.CancelWrite),
                        () => _uipServiceProxy.CancelWrite(transactionId),
                        new { transactionId, variablesToWrite });
                });

            // Log as well
            return await ExecuteAsync(
                       nameof(WriteAsync),
                       () => _uipServiceProxy.BeginWrite(
                           transactionId,
                           variablesToWrite,
                           returnInnerErrorInfo,
                           null,
                           null),
                       _uipServiceProxy.EndWrite,
                       new { transactionId, variablesToWrite });
        }

        /// <summary>
        ///     Closes the user interface asynchronously.
        /// </summary>
        /// <param name="fdiInvokeId">
        ///     The FDI invoke identifier.
        /// </param>
        public async Task CloseUserInterface(InvokeId fdiInvokeId)
        {
            // Log as well
            await ExecuteAsync(
                nameof(CloseUserInterface),
                () => _uipServiceProxy.BeginCloseDtmUi(fdiInvokeId, null, null),
                _uipServiceProxy.EndCloseDtmUi,
                null);
        }

        /// <summary>
        ///     Creates the subscription asynchronously.
        /// </summary>
        /// <param name="requestedUpdateRate">
        ///     The requested update rate.
        /// </param>
        /// <returns>
        ///     The <see cref="SubscriptionId" />.
        /// </returns>
        public Task<SubscriptionId> CreateSubscriptionAsync(uint requestedUpdateRate)
        {
            // Log as well
            return ExecuteAsync(
                nameof(CreateSubscriptionAsync),
                () => _uipServiceProxy.BeginCreateSubscription(requestedUpdateRate, null, null),
                _uipServiceProxy.EndCreateSubscription,
                new { requestedUpdateRate });
        }

        /// <summary>
        ///     Deletes the subscription asynchronously.
        /// </summary>
        /// <param name="subscriptionId">
        ///     The subscription identifier.
        /// </param>
        public Task DeleteSubscriptionAsync(SubscriptionId subscriptionId)
        {
            // Log as well
            return ExecuteAsync(
                nameof(DeleteSubscriptionAsync),
                () => _uipServiceProxy.BeginDeleteSubscription(subscriptionId, null, null),
                _uipServiceProxy.EndDeleteSubscription,
                new { subscriptionId });
        }

        /// <summary>
        ///     Exits the direct access asynchronously.
        /// </summary>
        /// <param name="invalidateCache">
        ///     The invalidate cache.
        /// </param>
        public async Task ExitDirectAccessAsync(bool invalidateCache)
        {
            // Log as well
            await ExecuteAsync(
                nameof(ExitDirectAccessAsync),
                () => _uipServiceProxy.BeginExitDirectAccess(invalidateCache, null, null),
                _uipServiceProxy.EndExitDirectAccess,
                new { invalidateCache });
        }

        /// <summary>
        ///     Exits the lock asynchronously.
        /// </summary>
        /// <param name="node">
        ///     The node.
        /// </param>
        public async Task ExitLockAsync(NodeSpecifier node)
        {
            // Log as well
            await ExecuteAsync(
                nameof(ExitLockAsync),
                () => _uipServiceProxy.BeginExitLock(node, null, null),
                _uipServiceProxy.EndExitLock,
                new { node });
        }

        /// <summary>
        ///     Finish export on the upip asynchronously.
        /// </summary>
        /// <param name="fileHandle">
        ///     The file handle, obtained by <seealso cref="InitExportAsync" /> request.
        /// </param>
        /// <param name="doSave">
        ///     if set to <c>true</c> the export takes place.
        /// </param>
        public async Task FinishExportAsync(uint fileHandle, bool doSave)
        {
            // Log as well
            await ExecuteAsync(
                nameof(FinishExportAsync),
                () => _uipServiceProxy.BeginFinishExport(fileHandle, doSave, null, null),
                _uipServiceProxy.EndFinishExport,
                new { fileHandle, doSave });
        }

        /// <summary>
        ///     Finishes a file import on the container asynchronously.
        /// </summary>
        /// <param name="fileHandle">
        ///     The file handle, obtained by <see cref="InitImportAsync(string, string, int)" /> request.
        /// </param>
        public async Task FinishImportAsync(uint fileHandle)
        {
            // Log as well
            await ExecuteAsync(
                nameof(FinishImportAsync),
                () => _uipServiceProxy.BeginFinishImport(fileHandle, null, null),
                _uipServiceProxy.EndFinishImport,
                new { fileHandle });
        }

        /// <summary>
        ///     Finishes the file open on the upip as requested asynchronously.
        /// </summary>
        /// <param name="fileHandle">
        ///     The file handle (obtained by <see cref="InitOpenDefaultApplicationAsync" />
        ///     or overwritten with less significant bits in case of an temporary file returned by the container).
        /// </param>
        /// <param name="doOpen">
        ///     If set to <c>true</c> the considered file shall be opened.
        /// </param>
        public async Task FinishOpenDefaultApplicationAsync(uint fileHandle, bool doOpen)
        {
            // Log as well
            await ExecuteAsync(
                nameof(FinishOpenDefaultApplicationAsync),
                () => _uipServiceProxy.BeginFinishOpenDefaultApplication(fileHandle, doOpen, null, null),
                _uipServiceProxy.EndFinishOpenDefaultApplication,
                new { fileHandle, doOpen });
        }

        /// <summary>
        ///     Gets the hosting environment versions asynchronously.
        /// </summary>
        /// <returns>
        ///     The <see cref="FdiList{HostProperty}" />.
        /// </returns>
        public async Task<FdiList<HostProperty>> GetHostingPropertiesAsync()
        {
            // Log as well
            return await ExecuteAsync(
                       nameof(GetHostingPropertiesAsync),
                       _uipServiceProxy.GetHostingProperties,
                       string.Empty);
        }

        /// <summary>
        ///     Inits the direct access asynchronously.
        /// </summary>
        /// <param name="context">
        ///     The context.
        /// </param>
        public async Task InitDirectAccessAsync(string context)
        {
            // Log as well
            await ExecuteAsync(
                nameof(InitDirectAccessAsync),
                () => _uipServiceProxy.BeginInitDirectAccess(context, null, null),
                _uipServiceProxy.EndInitDirectAccess,
                new { context });
        }

        /// <summary>
        ///     Initializes the file export asynchronously.
        /// </summary>
        /// <param name="suggestedFileName">
        ///     The suggested file name.
        /// </param>
        /// <param name="filter">
        ///     The file name filter used to specify the resulting file type (e.g. "Excel|*.xlsx|CSV|*.csv").
        /// </param>
        /// <param name="suggestedFilterIndex">
        ///     The suggested filter index, to be selected among the items defined by the filter, individual filters are
        ///     separated by "|".
        /// </param>
        /// <returns>The <see cref="InitExportResponse"/></returns>
        public async Task<InitExportResponse> InitExportAsync(
            string suggestedFileName,
            string filter,
            int suggestedFilterIndex)
        {
            // Log as well
            return await ExecuteAsync(
                       nameof(InitExportAsync),
                       () => _uipServiceProxy.BeginInitExport(suggestedFileName, filter, suggestedFilterIndex, null, null),
                       _uipServiceProxy.EndInitExport,
                       new { suggestedFileName, filter, suggestedFilterIndex });
        }

        /// <summary>
        ///     Initializes synchronization on the server when a session is established between the server and user agent.
        /// </summary>
        public async Task InitializeAsync()
        {
            // Log as well
            await ExecuteAsync(
                nameof(InitializeAsync),
                () => _uipServiceProxy.BeginInitialize(null, null),
                _uipServiceProxy.EndInitialize,
                string.Empty);
        }

        /// <summary>
        ///     Initializes the file import.
        /// </summary>
        /// <param name="suggestedFileName">
        ///     The suggested file name.
        /// </param>
        /// <param name="filter">
        ///     The file name filter used to specify the resulting file type (e.g. "Excel|*.xlsx|CSV|*.csv").
        /// </param>
        /// <param name="suggestedFilterIndex">
        ///     The suggested filter index, to be selected among the items defined by the filter, individual filters are
        ///     separated by "|".
        /// </param>
        /// <returns>The <see cref="InitImportResponse"/></returns>
        public async Task<InitImportResponse> InitImportAsync(
            string suggestedFileName,
            string filter,
            int suggestedFilterIndex)
        {
            // Log as well
            return await ExecuteAsync(
                       nameof(InitImportAsync),
                       () => _uipServiceProxy.BeginInitImport(suggestedFileName, filter, suggestedFilterIndex, null, null),
                       _uipServiceProxy.EndInitImport,
                       new { suggestedFileName, filter, suggestedFilterIndex });
        }

        /// <summary>
        ///     Inits the lock asynchronously.
        /// </summary>
        /// <param name="node">
        ///     The node.
        /// </param>
        /// <param name="context">
        ///     The context.
        /// </param>
        public async Task InitLockAsync(NodeSpecifier node, string context)
        {
            // Log as well
            await ExecuteAsync(
                nameof(InitLockAsync),
                () => _uipServiceProxy.BeginInitLock(node, context, null, null),
                _uipServiceProxy.EndInitLock,
                new { node, context });
        }

        /// <summary>
        ///     Initiates the default application opening on the user agent.
        /// </summary>
        /// <param name="suggestedFileName">Name of the suggested file.</param>
        /// <returns>The file handle.</returns>
        public async Task<uint> InitOpenDefaultApplicationAsync(string suggestedFileName)
        {
            // Log as well
            return await ExecuteAsync(
                       nameof(InitOpenDefaultApplicationAsync),
                       () => _uipServiceProxy.BeginInitOpenDefaultApplication(suggestedFileName, null, null),
                       _uipServiceProxy.EndInitOpenDefaultApplication,
                       new { suggestedFileName });
        }

        /// <summary>
        ///     Loads the user settings asynchronously.
        /// </summary>
        /// <returns>
        ///     Name-value-pair list with the user settings to be loaded.
        /// </returns>
        public async Task<FdiList<UserSetting>> LoadUserSettingsAsync()
        {
            // Log as well
            return await ExecuteAsync(
                       nameof(LoadUserSettingsAsync),
                       _uipServiceProxy.LoadUserSettings,
                       string.Empty);
        }

        /// <summary>
        ///     Messages the box was closed.
        /// </summary>
        /// <param name="messageBoxWindowHandle">
        ///     The message box window handle.
        /// </param>
        public void MessageBoxClosed(IntPtr messageBoxWindowHandle)
        {
            // Log as well
            Execute(
                nameof(MessageBoxClosed),
                () => _uipServiceProxy.MessageBoxClosed(messageBoxWindowHandle),
                new { messageBoxWindowHandle });
        }

        /// <summary>
        ///     Messages the box was opened.
        /// </summary>
        /// <param name="messageBoxWindowHandle">
        ///     The message box window handle.
        /// </param>
        public void MessageBoxOpened(IntPtr messageBoxWindowHandle)
        {
            // Log as well
            Execute(
                nameof(MessageBoxOpened),
                () => _uipServiceProxy.MessageBoxOpened(messageBoxWindowHandle),
                new { messageBoxWindowHandle });
        }

        /// <summary>
        ///     Logs the audit trail notification.
        /// </summary>
        /// <param name="auditTrailNotifications">The notification objects.</param>
        /// <param name="description">The notification description.</param>
        /// <param name="isOnlineNotification">Indicates if the notification belongs to online actions.</param>
        public void LogAuditTrailMessage(
            FdiList<AuditTrailNotification> auditTrailNotifications,
            string description,
            bool isOnlineNotification)
        {
            // Log as well
            Execute(
                nameof(LogAuditTrailMessage),
                () => _uipServiceProxy.Notify(auditTrailNotifications, description, isOnlineNotification),
                new { auditTrailNotifications, description, isOnlineNotification });
        }

        /// <summary>
        ///     Opens the user interface.
        /// </summary>
        /// <param name="uipId">The user interface plugin id.</param>
        /// <param name="openModal">
        ///     open as modal dialog.
        /// </param>
        public async Task<InvokeId> OpenUserInterface(string uipId, bool openModal)
        {
            // The modal path discards whatever EndOpenDtmUiModal yields. Only the non-modal path
            // returns an InvokeId. Guid.Parse runs inside the begin lambda, so a malformed uipId
            // reaches the caller as FdiUnexpectedErrorException.
            if (openModal)
            {
                // Log as well
                await ExecuteAsync(
                    nameof(OpenUserInterface),
                    () => _uipServiceProxy.BeginOpenDtmUiModal(Guid.Parse(uipId), null, null, null, null),
                    _uipServiceProxy.EndOpenDtmUiModal,
                    new { uipId });

                // Callers must expect a null InvokeId whenever openModal is true.
                return null;
            }

            // Log as well
            return await ExecuteAsync(
                       nameof(OpenUserInterface),
                       () => _uipServiceProxy.BeginOpenDtmUi(Guid.Parse(uipId), null, null, null, null),
                       _uipServiceProxy.EndOpenDtmUi,
                       new { uipId });
        }

        /// <summary>
        ///     Reads an import file on the container.
        /// </summary>
        /// <param name="fileHandle">
        ///     The file handle, obtained by <see cref="InitImportAsync(string, string, int)" /> request.
        /// </param>
        /// <param name="maxLength">
        ///     The max length which shall be transferred with each call.
        /// </param>
        /// <returns>
        ///     The read result data.
        /// </returns>
        public async Task<byte[]> ReadImportAsync(uint fileHandle, int maxLength)
        {
            // Log as well
            return await ExecuteAsync(
                       nameof(ReadImportAsync),
                       () => _uipServiceProxy.BeginReadImport(fileHandle, maxLength, null, null),
                       _uipServiceProxy.EndReadImport,
                       new { fileHandle, maxLength });
        }

        /// <summary>
        ///     Saves the user settings asynchronously.
        /// </summary>
        /// <param name="settings">
        ///     Name-value-pair list with the user settings to be saved.
        /// </param>
        public void SaveUserSettings(FdiList<UserSetting> settings)
        {
            // Log as well
            Execute(
                nameof(SaveUserSettings),
                () => _uipServiceProxy.SaveUserSettings(settings),
                new { settings });
        }

        /// <summary>
        ///     Subscribes to monitored items asynchronously.
        /// </summary>
        /// <param name="subscriptionId">
        ///     The subscription identifier.
        /// </param>
        /// <param name="monitoredItemsToAdd">
        ///     The monitored items to add.
        /// </param>
        /// <param name="returnInnerErrorInfo">
        ///     A value indicating whether or not partial inner errors are acceptable.
        /// </param>
        /// <returns>
        ///     The <see cref="FdiList{SubscribeResult}" />.
        /// </returns>
        public async Task<FdiList<SubscribeResult>> SubscribeAsync(
            SubscriptionId subscriptionId,
            FdiList<MonitoredItemSpecifier> monitoredItemsToAdd,
            bool returnInnerErrorInfo)
        {
            // Log as well
            return await ExecuteAsync(
                       nameof(SubscribeAsync),
                       () => _uipServiceProxy.BeginSubscribe(subscriptionId, monitoredItemsToAdd, returnInnerErrorInfo, null, null),
                       _uipServiceProxy.EndSubscribe,
                       new { subscriptionId, monitoredItemsToAdd });
        }

        /// <summary>
        /// Log message in the host trace.
        /// </summary>
        /// <param name="eventType">
        /// The event type.
        /// </param>
        /// <param name="classification">
        /// The classification.
        /// </param>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <param name="data">
        /// The custom data.
        /// </param>
        public void TraceData(TraceEventTypes eventType, string classification, string message, string[] data)
        {
            // Log as well
            Execute(
                nameof(TraceData),
                () => _uipServiceProxy.TraceData(eventType, classification, message, data),
                new { eventType, classification, message, data });
        }

        /// <summary>
        /// Log message in the host trace.
        /// </summary>
        /// <param name="eventType">
        /// The event type.
        /// </param>
        /// <param name="classification">
        /// The classification.
        /// </param>
        /// <param name="message">
        /// The message.
        /// </param>
        public void TraceEvent(TraceEventTypes eventType, string classification, string message)
        {
            // This forwards the message to the host trace. SetLogData separately records the call
            // itself in the local trace.
            Execute(
                nameof(TraceEvent),
                () => _uipServiceProxy.TraceEvent(eventType, classification, message),
                new { eventType, classification, message });
        }

        /// <summary>
        ///     Transfers the specified data asynchronously.
        /// </summary>
        /// <param name="sendData">
        ///     The data to send.
        /// </param>
        /// <returns>
        ///     The result.
        /// </returns>
        public async Task<string> TransferAsync(string sendData)
        {
            // Log as well
            return await ExecuteAsync(
                       nameof(TransferAsync),
                       () => _uipServiceProxy.BeginTransfer(sendData, null, null),
                       _uipServiceProxy.EndTransfer,
                       new { sendData });
        }

        /// <summary>
        ///     Unsubscribes to monitored items asynchronously.
        /// </summary>
        /// <param name="subscriptionId">
        ///     The subscription identifier.
        /// </param>
        /// <param name="monitoredItemIds">
        ///     The monitored item identifiers.
        /// </param>
        /// <returns>
        ///     The <see cref="FdiList{UnsubscribeResult}" />.
        /// </returns>
        public async Task<FdiList<UnsubscribeResult>> UnsubscribeAsync(
            SubscriptionId subscriptionId,
            FdiList<MonitoredItemId> monitoredItemIds)
        {
            // Log as well
            return await ExecuteAsync(
                       nameof(UnsubscribeAsync),
                       () => _uipServiceProxy.BeginUnsubscribe(subscriptionId, monitoredItemIds, null, null),
                       _uipServiceProxy.EndUnsubscribe,
                       new { subscriptionId, monitoredItemIds });
        }

        /// <summary>
        ///     Writes the export file on the container asynchronously.
        /// </summary>
        /// <param name="fileHandle">
        ///     The file handle, obtained by <see cref="InitExportAsync(string, string, int)" /> request.
        /// </param>
        /// <param name="data">
        ///     The data to export.
        /// </param>
        public async Task WriteExportAsync(uint fileHandle, byte[] data)
        {
            // Log as well
            await ExecuteAsync(
                nameof(WriteExportAsync),
                () => _uipServiceProxy.BeginWriteExport(fileHandle, data, null, null),
                _uipServiceProxy.EndWriteExport,
                new { fileHandle, data });
        }

        /// <summary>
        ///     Writes the content of an export file on the upip as requested asynchronously.
        /// </summary>
        /// <param name="fileHandle">
        ///     The file handle, obtained by <see cref="InitOpenDefaultApplicationAsync" />.
        /// </param>
        /// <param name="data">The content to export to the first non-blank page in the file.</param>
        /// <returns><see cref="Task" /> object</returns>
        public async Task WriteOpenDefaultApplicationAsync(uint fileHandle, byte[] data)
        {
            // Log as well
            await ExecuteAsync(
                nameof(WriteOpenDefaultApplicationAsync),
                () => _uipServiceProxy.BeginWriteOpenDefaultApplication(fileHandle, data, null, null),
                _uipServiceProxy.EndWriteOpenDefaultApplication,
                new { fileHandle, data });
        }

        /// <summary>
        /// Log trace and exceptions
        /// </summary>
        /// <param name="operationName">
        /// The operation Name.
        /// </param>
        /// <param name="func">
        /// The func.
        /// </param>
        /// <param name="logData">
        /// The custom data.
        /// </param>
        private void Execute(string operationName, Action func, object logData)
        {
            // Log as well
            SetLogData(TraceEventTypes.Verbose, operationName, JsonConvert.SerializeObject(logData));

            // The input was serialized and logged before this try. An exception thrown by that
            // serialization is therefore not converted and reaches the caller as is.
            try
            {
                // The call runs synchronously on the caller's thread. Execute is also used from
                // cancellation callbacks, where an exception thrown here propagates out of that
                // callback.
                func();
                // Void calls log a fixed marker, so every request entry still gets a matching
                // completion entry.
                SetLogData(TraceEventTypes.Verbose, operationName, "Result=n/a (void)");
            }
            catch (FaultException fe)
            {
                // Log as well
                SetLogData(TraceEventTypes.Error, operationName, fe.ToString());
                
                // FaultException must be caught before Exception because it derives from it.
                // Reversing the two catch clauses does not compile. The unwrapped fault becomes
                // the program's own error type.
                throw FaultHandledUipServiceProxy.UnwrapFaultException(fe);
            }
            catch (Exception e)
            {
                // Log as well
                SetLogData(TraceEventTypes.Error, operationName, e.ToString());
                
                // Only the message is carried over. The stack trace and exception type survive
                // only in the error log entry written just above.
                throw new FdiUnexpectedErrorException(e.Message);
            }
        }

        /// <summary>
        /// Trace and handle exceptions, and return result if no error.
        /// </summary>
        /// <typeparam name="T">
        /// The result type.
        /// </typeparam>
        /// <param name="operationName">
        /// The operation name.
        /// </param>
        /// <param name="func">
        /// The func.
        /// </param>
        /// <param name="logData">
        /// The custom data.
        /// </param>
        private async Task<T> ExecuteAsync<T>(string operationName, Func<T> func, object logData)
        {
            // Log as well
            SetLogData(TraceEventTypes.Verbose, operationName, JsonConvert.SerializeObject(logData));

            // This overload is for synchronous service calls that return a value. It is async only
            // so that it can share the Task-based signature of the other helpers.
            try
            {
                // func() runs synchronously before Task.FromResult wraps its value, so nothing
                // here is offloaded to another thread. A throw from func() is still caught below
                // because it happens inside the try.
                var result = await Task.FromResult(func());
                // The result is serialized in full into the log. A null result logs as
                // "Result=null", and large lists produce large entries.
                SetLogData(TraceEventTypes.Verbose, operationName, $"Result={JsonConvert.SerializeObject(result)}");
                // The value is returned only after its completion entry has been logged.
                return result;
            }
            catch (FaultException fe)
            {
                // Log as well
                SetLogData(TraceEventTypes.Error, operationName, fe.ToString());

                // This is the same conversion as in Execute: the service fault is unwrapped into
                // the program's own error type.
                throw FaultHandledUipServiceProxy.UnwrapFaultException(fe);
            }
            catch (Exception e)
            {
                // Log as well
                SetLogData(TraceEventTypes.Error, operationName, e.ToString());
                
                // Any non-fault exception, including an OperationCanceledException, reaches the
                // caller as FdiUnexpectedErrorException carrying only its message.
                throw new FdiUnexpectedErrorException(e.Message);
            }
        }

        /// <summary>
        /// Log calls and exception, including void async/await
        /// </summary>
        /// <param name="operationName">
        /// The operation name.
        /// </param>
        /// <param name="beginFunc">
        /// The begin func.
        /// </param>
        /// <param name="endFunc">
        /// The end func.
        /// </param>
        /// <param name="logData">
        /// The custom data.
        /// </param>
        private async Task ExecuteAsync(
            string operationName,
            Func<IAsyncResult> beginFunc,
            Action<IAsyncResult> endFunc,
            object logData)
        {
            // Log as well
            SetLogData(TraceEventTypes.Verbose, operationName, JsonConvert.SerializeObject(logData));

            // This pairs a Begin/End APM service call that has no result with a Task, so that it
            // can be awaited.
            try
            {
                // beginFunc() is invoked inside the try, so a failure while starting the call is
                // converted just like a failure reported by End. endFunc runs when the operation
                // completes, and its exception surfaces at this await.
                await Task.Factory.FromAsync(beginFunc(), endFunc);
                // The completion is logged only after End has returned without throwing.
                SetLogData(TraceEventTypes.Verbose, operationName, "Result=n/a (void)");
            }
            catch (FaultException fe)
            {
                // Log as well
                SetLogData(TraceEventTypes.Error, operationName, fe.ToString());
                
                // A fault raised from End arrives here after the await and is unwrapped in the
                // same way as a synchronous fault.
                throw FaultHandledUipServiceProxy.UnwrapFaultException(fe);
            }
            catch (Exception e)
            {
                // Log as well
                SetLogData(TraceEventTypes.Error, operationName, e.ToString());

                // As in the other helpers, the original exception is kept only in the log. The
                // caller sees its message alone.
                throw new FdiUnexpectedErrorException(e.Message);
            }
        }

        /// <summary>
        /// Log calls and exceptions
        /// </summary>
        /// <param name="operationName">
        /// The operation name.
        /// </param>
        /// <param name="beginFunc">
        /// The begin func.
        /// </param>
        /// <param name="endFunc">
        /// The end func.
        /// </param>
        /// <param name="logData">
        /// The custom data.
        /// </param>
        private async Task<T> ExecuteAsync<T>(
            string operationName,
            Func<IAsyncResult> beginFunc,
            Func<IAsyncResult, T> endFunc,
            object logData)
        {
            // Log as well
            SetLogData(TraceEventTypes.Verbose, operationName, JsonConvert.SerializeObject(logData));

            // This is the APM pairing for calls whose End method returns a value. The result type
            // T is taken from endFunc.
            try
            {
                // FromAsync calls endFunc with the IAsyncResult returned by beginFunc() and
                // completes with its return value. The Begin calls pass null callback and state,
                // so FromAsync supplies its own continuation.
                var result = await Task.Factory.FromAsync(beginFunc(), endFunc);
                // For example, a ReadAsync result list is logged as "Result=[...]" containing the
                // serialized ReadResult items.
                SetLogData(TraceEventTypes.Verbose, operationName, $"Result={JsonConvert.SerializeObject(result)}");
                // The value reaches the caller only after both the request entry and the result
                // entry have been logged.
                return result;
            }
            catch (FaultException fe)
            {
                // Log as well
                SetLogData(TraceEventTypes.Error, operationName, fe.ToString());
                
                // Faults from every Begin/End call that returns a value are funnelled through the
                // same unwrapping.
                throw FaultHandledUipServiceProxy.UnwrapFaultException(fe);
            }
            catch (Exception e)
            {
                // Log as well
                SetLogData(TraceEventTypes.Error, operationName, e.ToString());

                // A non-fault failure loses its original type here. Callers can distinguish only
                // service faults from everything else.
                throw new FdiUnexpectedErrorException(e.Message);
            }
        }

        /// <summary>
        /// Logs the trace data.
        /// </summary>
        /// <param name="eventType">
        /// The FDI event type.
        /// </param>
        /// <param name="method">
        /// The method.
        /// </param>
        /// <param name="data">
        /// The custom data.
        /// </param>
        private void SetLogData(TraceEventTypes eventType, string method, string data = null)
        {
            // The category is the fixed prefix followed by the operation name, for example
            // "Fdi.Ui.DefaultManager.Web.UipTasks.ReadAsync". The request entry and the result or
            // error entry of a call therefore share one category.
            _logService.TraceEvent(
                eventType,
                "Fdi.Ui.DefaultManager.Web.UipTasks." + method,
                data);
        }
    }
}
