/*
 * Forwards calls and events raised by the adapted DTM to a lazily resolved FdtOutgoingCallAdapter.
 * Frame-side requests go through its FrameApplicationCallbacks and fieldbus requests through its
 * CommunicationCallbacks. Most frame-side calls identify the DTM by a HostDtmReference built once
 * from the environment's system tag. The explicit IOutgoingCallManager and IOutgoingEventManager
 * members supply that system tag themselves, write an entry and an exit log line under a
 * per-method category, and delegate to the public methods. The adapter and the signal connector
 * are not created until first read, so building the manager does not build them.
 */
using System;

using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDTOutgoingCallAdapter;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces;
using Jigfdt.Fdt100;
using ZenbeFen.DtmAdapter.Managers.LifetimeManagement;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.DtmAdapter.Managers
{
	internal sealed partial class OutgoingCallManager : DtmAdapterServiceComponent, IFdtContainer, IDtmEvents, IFdtDialog, IFdtActiveX, IDtmAuditTrailEvents, IFdtCommunication, IOutgoingCallManager
	{
		/// <summary>
		/// Resolved on first access through OutgoingCallAdapter; every forwarding method reads that
		/// property, so the first forwarded call is the one that creates the adapter.
		/// </summary>
		private readonly Lazy<FdtOutgoingCallAdapter> _OutgoingCallAdapter;
		/// <summary>
		/// Resolved through the SignalConnector property; the forwarding methods here that read it
		/// are OnUploadFinished and OnDownloadFinished.
		/// </summary>
		private readonly Lazy<ISignalConnector> _SignalConnector;

		/// <summary>
		/// Log category names built by joining a prefix with a method name, for example
		/// IFdtCommunication + "ConnectRequest" gives
		/// "Fdt1Calls.Out.IFdtCommunication.ConnectRequest". Each name passed to Logger.LogInfo
		/// selects the category the entry is written under.
		/// </summary>
		private static class LoggerNames
		{
			public static string Fdt1Calls = "Fdt1Calls";

			/// <summary>
			/// Static field initializers run in textual order, so these prefixes must stay above
			/// the names built from them. If they were moved below, they would still be null when
			/// read, and C# concatenation treats null as an empty string, silently dropping the
			/// prefix from every derived name.
			/// </summary>
			private static string Out = "Fdt1Calls.Out.";
			private static string IDtmEvents = "Fdt1Calls.Out.IDtmEvents.";

			public static string IDtmAuditTrailEvents = Out + "IDtmAuditTrailEvents.";
			public static string IFdtActiveX = Out + "IFdtActiveX";
			public static string IFdtCommunication = Out + "IFdtCommunication.";
			public static string IFdtContainer = Out + "IFdtContainer.";
			public static string IFdtDialog = Out + "IFdtDialog";

			/// <summary>
			/// Categories for the audit-trail events, used by the IOutgoingEventManager members in
			/// the last partial block.
			/// </summary>
			public static string OnAuditTrailEvent = IDtmAuditTrailEvents + "OnAuditTrailEvent";
			public static string OnEndTransaction = IDtmAuditTrailEvents + "OnEndTransaction";
			public static string OnStartTransaction = IDtmAuditTrailEvents + "OnStartTransaction";

			public static string CloseActiveXControlRequest = IFdtActiveX + "CloseActiveXControlRequest";
			public static string OpenActiveXControlRequest = IFdtActiveX + "OpenActiveXControlRequest";

			/// <summary>
			/// Categories for the fieldbus requests; the IOutgoingCallManager wrappers for connect,
			/// disconnect and transaction log under these.
			/// </summary>
			public static string ConnectRequest = IFdtCommunication + "ConnectRequest";
			public static string DisconnectRequest = IFdtCommunication + "DisconnectRequest";
			public static string TransactionRequest = IFdtCommunication + "TransactionRequest";

			/// <summary>
			/// The data-set lock, unlock and save wrappers log under these container categories.
			/// </summary>
			public static string LockDataSet = IFdtContainer + "LockDataSet";
			public static string SaveRequest = IFdtContainer + "SaveRequest";
			public static string UnlockDataSet = IFdtContainer + "UnlockDataSet";

			/// <summary>
			/// Event categories used by the IOutgoingEventManager wrappers. A wrapper logs under
			/// whichever field it names, so the string each field holds, not the field's name,
			/// decides the category.
			/// </summary>
			public static string OnApplicationClosed = IDtmEvents + "OnApplicationClosed";
			public static string OnChannelFunctionChanged = IDtmEvents + "OnChannelFunctionChanged";
			public static string OnDownloadFinished = IDtmEvents + "OnDownloadFinished";
			public static string OnErrorMessage = IDtmEvents + "OnErrorMessage";
			public static string OnFunctionChanged = IDtmEvents + "OnFunctionChanged";
			/// <summary>
			/// This field holds the suffix "Function", so OnInvokedFunctionFinished entries are
			/// written under "Fdt1Calls.Out.IDtmEvents.Function".
			/// </summary>
			public static string OnInvokedFunctionFinished = IDtmEvents + "Function";
			public static string OnNavigation = IDtmEvents + "OnNavigation";
			public static string OnOnlineStateChanged = IDtmEvents + "OnOnlineStateChanged";
			public static string OnParameterChanged = IDtmEvents + "OnParameterChanged";
			public static string OnPreparedToRelease = IDtmEvents + "OnPreparedToRelease";
			public static string OnPreparedToReleaseCommunication = IDtmEvents + "OnPreparedToReleaseCommunication";
			public static string OnPrint = IDtmEvents + "OnPrint";
			public static string OnProgress = IDtmEvents + "OnProgress";
			/// <summary>
			/// Likewise, OnScanResponse entries are written under
			/// "Fdt1Calls.Out.IDtmEvents.Others".
			/// </summary>
			public static string OnScanResponse = IDtmEvents + "Others";
			public static string OnUploadFinished = IDtmEvents + "OnUploadFinished";
		}

		/// <summary>
		/// Takes the adapter and the signal connector as Lazy wrappers, so neither is created here.
		/// Env is read after base(env) has run, so the DtmReference is built from the environment
		/// passed in and is then reused by every DTM-addressed call.
		/// </summary>
		public OutgoingCallManager([Inject] IDtmAdapterEnvironment env, [Inject] Lazy<FdtOutgoingCallAdapter> outgoingCallAdapter, [Inject] Lazy<ISignalConnector> signalConnector)
			: base(env)
		{
			_OutgoingCallAdapter = outgoingCallAdapter;
			_SignalConnector = signalConnector;
			DtmReference = new HostDtmReference(Env.DtmAdapterSystemTag);
		}

		/// <summary>
		/// Captured once in the constructor, whereas SystemTag below reads the environment on each
		/// access.
		/// </summary>
		public DtmReference DtmReference { get; }

		public string SystemTag
		{
			get { return Env.DtmAdapterSystemTag; }
		}

		/// <summary>
		/// The first access creates the adapter through the Lazy wrapper; later accesses return
		/// that same instance.
		/// </summary>
		public FdtOutgoingCallAdapter OutgoingCallAdapter
		{
			get { return _OutgoingCallAdapter.Value; }
		}

		/// <summary>
		/// Reading this property creates the connector on first use.
		/// </summary>
		public ISignalConnector SignalConnector
		{
			get { return _SignalConnector.Value; }
		}

		/// <summary>
		/// Asks the frame application for the schema path without passing any DTM reference, unlike
		/// the container calls that follow.
		/// </summary>
		public string GetXmlSchemaPath()
		{
			return OutgoingCallAdapter.FrameApplicationCallbacks.GetXmlSchemaPathRequest(null);
		}

		/// <summary>
		/// The systemTag argument is not forwarded; the frame is told which DTM is asking through
		/// DtmReference. SaveRequest and UnlockDataSet follow the same pattern.
		/// </summary>
		public bool LockDataSet(string systemTag)
		{
			return OutgoingCallAdapter.FrameApplicationCallbacks.LockDataSetRequest(null, DtmReference);
		}

		public bool SaveRequest(string systemTag)
		{
			return OutgoingCallAdapter.FrameApplicationCallbacks.SaveRequestRequest(null, DtmReference);
		}

		public bool UnlockDataSet(string systemTag)
		{
			return OutgoingCallAdapter.FrameApplicationCallbacks.UnlockDataSetRequest(null, DtmReference);
		}

		/// <summary>
		/// This event and the ones that follow, down to OnScanResponse, return nothing to the DTM;
		/// they only hand their payload to the frame callbacks.
		/// </summary>
		public void OnParameterChanged(string systemTag, string parameter)
		{
			OutgoingCallAdapter.FrameApplicationCallbacks.OnParameterChangedRequest(null, DtmReference, parameter);
		}

		public void OnErrorMessage(string systemTag, string errorMessage)
		{
			OutgoingCallAdapter.FrameApplicationCallbacks.OnErrorMessageRequest(null, DtmReference, errorMessage);
		}

		/// <summary>
		/// percent is passed through unchanged with no range check here, so the frame receives
		/// whatever value the DTM sent, even 150.
		/// </summary>
		public void OnProgress(string systemTag, string title, short percent, bool show)
		{
			OutgoingCallAdapter.FrameApplicationCallbacks.OnProgressRequest(null, DtmReference, title, percent, show);
		}

		/// <summary>
		/// The upload and download completion events identify the operation by invokeId rather than
		/// DtmReference. They also pass the signal connector, which creates it if nothing has read
		/// it before.
		/// </summary>
		public void OnUploadFinished(string invokeId, bool success)
		{
			OutgoingCallAdapter.FrameApplicationCallbacks.OnUploadFinishedRequest(SignalConnector, null, invokeId, success);
		}

		public void OnDownloadFinished(string invokeId, bool success)
		{
			OutgoingCallAdapter.FrameApplicationCallbacks.OnDownloadFinishedRequest(SignalConnector, null, invokeId, success);
		}

		public void OnApplicationClosed(string invokeId)
		{
			OutgoingCallAdapter.FrameApplicationCallbacks.OnApplicationClosedRequest(null, invokeId, null);
		}

		public void OnFunctionChanged(string systemTag)
		{
			OutgoingCallAdapter.FrameApplicationCallbacks.OnFunctionChangedRequest(null, DtmReference);
		}

		public void OnPrint(string systemTag, string functionCall)
		{
			OutgoingCallAdapter.FrameApplicationCallbacks.OnPrintRequest(null, DtmReference, functionCall);
		}

		public void OnNavigation(string systemTag)
		{
			OutgoingCallAdapter.FrameApplicationCallbacks.OnNavigationRequest(null, DtmReference);
		}

		public void OnOnlineStateChanged(string systemTag, bool onlineState)
		{
			OutgoingCallAdapter.FrameApplicationCallbacks.OnOnlineStateChangedRequest(null, DtmReference, onlineState);
		}

		public void OnPreparedToRelease(string systemTag)
		{
			OutgoingCallAdapter.FrameApplicationCallbacks.OnPreparedToReleaseRequest(null, DtmReference, null);
		}

		public void OnPreparedToReleaseCommunication(string systemTag)
		{
			OutgoingCallAdapter.FrameApplicationCallbacks.OnPreparedToReleaseCommunicationRequest(null, DtmReference);
		}

		/// <summary>
		/// OnInvokedFunctionFinished and OnScanResponse also identify the operation by invokeId,
		/// not DtmReference.
		/// </summary>
		public void OnInvokedFunctionFinished(string invokeId, bool success)
		{
			OutgoingCallAdapter.FrameApplicationCallbacks.OnInvokedFunctionFinishedRequest(null, invokeId, success);
		}

		public void OnScanResponse(string invokeId, string response)
		{
			OutgoingCallAdapter.FrameApplicationCallbacks.OnScanResponseRequest(null, invokeId, response);
		}

		/// <summary>
		/// Returns the frame's answer string to the caller unchanged.
		/// </summary>
		public string UserDialog(string systemTag, string userMessage)
		{
			return OutgoingCallAdapter.FrameApplicationCallbacks.UserDialogRequest(null, DtmReference, userMessage);
		}

		public bool OpenActiveXControlRequest(string systemTag, string functionCall)
		{
			return OutgoingCallAdapter.FrameApplicationCallbacks.OpenActiveXControlRequest(null, DtmReference, functionCall);
		}

		/// <summary>
		/// Closing is addressed by invokeId alone, whereas opening, in the method above, is
		/// addressed by DtmReference.
		/// </summary>
		public bool CloseActiveXControlRequest(string invokeId)
		{
			return OutgoingCallAdapter.FrameApplicationCallbacks.CloseActiveXControlRequest(null, invokeId);
		}

		/// <summary>
		/// The start and end of a transaction return the frame's bool, which the audit-trail
		/// wrappers pass back to the DTM.
		/// </summary>
		public bool OnStartTransaction(string systemTag)
		{
			return OutgoingCallAdapter.FrameApplicationCallbacks.OnStartTransaction(null, DtmReference);
		}

		public void OnAuditTrailEvent(string systemTag, string logEntry)
		{
			OutgoingCallAdapter.FrameApplicationCallbacks.OnAuditTrailEvent(null, DtmReference, logEntry);
		}

		public bool OnEndTransaction(string systemTag)
		{
			return OutgoingCallAdapter.FrameApplicationCallbacks.OnEndTransaction(null, DtmReference);
		}

		/// <summary>
		/// Communication calls go through CommunicationCallbacks instead of
		/// FrameApplicationCallbacks and carry no DtmReference. The fieldbus frame string is passed
		/// through untouched.
		/// </summary>
		public void Abort(string fieldbusFrame)
		{
			OutgoingCallAdapter.CommunicationCallbacks.AbortRequest(null, true, fieldbusFrame);
		}

		public bool ConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
		{
			return OutgoingCallAdapter.CommunicationCallbacks.ConnectRequestRequest(null, null, invokeId, protocolId, fieldbusFrame);
		}

		public bool DisconnectRequest(string invokeId, string fieldbusFrame)
		{
			return OutgoingCallAdapter.CommunicationCallbacks.DisconnectRequestRequest(null, invokeId, fieldbusFrame);
		}

		public bool TransactionRequest(string invokeId, string fieldbusFrame)
		{
			return OutgoingCallAdapter.CommunicationCallbacks.TransactionRequestRequest(null, invokeId, fieldbusFrame);
		}

		public string GetSupportedProtocols()
		{
			return OutgoingCallAdapter.CommunicationCallbacks.GetSupportedProtocols(null);
		}

		#region **** IOutgoingCallManager ****

		/// <summary>
		/// This explicit implementation is reachable only through an IOutgoingCallManager
		/// reference. The unqualified ConnectRequest call inside it binds to the public method, not
		/// back to this one, because explicit members cannot be called by simple name. The result
		/// line is written only if the forwarded call returns, so a missing exit entry in the log
		/// marks a call that threw.
		/// </summary>
		bool IOutgoingCallManager.ConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
		{
			Logger.LogInfo(LoggerNames.ConnectRequest, "--> [out] ConnectRequest(invokeId={0}, protocolId={1}, fieldbusFrame='{2}')", invokeId, protocolId, fieldbusFrame);
			bool success = ConnectRequest(callBack, invokeId, protocolId, fieldbusFrame);
			Logger.LogInfo(LoggerNames.ConnectRequest, "<-- ConnectRequest Result: {0})", success);
			return success;

		}

		bool IOutgoingCallManager.DisconnectRequest(string invokeId, string fieldbusFrame)
		{
			Logger.LogInfo(LoggerNames.DisconnectRequest, "--> [out] DisconnectRequest(invokeId={0}, fieldbusFrame='{1}')", invokeId, fieldbusFrame);
			bool success = DisconnectRequest(invokeId, fieldbusFrame);
			Logger.LogInfo(LoggerNames.DisconnectRequest, "<-- DisconnectRequest Result: {0}", success);
			return success;
		}

		bool IOutgoingCallManager.TransactionRequest(string invokeId, string fieldbusFrame)
		{
			Logger.LogInfo(LoggerNames.TransactionRequest, "--> [out] TransactionRequest(invokeId={0}, fieldbusFrame='{1}')", invokeId, fieldbusFrame);
			bool success = TransactionRequest(invokeId, fieldbusFrame);
			Logger.LogInfo(LoggerNames.TransactionRequest, "<-- [out] TransactionRequest Result: {0}", success);
			return success;
		}

		/// <summary>
		/// These wrappers supply SystemTag themselves, so callers through IOutgoingCallManager
		/// never pass a tag. The public overload then addresses the frame through DtmReference.
		/// </summary>
		bool IOutgoingCallManager.SaveRequest()
		{
			Logger.LogInfo(LoggerNames.SaveRequest, "--> [out] SaveRequest");
			bool success = SaveRequest(SystemTag);
			Logger.LogInfo(LoggerNames.SaveRequest, "<-- [out] SaveRequest Result: {0}", success);
			return success;
		}

		bool IOutgoingCallManager.LockDataSet()
		{
			Logger.LogInfo(LoggerNames.LockDataSet, "--> [out] LockDataSet");
			bool success = LockDataSet(SystemTag);
			Logger.LogInfo(LoggerNames.LockDataSet, "<-- [out] LockDataSet Result: {0}", success);
			return success;
		}

		bool IOutgoingCallManager.UnlockDataSet()
		{
			Logger.LogInfo(LoggerNames.UnlockDataSet, "--> [out] UnlockDataSet");
			bool success = UnlockDataSet(SystemTag);
			Logger.LogInfo(LoggerNames.UnlockDataSet, "<-- [out] UnlockDataSet Result: {0}", success);
			return success;
		}

		/// <summary>
		/// Logs the frame's reply as well as the message, so the outcome of the dialog shows up
		/// under the IFdtDialog category.
		/// </summary>
		string IOutgoingCallManager.UserDialog(string userMessage)
		{
			Logger.LogInfo(LoggerNames.IFdtDialog, "--> [out] UserDialog('{0}')", userMessage);
			string response = UserDialog(SystemTag, userMessage);
			Logger.LogInfo(LoggerNames.IFdtDialog, "<-- [out] UserDialog Result: {0}", response);
			return response;
		}

		bool IOutgoingCallManager.OpenActiveXControlRequest(string functionCall)
		{
			Logger.LogInfo(LoggerNames.OpenActiveXControlRequest, "--> [out] OpenActiveXControlRequest('{0}, {1}')", SystemTag, functionCall);
			bool success = OpenActiveXControlRequest(SystemTag, functionCall);
			Logger.LogInfo(LoggerNames.OpenActiveXControlRequest, "<-- [out] OpenActiveXControlRequest Result: '{0}'", success);
			return success;
		}

		/// <summary>
		/// The log text names this call CloseActiveXButton, so search the log for that word rather
		/// than for the method name.
		/// </summary>
		bool IOutgoingCallManager.CloseActiveXControlRequest(string invokeId)
		{
			Logger.LogInfo(LoggerNames.CloseActiveXControlRequest, "--> [out] CloseActiveXButton('{0}')", invokeId);
			bool success = CloseActiveXControlRequest(invokeId);
			Logger.LogInfo(LoggerNames.CloseActiveXControlRequest, "<-- [out] CloseActiveXButton Result: '{0}'", success);
			return success;
		}

		#endregion
	}

	#region **** IOutgoingEventManager ****

	partial class OutgoingCallManager : IOutgoingEventManager
	{
		/// <summary>
		/// Unlike the IOutgoingCallManager wrappers, each event wrapper checks IsLogInfoEnabled
		/// first. When info logging is off, the format arguments are therefore never built; values
		/// such as percent or a bool would otherwise be boxed into the params array on every call.
		/// </summary>
		void IOutgoingEventManager.OnParameterChanged(string parameter)
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnParameterChanged, "--> [out] OnParameterChanged({0}, {1})", SystemTag, parameter);
			OnParameterChanged(SystemTag, parameter);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnParameterChanged, "<-- [out] OnParameterChanged({0}, {1})", SystemTag, parameter);
		}

		void IOutgoingEventManager.OnErrorMessage(string errorMessage)
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnErrorMessage, "--> [out] OnErrorMessage({0}, {1})", SystemTag, errorMessage);
			OnErrorMessage(SystemTag, errorMessage);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnErrorMessage, "<-- [out] OnErrorMessage({0}, {1})", SystemTag, errorMessage);
		}

		void IOutgoingEventManager.OnProgress(string title, short percent, bool show)
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnProgress, "--> [out] OnProgress({0}, {1}, {2}, {3})", SystemTag, title, percent, show);
			OnProgress(SystemTag, title, percent, show);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnProgress, "<-- [out] OnProgress({0}, {1}, {2}, {3})", SystemTag, title, percent, show);
		}

		/// <summary>
		/// Logs invokeId instead of SystemTag, matching the forwarded call, which carries no tag.
		/// </summary>
		void IOutgoingEventManager.OnUploadFinished(string invokeId, bool success)
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnUploadFinished, "--> [out] OnUploadFinished({0}, {1})", invokeId, success);
			OnUploadFinished(invokeId, success);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnUploadFinished, "<-- [out] OnUploadFinished({0}, {1})", invokeId, success);
		}

		void IOutgoingEventManager.OnDownloadFinished(string invokeId, bool success)
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnDownloadFinished, "--> [out] OnDownloadFinished({0}, {1})", invokeId, success);
			OnDownloadFinished(invokeId, success);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnDownloadFinished, "<-- [out] OnDownloadFinished({0}, {1})", invokeId, success);
		}

		void IOutgoingEventManager.OnApplicationClosed(string invokeId)
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnApplicationClosed, "--> [out] OnApplicationClosed({0})", invokeId);
			OnApplicationClosed(invokeId);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnApplicationClosed, "<-- [out] OnApplicationClosed({0})", invokeId);
		}

		void IOutgoingEventManager.OnFunctionChanged()
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnFunctionChanged, "--> [out] OnFunctionChanged({0})", SystemTag);
			OnFunctionChanged(SystemTag);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnFunctionChanged, "<-- [out] OnFunctionChanged({0})", SystemTag);
		}

		/// <summary>
		/// Passes the channel path, together with SystemTag, to the two-argument
		/// OnChannelFunctionChanged.
		/// </summary>
		void IOutgoingEventManager.OnChannelFunctionChanged(string channelPath)
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnChannelFunctionChanged, "--> [out] OnChannelFunctionChanged({0}, {1})", SystemTag, channelPath);
			OnChannelFunctionChanged(SystemTag, channelPath);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnChannelFunctionChanged, "<-- [out] OnChannelFunctionChanged({0}, {1})", SystemTag, channelPath);
		}

		void IOutgoingEventManager.OnPrint(string functionCall)
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnPrint, "--> [out] OnPrint({0}, {1})", SystemTag, functionCall);
			OnPrint(SystemTag, functionCall);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnPrint, "<-- [out] OnPrint({0}, {1})", SystemTag, functionCall);
		}

		void IOutgoingEventManager.OnNavigation()
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnNavigation, "--> [out] OnNavigation({0})", SystemTag);
			OnNavigation(SystemTag);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnNavigation, "<-- [out] OnNavigation({0})", SystemTag);
		}

		void IOutgoingEventManager.OnOnlineStateChanged(bool onlineState)
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnOnlineStateChanged, "--> [out] OnOnlineStateChanged({0}, {1})", SystemTag, onlineState);
			OnOnlineStateChanged(SystemTag, onlineState);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnOnlineStateChanged, "<-- [out] OnOnlineStateChanged({0}, {1})", SystemTag, onlineState);
		}

		void IOutgoingEventManager.OnPreparedToRelease()
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnPreparedToRelease, "--> [out] OnPreparedToRelease({0})", SystemTag);
			OnPreparedToRelease(SystemTag);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnPreparedToRelease, "<-- [out] OnPreparedToRelease({0})", SystemTag);
		}

		void IOutgoingEventManager.OnPreparedToReleaseCommunication()
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnPreparedToReleaseCommunication, "--> [out] OnPreparedToReleaseCommunication({0})", SystemTag);
			OnPreparedToReleaseCommunication(SystemTag);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnPreparedToReleaseCommunication, "<-- [out] OnPreparedToReleaseCommunication({0})", SystemTag);
		}

		/// <summary>
		/// Logged under the "Fdt1Calls.Out.IDtmEvents.Function" category from LoggerNames, not
		/// under one named after the method.
		/// </summary>
		void IOutgoingEventManager.OnInvokedFunctionFinished(string invokeId, bool success)
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnInvokedFunctionFinished, "--> [out] OnInvokedFunctionFinished({0}, {1})", invokeId, success);
			OnInvokedFunctionFinished(invokeId, success);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnInvokedFunctionFinished, "<-- [out] OnInvokedFunctionFinished({0}, {1})", invokeId, success);
		}

		void IOutgoingEventManager.OnScanResponse(string invokeId, string response)
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnScanResponse, "--> [out] OnScanResponse({0}, {1})", invokeId, response);
			OnScanResponse(invokeId, response);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnScanResponse, "<-- [out] OnScanResponse({0}, {1})", invokeId, response);
		}
	}

	#endregion

	#region **** IOutgoingEventManager audit trail ****

	partial class OutgoingCallManager
	{
		/// <summary>
		/// This partial declaration lists no base interface, yet it may implement
		/// IOutgoingEventManager members explicitly, because C# merges the base lists of all
		/// partial declarations of a class. The log lines in this block record the payload but not
		/// SystemTag, though the forwarded call still passes the tag.
		/// </summary>
		void IOutgoingEventManager.OnAuditTrailEvent(string logEntry)
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnAuditTrailEvent, "--> [out] OnAuditTrailEvent('{0}')", logEntry);
			OnAuditTrailEvent(SystemTag, logEntry);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnAuditTrailEvent, "<-- [out] OnAuditTrailEvent()");
		}

		/// <summary>
		/// The frame's bool is read into a local first so that the exit line can record it before
		/// it is returned unchanged.
		/// </summary>
		bool IOutgoingEventManager.OnEndTransaction()
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnEndTransaction, "--> [out] OnEndTransaction()");
			bool success = OnEndTransaction(SystemTag);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnEndTransaction, "<-- [out] OnEndTransaction('{0}')", success);
			return success;
		}

		/// <summary>
		/// Follows the same flow as OnEndTransaction, forwarding to OnStartTransaction on the frame
		/// callbacks.
		/// </summary>
		bool IOutgoingEventManager.OnStartTransaction()
		{
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnStartTransaction, "--> [out] OnStartTransaction()");
			bool success = OnStartTransaction(SystemTag);
			if (Logger.IsLogInfoEnabled)
				Logger.LogInfo(OutgoingCallManager.LoggerNames.OnStartTransaction, "<-- [out] OnStartTransaction('{0}')", success);
			return success;
		}
	}

	#endregion
}
