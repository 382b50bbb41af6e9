/*
 * Defines the duplex, session-based WCF contract through which clients reach the UIP service. It
 * covers session setup and teardown, message box notifications, audit trail, opening and closing
 * DTM UIs, file import, export and open-with-default-application transfers, hosting properties,
 * tracing, user settings and device access (locks, browse, read, write, subscriptions, direct
 * access). Most operations (25 of 37) use the Begin/End asynchronous pattern, which WCF exposes as
 * a single wire operation per pair. The service can call the client back through
 * IUipServiceCallbackContract for as long as the session lasts.
 */
using System;
using System.ServiceModel;
using Fdi.Frame;
using Fdi.Frame.ImportExport;
using Fdi.Frame.AuditTrail;
using Fdi.DataTypes;
using Fdi.DeviceAccess;

namespace Fdi.Ui.DefaultUipManager
{
	// The binding must support sessions, and the service calls back over the same channel through
	// IUipServiceCallbackContract. The ServiceKnownType list below lets the DataContractSerializer
	// recognise these concrete types when a member is declared by a base or object type. Each
	// closed generic is its own entry, so RangeValue<int> and RangeValue<long> are listed
	// separately. A value type or range element type that is not listed here fails to deserialize.
	[ServiceContract(CallbackContract = typeof(IUipServiceCallbackContract), SessionMode = SessionMode.Required)]

	[ServiceKnownType(typeof(IntValue))]
	[ServiceKnownType(typeof(ByteValue))]
	[ServiceKnownType(typeof(UIntValue))]
	[ServiceKnownType(typeof(LongValue))]
	[ServiceKnownType(typeof(ULongValue))]
	[ServiceKnownType(typeof(StringValue))]
	[ServiceKnownType(typeof(EUInfoValue))]
	[ServiceKnownType(typeof(BooleanValue))]
	[ServiceKnownType(typeof(SByteValue))]
	[ServiceKnownType(typeof(DoubleValue))]
	[ServiceKnownType(typeof(FloatValue))]
	[ServiceKnownType(typeof(ShortValue))]
	[ServiceKnownType(typeof(ArrayValue<DataValue>))]
	[ServiceKnownType(typeof(RangeValue<bool>))]
	[ServiceKnownType(typeof(RangeValue<double>))]
	[ServiceKnownType(typeof(RangeValue<byte>))]
	[ServiceKnownType(typeof(RangeValue<EnumEntry>))]
	[ServiceKnownType(typeof(RangeValue<EUInfo>))]
	[ServiceKnownType(typeof(RangeValue<DateTime>))]
	[ServiceKnownType(typeof(RangeValue<byte[]>))]
	[ServiceKnownType(typeof(RangeValue<string>))]
	[ServiceKnownType(typeof(RangeValue<float>))]
	[ServiceKnownType(typeof(RangeValue<ulong>))]
	[ServiceKnownType(typeof(RangeValue<long>))]
	[ServiceKnownType(typeof(RangeValue<uint>))]
	[ServiceKnownType(typeof(RangeValue<int>))]
	[ServiceKnownType(typeof(RangeValue<TimeSpan>))]
	[ServiceKnownType(typeof(UShortValue))]
	[ServiceKnownType(typeof(NullValue))]
	[ServiceKnownType(typeof(EnumValue))]
	[ServiceKnownType(typeof(DateTimeValue))]
	[ServiceKnownType(typeof(TimeSpanValue))]
	[ServiceKnownType(typeof(BinaryValue))]

	[ServiceKnownType(typeof(SubscriptionId))]
	[ServiceKnownType(typeof(NodeSpecifier))]
	[ServiceKnownType(typeof(MonitoredItemId))]
	[ServiceKnownType(typeof(ChangeNotificationData))]
	[ServiceKnownType(typeof(InnerErrorInfo))]
	[ServiceKnownType(typeof(LocalizedText))]
	[ServiceKnownType(typeof(InvokeId))]
	[ServiceKnownType(typeof(Guid))]
	[ServiceKnownType(typeof(HostProperty))]
	[ServiceKnownType(typeof(InitImportResponse))]
	[ServiceKnownType(typeof(InitExportResponse))]
	public interface IUipServiceContract
	{
		// This Begin/End pair is one operation named Initialize on the wire, and the End method
		// carries no OperationContract of its own. A failure arrives as a fault whose detail is a
		// UipServiceErrorCode value, for example UipHostProcessStartupTimeout. IsInitiating = true
		// is also the WCF default, and no other operation sets it to false, so any operation may
		// start a session.
		[OperationContract(IsInitiating = true, AsyncPattern = true), FaultContract(typeof(UipServiceErrorCode))]
		IAsyncResult BeginInitialize(AsyncCallback asyncCallback, object asyncState);

