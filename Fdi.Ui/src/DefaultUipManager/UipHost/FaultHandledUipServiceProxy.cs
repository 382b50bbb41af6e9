/*
 * Wraps another IUipServiceContract object and forwards every call to it unchanged, translating
 * any exception the wrapped object throws into the framework's own exception types. Each public
 * member passes its arguments through a lambda to InvokeFunc, or to InvokeAction for void calls,
 * so all members share one set of catch clauses. A FaultException is turned back into the typed
 * Detail exception it carries when its detail type is one of those listed in UnwrapFaultException.
 * Any other exception becomes an FdiUnexpectedErrorException that keeps only the message. The only
 * state is the wrapped proxy, so pairing each Begin call with its End call and handling
 * IAsyncResult objects is left to the caller and the wrapped object.
 */
using System;
using System.ServiceModel;
using Fdi.Frame;
using Fdi.DeviceAccess;
using Fdi.Frame.AuditTrail;
using Fdi.Frame.ImportExport;

namespace Fdi.Ui.DefaultUipManager.UipHost
{
    /// <summary>
    /// Because it implements the same contract it wraps, it can replace the raw proxy without
    /// callers changing; every member body is one forwarding call with no added logic.
    /// </summary>
    internal class FaultHandledUipServiceProxy : IUipServiceContract
    {
        /// <summary>
        /// Set once in the constructor and never reassigned; there is no null check, so a null only
        /// shows up on the first call, where the NullReferenceException raised inside the lambda is
        /// caught by InvokeFunc and rethrown as FdiUnexpectedErrorException.
        /// </summary>
        private readonly IUipServiceContract _uipServiceProxy;

        public FaultHandledUipServiceProxy(IUipServiceContract uipServiceProxy)
        {
            this._uipServiceProxy = uipServiceProxy;
        }

        /// <summary>
        /// The IAsyncResult comes straight from the wrapped proxy, and asyncCallback is passed on
        /// unchanged, so the wrapped proxy invokes the caller's callback itself; the caller must
        /// still complete through EndInitialize on this wrapper to get translated exceptions.
        /// </summary>
        public IAsyncResult BeginInitialize(AsyncCallback asyncCallback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginInitialize(asyncCallback, asyncState));
        }