		// Completes Initialize and throws, on the caller's side, any fault the operation produced.
		void EndInitialize(IAsyncResult asyncResult);

		// Once this call completes, WCF closes the session, so later calls on the same channel
		// fail. Because it is one-way, the caller neither waits for a reply nor receives any error
		// from the service.
		[OperationContract(IsTerminating = true, IsOneWay = true)]
		void Uninitialize();

		// One-way notice that names a message box window by its native handle; no reply or fault
		// comes back.
		[OperationContract(IsTerminating = false, IsOneWay = true)]
		void MessageBoxOpened(IntPtr messageBoxWindowHandle);

		// Counterpart of MessageBoxOpened and takes the same handle; IsTerminating = false keeps
		// the session open.
		[OperationContract(IsTerminating = false, IsOneWay = true)]
		void MessageBoxClosed(IntPtr messageBoxWindowHandle);

		#region AuditTrail
		// Request-reply, unlike the one-way calls above, so the caller waits until the service has
		// handled the whole batch of audit trail notifications.
		[OperationContract]
		void Notify(FdiList<AuditTrailNotification> auditTrailNotifications, String description, bool isOnlineNotification);
		#endregion

		#region IUiShowOpen
		#region DtmUi
		// Opens a non-modal DTM UI for the function identified by functionId. EndOpenDtmUi yields
		// the InvokeId that BeginCloseDtmUi later needs to close that same UI.
		[OperationContract(AsyncPattern = true), FaultContract(typeof(FdiAlreadyOpenedNonModalException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginOpenDtmUi(Guid functionId, String label, String help, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiAlreadyOpenedNonModalException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		InvokeId EndOpenDtmUi(IAsyncResult asyncResult);

		// Identifies the UI to close only by the InvokeId returned from EndOpenDtmUi.
		[OperationContract(AsyncPattern = true), FaultContract(typeof(FdiCannotCloseUiException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiCannotCloseUiException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		void EndCloseDtmUi(IAsyncResult asyncResult);

		// Modal variant: EndOpenDtmUiModal returns no InvokeId, so a UI opened this way has no
		// handle that could be passed to BeginCloseDtmUi.
		[OperationContract(AsyncPattern = true), FaultContract(typeof(FdiAlreadyOpenedModalException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginOpenDtmUiModal(Guid functionId, String label, String help, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiAlreadyOpenedModalException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		void EndOpenDtmUiModal(IAsyncResult asyncResult);
		#endregion
		#endregion

		#region IUiHostOpenFileSystem
		// Import is a three-step exchange: InitImport with naming hints, then ReadImport calls,
		// then FinishImport. The Init call takes no handle, while Read and Finish both key on the
		// same uint file handle.
		[OperationContract(IsTerminating = false, AsyncPattern = true), FaultContract(typeof(FdiTimeoutException)),
		 FaultContract(typeof(FdiRequestCancelledException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginInitImport(String suggestedFileName, String filter, int suggestedFilterIndex, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiTimeoutException)), FaultContract(typeof(FdiRequestCancelledException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		InitImportResponse EndInitImport(IAsyncResult asyncResult);

		// Each call returns its bytes as a single byte[] message. maxLength is the size requested
		// per call, so reading a large file means calling this repeatedly with the same handle.
		[OperationContract(IsTerminating = false, AsyncPattern = true), FaultContract(typeof(FdiInvalidArgumentsException)),
		 FaultContract(typeof(FdiRequestCancelledException)), FaultContract(typeof(FdiIOException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginReadImport(uint fileHandle, int maxLength, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiInvalidArgumentsException)), FaultContract(typeof(FdiRequestCancelledException)),
		 FaultContract(typeof(FdiIOException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		byte[] EndReadImport(IAsyncResult asyncResult);

		// Last import step; unlike FinishExport, it takes only the handle and no flag.
		[OperationContract(IsTerminating = false, AsyncPattern = true), FaultContract(typeof(FdiInvalidArgumentsException)),
		 FaultContract(typeof(FdiIOException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginFinishImport(uint fileHandle, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiInvalidArgumentsException)), FaultContract(typeof(FdiIOException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		void EndFinishImport(IAsyncResult asyncResult);

		// Export mirrors import: InitExport, then WriteExport calls that push byte[] data, then
		// FinishExport, with Write and Finish sharing one uint handle.
		[OperationContract(IsTerminating = false, AsyncPattern = true), FaultContract(typeof(FdiTimeoutException)),
		 FaultContract(typeof(FdiRequestCancelledException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginInitExport(String suggestedFileName, String filter, int suggestedFilterIndex, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiTimeoutException)), FaultContract(typeof(FdiRequestCancelledException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		InitExportResponse EndInitExport(IAsyncResult asyncResult);

		// Each call sends its whole data array in one message, and FdiOutOfMemoryException is
		// among its declared faults, which is not the case for ReadImport.
		[OperationContract(IsTerminating = false, AsyncPattern = true),
		 FaultContract(typeof(FdiInvalidArgumentsException)), FaultContract(typeof(FdiRequestCancelledException)),
		 FaultContract(typeof(FdiOutOfMemoryException)), FaultContract(typeof(FdiIOException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginWriteExport(uint fileHandle, byte[] data, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiInvalidArgumentsException)),
		 FaultContract(typeof(FdiRequestCancelledException)), FaultContract(typeof(FdiOutOfMemoryException)), FaultContract(typeof(FdiIOException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		void EndWriteExport(IAsyncResult asyncResult);

		[OperationContract(IsTerminating = false, AsyncPattern = true), FaultContract(typeof(FdiInvalidArgumentsException)),
		 FaultContract(typeof(FdiIOException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginFinishExport(uint fileHandle, bool doSave, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiInvalidArgumentsException)), FaultContract(typeof(FdiIOException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		void EndFinishExport(IAsyncResult asyncResult);
		#endregion

		#region IUiHostOpenDefaultApplication
		// Same three-step shape as export, but EndInitOpenDefaultApplication returns the handle
		// directly as UInt32. That is the type WriteOpenDefaultApplication and
		// FinishOpenDefaultApplication take as fileHandle. Of the three steps, only Init declares
		// FdiNotSupportedException and FdiAccessDeniedException.
		[OperationContract(IsTerminating = false, AsyncPattern = true), FaultContract(typeof(FdiNotSupportedException)),
		 FaultContract(typeof(FdiRequestCancelledException)), FaultContract(typeof(FdiAccessDeniedException)),
		 FaultContract(typeof(FdiTimeoutException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginInitOpenDefaultApplication(String suggestedFileName, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiNotSupportedException)), FaultContract(typeof(FdiRequestCancelledException)),
		 FaultContract(typeof(FdiAccessDeniedException)), FaultContract(typeof(FdiTimeoutException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		UInt32 EndInitOpenDefaultApplication(IAsyncResult asyncResult);

		[OperationContract(IsTerminating = false, AsyncPattern = true),
		 FaultContract(typeof(FdiInvalidArgumentsException)), FaultContract(typeof(FdiRequestCancelledException)),
		 FaultContract(typeof(FdiOutOfMemoryException)), FaultContract(typeof(FdiIOException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginWriteOpenDefaultApplication(uint fileHandle, byte[] data, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiInvalidArgumentsException)),
		 FaultContract(typeof(FdiRequestCancelledException)), FaultContract(typeof(FdiOutOfMemoryException)), FaultContract(typeof(FdiIOException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		void EndWriteOpenDefaultApplication(IAsyncResult asyncResult);

		// doOpen takes the place that doSave has in FinishExport.
		[OperationContract(IsTerminating = false, AsyncPattern = true), FaultContract(typeof(FdiInvalidArgumentsException)),
		 FaultContract(typeof(FdiIOException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginFinishOpenDefaultApplication(uint fileHandle, bool doOpen, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiInvalidArgumentsException)), FaultContract(typeof(FdiIOException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		void EndFinishOpenDefaultApplication(IAsyncResult asyncResult);
		#endregion

		#region IUipHostingProperties
		// Synchronous request-reply that returns the properties as a list;
		// FdiUnexpectedErrorException is its only declared fault.
		[OperationContract(IsTerminating = false), FaultContract(typeof(FdiUnexpectedErrorException))]
		FdiList<HostProperty> GetHostingProperties();
		#endregion

		#region IUiHostTrace
		// Request-reply, so each trace call waits for the service. data is string[] here, while
		// IUipTrace.TraceData takes params object[], so the values have to become strings before
		// they cross this contract.
		[OperationContract()]
		void TraceData(TraceEventTypes eventType, string classification, string message, string[] data);

		[OperationContract()]
		void TraceEvent(TraceEventTypes eventType, string classification, string message);
		#endregion

		#region IUiHostUserSettings
		// Declares no FaultContract, so no typed fault detail is part of this operation's
		// contract; the same holds for SaveUserSettings and both trace calls.
		[OperationContract()]
		FdiList<UserSetting> LoadUserSettings();

		// Sends the whole settings list in one call.
		[OperationContract()]
		void SaveUserSettings(FdiList<UserSetting> settings);
		#endregion

		#region Device Access
		#region DeviceAccessLockRelated
		// InitLock and ExitLock both name the node, so the caller passes the same NodeSpecifier to
		// release what it locked. context accompanies only the lock step.
		[OperationContract(AsyncPattern = true), FaultContract(typeof(FdiNotSupportedException)),
		 FaultContract(typeof(FdiAlreadyLockedException)), FaultContract(typeof(FdiInvalidStateException)),
		 FaultContract(typeof(FdiInvalidNodeException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginInitLock(NodeSpecifier node, string context, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiNotSupportedException)),
		 FaultContract(typeof(FdiAlreadyLockedException)), FaultContract(typeof(FdiInvalidStateException)),
		 FaultContract(typeof(FdiTimeoutException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		void EndInitLock(IAsyncResult asyncResult);

		[OperationContract(AsyncPattern = true), FaultContract(typeof(FdiNotSupportedException)),
		 FaultContract(typeof(FdiInvalidStateException)), FaultContract(typeof(FdiInvalidNodeException)), FaultContract(typeof(FdiTimeoutException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginExitLock(NodeSpecifier node, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiNotSupportedException)),
		 FaultContract(typeof(FdiInvalidStateException)), FaultContract(typeof(FdiInvalidNodeException)), FaultContract(typeof(FdiTimeoutException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		void EndExitLock(IAsyncResult asyncResult);
		#endregion
		#region Browse
		// The UInt64 id is chosen by the caller, not returned by the service. CancelBrowse takes
		// that same value to target this browse.
		[OperationContract(AsyncPattern = true), FaultContract(typeof(FdiInvalidNodeException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginBrowse(UInt64 transcationId, NodeSpecifier nodeToBrowse, AsyncCallback callback, object asyncState);

		// Identifies the browse only by the caller's id and reports nothing about whether that
		// browse was still running.
		[OperationContract,FaultContract(typeof(FdiTimeoutException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		void CancelBrowse(UInt64 transcationId);

		[FaultContract(typeof(FdiServiceResultException)), FaultContract(typeof(FdiTimeoutException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		FdiList<BrowseResult> EndBrowse(IAsyncResult asyncResult);

		#endregion
		#region Read/Write

		#region Read
		// transactionId is chosen by the caller and reused by CancelRead. The values read come
		// back in EndRead as a single ReadResult list, in a separate step from this call.
		[OperationContract(AsyncPattern = true), FaultContract(typeof(FdiMaxAgeInvalidException)), FaultContract(typeof(FdiNothingToDoException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginRead(UInt64 transactionId, FdiList<ReadSpecifier> attributesToRead, bool returnInnerErrorInfo 
			, UInt32 maxAge, AsyncCallback callback, object asyncState);

		// Cancels by the caller's transactionId; unlike CancelBrowse and CancelWrite, it declares
		// no FdiTimeoutException.
		[OperationContract, FaultContract(typeof(FdiUnexpectedErrorException))]
		void CancelRead(UInt64 transactionId);

		[FaultContract(typeof(FdiMaxAgeInvalidException)), FaultContract(typeof(FdiTooManyOperationsException)),
			FaultContract(typeof(FdiServiceResultException)), FaultContract(typeof(FdiTimeoutException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		FdiList<ReadResult> EndRead(IAsyncResult asyncResult);

		#endregion

		#region Write

		// FdiLockRequiredException is among its faults, the same fault BeginInitDirectAccess
		// declares. CancelWrite takes the same caller-chosen transactionId.
		[OperationContract(AsyncPattern = true), FaultContract(typeof(FdiLockRequiredException)),
			FaultContract(typeof(FdiNothingToDoException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginWrite(UInt64 transactionId, FdiList<WriteSpecifier> variablesToWrite,
			bool returnInnerErrorInfo,  AsyncCallback callback, object asyncState);

		[OperationContract, FaultContract(typeof(FdiTimeoutException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		void CancelWrite(UInt64 transactionId);

		[FaultContract(typeof(FdiLockRequiredException)), FaultContract(typeof(FdiTooManyOperationsException)),
			FaultContract(typeof(FdiServiceResultException)), FaultContract(typeof(FdiTimeoutException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		FdiList<WriteResult> EndWrite(IAsyncResult asyncResult);

		#endregion

		#endregion
		#region Subscribe
		// The subscription is named by the SubscriptionId that EndCreateSubscription returns;
		// Subscribe, Unsubscribe and DeleteSubscription all take that id.
		[OperationContract(AsyncPattern = true), FaultContract(typeof(FdiTooManyOperationsException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginCreateSubscription(uint requestedUpdateRate, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiTooManySubscriptionsException)),
		 FaultContract(typeof(FdiServiceResultException)), FaultContract(typeof(FdiTimeoutException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		SubscriptionId EndCreateSubscription(IAsyncResult asyncResult);

		// Adds items described by MonitoredItemSpecifier, whereas BeginUnsubscribe removes items
		// by MonitoredItemId.
		[OperationContract(AsyncPattern = true), FaultContract(typeof(FdiInvalidSubscriptionIdException)),
		 FaultContract(typeof(FdiNothingToDoException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginSubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemSpecifier> monitoredItemsToAdd,
			bool returnInnerErrorInfo, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiInvalidSubscriptionIdException)),
		 FaultContract(typeof(FdiTooManyOperationsException)),
		 FaultContract(typeof(FdiTimeoutException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		FdiList<SubscribeResult> EndSubscribe(IAsyncResult asyncResult);

		[OperationContract(AsyncPattern = true), FaultContract(typeof(FdiInvalidSubscriptionIdException)),
		 FaultContract(typeof(FdiNothingToDoException)), FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginUnsubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemId> monitoredItemIds,
			AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiInvalidSubscriptionIdException)),
		 FaultContract(typeof(FdiServiceResultException)), FaultContract(typeof(FdiTimeoutException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		FdiList<UnsubscribeResult> EndUnsubscribe(IAsyncResult asyncResult);

		// Takes only the subscription id. Unlike the other Begin methods in this group, its Begin
		// side already declares FdiServiceResultException and FdiTimeoutException.
		[OperationContract(AsyncPattern = true), FaultContract(typeof(FdiInvalidSubscriptionIdException)),
		 FaultContract(typeof(FdiServiceResultException)), FaultContract(typeof(FdiTimeoutException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginDeleteSubscription(SubscriptionId subscriptionId, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiInvalidSubscriptionIdException)),
		 FaultContract(typeof(FdiServiceResultException)), FaultContract(typeof(FdiTimeoutException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		void EndDeleteSubscription(IAsyncResult asyncResult);
		#endregion
		#region Channels DirectAccess
		// Direct access runs InitDirectAccess, then Transfer calls, then ExitDirectAccess.
		// FdiLockRequiredException is one of the faults this first step can raise.
		[OperationContract(AsyncPattern = true), FaultContract(typeof(FdiLockRequiredException)), FaultContract(typeof(FdiNotSupportedException)),
		 FaultContract(typeof(FdiServiceResultException)), FaultContract(typeof(FdiInvalidStateException)), FaultContract(typeof(FdiTimeoutException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginInitDirectAccess(string context, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiLockRequiredException)), FaultContract(typeof(FdiNotSupportedException)),
		 FaultContract(typeof(FdiServiceResultException)), FaultContract(typeof(FdiInvalidStateException)), FaultContract(typeof(FdiTimeoutException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		void EndInitDirectAccess(IAsyncResult asyncResult);

		// Sends a string payload; EndTransfer returns the reply, also as a string.
		[OperationContract(AsyncPattern = true), FaultContract(typeof(FdiInvalidStateException)), FaultContract(typeof(FdiNotSupportedException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginTransfer(string sendData, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiInvalidStateException)), FaultContract(typeof(FdiNotSupportedException)),
		 FaultContract(typeof(FdiServiceResultException)), FaultContract(typeof(FdiTimeoutException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		string EndTransfer(IAsyncResult asyncResult);

		// invalidateCache is the only input supplied when leaving direct access.
		[OperationContract(AsyncPattern = true), FaultContract(typeof(FdiInvalidStateException)), FaultContract(typeof(FdiNotSupportedException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		IAsyncResult BeginExitDirectAccess(bool invalidateCache, AsyncCallback callback, object asyncState);

		[FaultContract(typeof(FdiInvalidStateException)), FaultContract(typeof(FdiNotSupportedException)),
		 FaultContract(typeof(FdiServiceResultException)), FaultContract(typeof(FdiTimeoutException)),
		 FaultContract(typeof(FdiUnexpectedErrorException))]
		void EndExitDirectAccess(IAsyncResult asyncResult);

		#endregion
		#endregion
	}
}