        /// <summary>
        /// Exceptions from the wrapped End call, where an asynchronous operation's failure is
        /// reported under the Begin/End pattern, go through the same translation as synchronous
        /// calls.
        /// </summary>
        public void EndInitialize(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceProxy.EndInitialize(asyncResult));
        }

        public void Uninitialize()
        {
            InvokeAction(() => _uipServiceProxy.Uninitialize());
        }

        public void MessageBoxOpened(IntPtr messageBoxWindowHandle)
        {
            InvokeAction(() => _uipServiceProxy.MessageBoxOpened(messageBoxWindowHandle));
        }

        public void MessageBoxClosed(IntPtr messageBoxWindowHandle)
        {
            InvokeAction(() => _uipServiceProxy.MessageBoxClosed(messageBoxWindowHandle));
        }

        /// <summary>
        /// The list and description are forwarded as given; no null or empty check is made here, so
        /// such values are judged only by the wrapped proxy.
        /// </summary>
        public void Notify(FdiList<AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification)
        {
            InvokeAction(() => _uipServiceProxy.Notify(auditTrailNotifications, description, isOnlineNotification));
        }

        public IAsyncResult BeginOpenDtmUi(Guid functionId, string label, string help, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginOpenDtmUi(functionId, label, help, callback, asyncState));
        }

        public InvokeId EndOpenDtmUi(IAsyncResult asyncResult)
        {
            return InvokeFunc(() => _uipServiceProxy.EndOpenDtmUi(asyncResult));
        }

        public IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginCloseDtmUi(invokeId, callback, asyncState));
        }

        public void EndCloseDtmUi(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceProxy.EndCloseDtmUi(asyncResult));
        }

        /// <summary>
        /// If the wrapped side faults with FdiAlreadyOpenedModalException detail, the caller
        /// receives that exception type itself rather than a FaultException.
        /// </summary>
        public IAsyncResult BeginOpenDtmUiModal(Guid functionId, string label, string help, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginOpenDtmUiModal(functionId, label, help, callback, asyncState));
        }

        public void EndOpenDtmUiModal(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceProxy.EndOpenDtmUiModal(asyncResult));
        }

        public IAsyncResult BeginInitImport(string suggestedFileName, string filter, int suggestedFilterIndex, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginInitImport(suggestedFileName, filter, suggestedFilterIndex, callback, asyncState));
        }

        public InitImportResponse EndInitImport(IAsyncResult asyncResult)
        {
            return InvokeFunc(() => _uipServiceProxy.EndInitImport(asyncResult));
        }

        /// <summary>
        /// fileHandle and maxLength reach the wrapped proxy unchanged, so zero, negative or unknown
        /// values are judged there, and any fault it raises comes out of this call or EndReadImport
        /// after translation.
        /// </summary>
        public IAsyncResult BeginReadImport(uint fileHandle, int maxLength, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginReadImport(fileHandle, maxLength, callback, asyncState));
        }

        /// <summary>
        /// The byte array is the wrapped proxy's result returned as is; a null or empty array gets
        /// no special treatment here.
        /// </summary>
        public byte[] EndReadImport(IAsyncResult asyncResult)
        {
            return InvokeFunc(() => _uipServiceProxy.EndReadImport(asyncResult));
        }

        public IAsyncResult BeginFinishImport(uint fileHandle, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginFinishImport(fileHandle, callback, asyncState));
        }

        public void EndFinishImport(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceProxy.EndFinishImport(asyncResult));
        }

        public IAsyncResult BeginInitExport(string suggestedFileName, string filter, int suggestedFilterIndex, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginInitExport(suggestedFileName, filter, suggestedFilterIndex, callback, asyncState));
        }

        public InitExportResponse EndInitExport(IAsyncResult asyncResult)
        {
            return InvokeFunc(() => _uipServiceProxy.EndInitExport(asyncResult));
        }

        public IAsyncResult BeginWriteExport(uint fileHandle, byte[] data, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginWriteExport(fileHandle, data, callback, asyncState));
        }

        public void EndWriteExport(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceProxy.EndWriteExport(asyncResult));
        }

        /// <summary>
        /// doSave is forwarded unchanged; this wrapper does not track file handles, so matching
        /// each InitExport with one FinishExport is up to the caller.
        /// </summary>
        public IAsyncResult BeginFinishExport(uint fileHandle, bool doSave, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginFinishExport(fileHandle, doSave, callback, asyncState));
        }

        public void EndFinishExport(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceProxy.EndFinishExport(asyncResult));
        }

        public IAsyncResult BeginInitOpenDefaultApplication(string suggestedFileName, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginInitOpenDefaultApplication(suggestedFileName, callback, asyncState));
        }

        public uint EndInitOpenDefaultApplication(IAsyncResult asyncResult)
        {
            return InvokeFunc(() => _uipServiceProxy.EndInitOpenDefaultApplication(asyncResult));
        }

        public IAsyncResult BeginWriteOpenDefaultApplication(uint fileHandle, byte[] data, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginWriteOpenDefaultApplication(fileHandle, data, callback, asyncState));
        }

        public void EndWriteOpenDefaultApplication(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceProxy.EndWriteOpenDefaultApplication(asyncResult));
        }

        public IAsyncResult BeginFinishOpenDefaultApplication(uint fileHandle, bool doOpen, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginFinishOpenDefaultApplication(fileHandle, doOpen, callback, asyncState));
        }

        public void EndFinishOpenDefaultApplication(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceProxy.EndFinishOpenDefaultApplication(asyncResult));
        }

        /// <summary>
        /// Synchronous calls get the same translation, and every catch path rethrows, so a failure
        /// always surfaces as an exception, never as a default return value.
        /// </summary>
        public FdiList<HostProperty> GetHostingProperties()
        {
            return InvokeFunc(() => _uipServiceProxy.GetHostingProperties());
        }

        /// <summary>
        /// Tracing goes through the same wrapper, so a trace call that fails on the wrapped side
        /// throws to the caller rather than being ignored.
        /// </summary>
        public void TraceData(TraceEventTypes eventType, string classification, string message, string[] data)
        {
            InvokeAction(() => _uipServiceProxy.TraceData(eventType, classification, message, data));
        }

        public void TraceEvent(TraceEventTypes eventType, string classification, string message)
        {
            InvokeAction(() => _uipServiceProxy.TraceEvent(eventType, classification, message));
        }

        public FdiList<UserSetting> LoadUserSettings()
        {
            return InvokeFunc(() => _uipServiceProxy.LoadUserSettings());
        }

        public void SaveUserSettings(FdiList<UserSetting> settings)
        {
            InvokeAction(() => _uipServiceProxy.SaveUserSettings(settings));
        }

        /// <summary>
        /// node and context are forwarded unchanged; a lock conflict reported as a fault with
        /// FdiAlreadyLockedException detail reaches the caller as FdiAlreadyLockedException.
        /// </summary>
        public IAsyncResult BeginInitLock(NodeSpecifier node, string context, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginInitLock(node, context, callback, asyncState));
        }

        public void EndInitLock(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceProxy.EndInitLock(asyncResult));
        }

        public IAsyncResult BeginExitLock(NodeSpecifier node, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginExitLock(node, callback, asyncState));
        }

        public void EndExitLock(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceProxy.EndExitLock(asyncResult));
        }

        public IAsyncResult BeginBrowse(ulong transactionId, NodeSpecifier nodeToBrowse, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginBrowse(transactionId, nodeToBrowse, callback, asyncState));
        }

        /// <summary>
        /// The transactionId is forwarded unchanged; this wrapper keeps no record of pending
        /// transactions, so an unknown id is handled, or faulted, by the wrapped proxy alone.
        /// </summary>
        public void CancelBrowse(ulong transactionId)
        {
            InvokeAction(() => _uipServiceProxy.CancelBrowse(transactionId));
        }

        public FdiList<BrowseResult> EndBrowse(IAsyncResult asyncResult)
        {
            return InvokeFunc(() => _uipServiceProxy.EndBrowse(asyncResult));
        }

        /// <summary>
        /// maxAge and returnInnerErrorInfo are not interpreted here; if the wrapped side faults
        /// with FdiMaxAgeInvalidException detail, the caller receives that exception itself.
        /// </summary>
        public IAsyncResult BeginRead(ulong transactionId, FdiList<ReadSpecifier> attributesToRead, bool returnInnerErrorInfo, uint maxAge, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginRead(transactionId, attributesToRead, returnInnerErrorInfo, maxAge, callback, asyncState));
        }

        public void CancelRead(ulong transactionId)
        {
            InvokeAction(() => _uipServiceProxy.CancelRead(transactionId));
        }

        public FdiList<ReadResult> EndRead(IAsyncResult asyncResult)
        {
            return InvokeFunc(() => _uipServiceProxy.EndRead(asyncResult));
        }

        public IAsyncResult BeginWrite(ulong transactionId, FdiList<WriteSpecifier> variablesToWrite, bool returnInnerErrorInfo, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginWrite(transactionId, variablesToWrite, returnInnerErrorInfo, callback, asyncState));
        }

        public void CancelWrite(ulong transactionId)
        {
            InvokeAction(() => _uipServiceProxy.CancelWrite(transactionId));
        }

        public FdiList<WriteResult> EndWrite(IAsyncResult asyncResult)
        {
            return InvokeFunc(() => _uipServiceProxy.EndWrite(asyncResult));
        }

        /// <summary>
        /// Subscription ids are created and checked by the wrapped side; faults carrying
        /// FdiInvalidSubscriptionIdException or FdiTooManySubscriptionsException detail from the
        /// subscription calls reach the caller as those exception types.
        /// </summary>
        public IAsyncResult BeginCreateSubscription(uint requestedUpdateRate, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginCreateSubscription(requestedUpdateRate, callback, asyncState));
        }

        public SubscriptionId EndCreateSubscription(IAsyncResult asyncResult)
        {
            return InvokeFunc(() => _uipServiceProxy.EndCreateSubscription(asyncResult));
        }

        public IAsyncResult BeginSubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemSpecifier> monitoredItemsToAdd, bool returnInnerErrorInfo, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginSubscribe(subscriptionId, monitoredItemsToAdd, returnInnerErrorInfo, callback, asyncState));
        }

        public FdiList<SubscribeResult> EndSubscribe(IAsyncResult asyncResult)
        {
            return InvokeFunc(() => _uipServiceProxy.EndSubscribe(asyncResult));
        }

        public IAsyncResult BeginUnsubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemId> monitoredItemIds, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginUnsubscribe(subscriptionId, monitoredItemIds, callback, asyncState));
        }

        public FdiList<UnsubscribeResult> EndUnsubscribe(IAsyncResult asyncResult)
        {
            return InvokeFunc(() => _uipServiceProxy.EndUnsubscribe(asyncResult));
        }

        public IAsyncResult BeginDeleteSubscription(SubscriptionId subscriptionId, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginDeleteSubscription(subscriptionId, callback, asyncState));
        }

        public void EndDeleteSubscription(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceProxy.EndDeleteSubscription(asyncResult));
        }

        public IAsyncResult BeginInitDirectAccess(string context, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginInitDirectAccess(context, callback, asyncState));
        }

        public void EndInitDirectAccess(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceProxy.EndInitDirectAccess(asyncResult));
        }

        /// <summary>
        /// sendData and the returned string pass through as is, with no encoding or length handling
        /// in this class.
        /// </summary>
        public IAsyncResult BeginTransfer(string sendData, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginTransfer(sendData, callback, asyncState));
        }

        public string EndTransfer(IAsyncResult asyncResult)
        {
            return InvokeFunc(() => _uipServiceProxy.EndTransfer(asyncResult));
        }

        public IAsyncResult BeginExitDirectAccess(bool invalidateCache, AsyncCallback callback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceProxy.BeginExitDirectAccess(invalidateCache, callback, asyncState));
        }

        public void EndExitDirectAccess(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceProxy.EndExitDirectAccess(asyncResult));
        }

        /// <summary>
        /// Public and static, so it never reads _uipServiceProxy itself; the delegate captures what
        /// it needs. Example: a TimeoutException from the channel is not a FaultException, so it
        /// skips the first catch and is reported as FdiUnexpectedErrorException with the timeout's
        /// message.
        /// </summary>
        public static T InvokeFunc<T>(Func<T> method)
        {
            try
            {
                // The delegate runs synchronously on the calling thread; for Begin calls this
                // covers only starting the operation and whatever the wrapped proxy does before
                // returning.
                return method();
            }
            catch (FaultException ex)
            {
                // FaultException<T> derives from FaultException, so every typed fault lands here.
                // The unwrapped object is thrown afresh, so its stack trace starts at this throw.
                // The following catch does not see it, because sibling catch clauses never handle
                // each other's exceptions.
                throw UnwrapFaultException(ex);
            }
            catch (Exception ex)
            {
                // Any other exception is replaced by a new FdiUnexpectedErrorException that holds
                // only the message, including an Fdi exception thrown directly rather than as a
                // fault. The original type, stack trace and inner exception are not carried over.
                throw new FdiUnexpectedErrorException(ex.Message);
            }
        }

        /// <summary>
        /// Returns rather than throws, so InvokeFunc decides where the throw happens; the result is
        /// either the Detail of a recognised fault or a new FdiUnexpectedErrorException.
        /// </summary>
        public static Exception UnwrapFaultException(FaultException ex)
        {
            #region "Unwrap exception Details"

            // Each as test matches only when the fault's detail type argument is exactly the named
            // type, because FaultException<T> is a class and not variant in T. A single object has
            // one runtime type, so at most one test can succeed and the order of the checks
            // decides nothing. A new detail type needs its own block here or it falls through to
            // the last line.
            var fdiAlreadyLockedException = ex as FaultException<FdiAlreadyLockedException>;
            if (fdiAlreadyLockedException != null)
            {
                return fdiAlreadyLockedException.Detail;
            }

            var fdiAlreadyOpenedModalException = ex as FaultException<FdiAlreadyOpenedModalException>;
            if (fdiAlreadyOpenedModalException != null)
            {
                return fdiAlreadyOpenedModalException.Detail;
            }

            var fdiAlreadyOpenedNonModalException = ex as FaultException<FdiAlreadyOpenedNonModalException>;
            if (fdiAlreadyOpenedNonModalException != null)
            {
                return fdiAlreadyOpenedNonModalException.Detail;
            }

            var fdiCannotCloseUiException = ex as FaultException<FdiCannotCloseUiException>;
            if (fdiCannotCloseUiException != null)
            {
                return fdiCannotCloseUiException.Detail;
            }

            var fdiInvalidNodeException = ex as FaultException<FdiInvalidNodeException>;
            if (fdiInvalidNodeException != null)
            {
                return fdiInvalidNodeException.Detail;
            }

            var fdiInvalidStateException = ex as FaultException<FdiInvalidStateException>;
            if (fdiInvalidStateException != null)
            {
                return fdiInvalidStateException.Detail;
            }

            var fdiInvalidSubscriptionIdException = ex as FaultException<FdiInvalidSubscriptionIdException>;
            if (fdiInvalidSubscriptionIdException != null)
            {
                return fdiInvalidSubscriptionIdException.Detail;
            }

            var fdiLockRequiredException = ex as FaultException<FdiLockRequiredException>;
            if (fdiLockRequiredException != null)
            {
                return fdiLockRequiredException.Detail;
            }

            var fdiMaxAgeInvalidException = ex as FaultException<FdiMaxAgeInvalidException>;
            if (fdiMaxAgeInvalidException != null)
            {
                return fdiMaxAgeInvalidException.Detail;
            }

            var fdiNothingToDoException = ex as FaultException<FdiNothingToDoException>;
            if (fdiNothingToDoException != null)
            {
                return fdiNothingToDoException.Detail;
            }

            var fdiNotSupportedException = ex as FaultException<FdiNotSupportedException>;
            if (fdiNotSupportedException != null)
            {
                return fdiNotSupportedException.Detail;
            }

            var fdiRequestCancelledException = ex as FaultException<FdiRequestCancelledException>;
            if (fdiRequestCancelledException != null)
            {
                return fdiRequestCancelledException.Detail;
            }

            var fdiServiceResultException = ex as FaultException<FdiServiceResultException>;
            if (fdiServiceResultException != null)
            {
                return fdiServiceResultException.Detail;
            }

            var fdiTimeoutException = ex as FaultException<FdiTimeoutException>;
            if (fdiTimeoutException != null)
            {
                return fdiTimeoutException.Detail;
            }

            var fdiTooManyOperationsException = ex as FaultException<FdiTooManyOperationsException>;
            if (fdiTooManyOperationsException != null)
            {
                return fdiTooManyOperationsException.Detail;
            }

            var fdiTooManySubscriptionsException = ex as FaultException<FdiTooManySubscriptionsException>;
            if (fdiTooManySubscriptionsException != null)
            {
                return fdiTooManySubscriptionsException.Detail;
            }

            var fdiUnexpectedErrorException = ex as FaultException<FdiUnexpectedErrorException>;
            if (fdiUnexpectedErrorException != null)
            {
                return fdiUnexpectedErrorException.Detail;
            }

            // Matches only a fault whose detail type is the base FdiException itself; a
            // FaultException<FdiTimeoutException>, for example, is not an instance of
            // FaultException<FdiException> and is caught only by its own block above.
            var fdiException = ex as FaultException<FdiException>;
            if (fdiException != null)
            {
                return fdiException.Detail;
            }

            #endregion
            
            // Reached by an untyped FaultException or one whose detail type is not listed above,
            // such as FaultException<string>; only ex.Message survives, and the Detail object and
            // fault code are dropped.
            return new FdiUnexpectedErrorException(ex.Message);
        }

        /// <summary>
        /// Private counterpart of InvokeFunc for members that return nothing.
        /// </summary>
        private static void InvokeAction(Action method)
        {
            // Adapts the void delegate to InvokeFunc by returning a dummy true, which is
            // discarded, so void and value-returning members share one set of catch clauses.
            InvokeFunc(() => { method(); return true; } );
        }
    }
}
