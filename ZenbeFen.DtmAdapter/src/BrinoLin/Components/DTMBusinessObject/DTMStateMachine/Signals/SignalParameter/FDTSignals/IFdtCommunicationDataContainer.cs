using System.Text;

using ZenbeFen.DtmAdapter.BrinoLin.BasicDataTypes.AbstractTypes;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;

namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals
{
	/// <summary>
	/// Container only: every class here is abstract with a protected constructor, so it serves as a
	/// namespace for the nested parameter types and is never created itself.
	/// </summary>
	abstract class IFdtCommunicationDataContainer
	{
		protected IFdtCommunicationDataContainer ()
			: base ()
		{
		} //End of constructor.

		/// <summary>
		/// Parameters of signals that arrive through a channel; unlike the Outgoing types, most
		/// requests here also carry the DtmChannel they came in on.
		/// </summary>
		public abstract class Incoming
		{
			protected Incoming ()
				: base ()
			{
			} //End of constructor.

			/// <summary>
			/// Groups the request and response parameters of one signal; it is never created
			/// itself, only its nested Request and Response are.
			/// </summary>
			public abstract class ConnectRequest
			{
				protected ConnectRequest ()
					: base ()
				{
				} //End of constructor.

				/// <summary>
				/// Parameters of an incoming connect request; all four values are stored as given,
				/// with no null or empty checks, and cannot change after construction.
				/// </summary>
				public class Request : SignalParameterBase
				{
					private string _InvokeId;
					private string _FieldbusFrame;
					private DtmChannel _Channel;
					private string _ProtocolId;

					public string InvokeId {
						get {
							return _InvokeId;
						} //End of get.
					} //End of InvokeId.

					public string FieldbusFrame {
						get {
							return _FieldbusFrame;
						} //End of get.
					} //End of FieldbusFrame.

					public DtmChannel Channel {
						get {
							return _Channel;
						} //End of get.
					} //End of Channel.

					public string ProtocolId {
						get {
							return _ProtocolId;
						} //End of get.
					} //End of ProtocolId.

					/// <summary>
					/// The argument order (channel, invokeId, protocolId, fieldbusFrame) differs
					/// from the field order; callers passing four strings-like values must keep
					/// this order, as the compiler only catches the channel position.
					/// </summary>
					public Request (DtmChannel channel, string invokeId, string protocolId, string fieldbusFrame)
						: base ()
					{
						_Channel = channel;
						_InvokeId = invokeId;
						_ProtocolId = protocolId;
						_FieldbusFrame = fieldbusFrame;
					} //End of constructor.

					/// <summary>
					/// Each null field is written as "NULL" so a trace line always shows every
					/// field name, even when the value is missing.
					/// </summary>
					public override string ToString ()
					{
						StringBuilder stringBuilder = new StringBuilder ();

						stringBuilder.Append ("Incoming.ConnectRequest.Request(");

						if (_Channel != null) {
							// Relies on DtmChannel's own ToString for the channel text, so the
							// trace shows whatever that type prints.
							stringBuilder.Append ("Channel: ").Append (_Channel.ToString ());
						} else {
							stringBuilder.Append ("Channel: NULL");
						} //End of if-else.

						if (_InvokeId != null) {
							stringBuilder.Append (", InvokeId: ").Append (_InvokeId);
						} else {
							stringBuilder.Append (", InvokeId: NULL");
						} //End of if-else.

						if (_ProtocolId != null) {
							stringBuilder.Append (", ProtocolId: ").Append (_ProtocolId);
						} else {
							stringBuilder.Append (", ProtocolId: NULL");
						} //End of if-else.

						if (_FieldbusFrame != null) {
							stringBuilder.Append (", FieldbusFrame: ").Append (_FieldbusFrame);
						} else {
							stringBuilder.Append (", FieldbusFrame: NULL");
						} //End of if-else.

						stringBuilder.Append (")");

						return stringBuilder.ToString ();
					} //End of ToString.
				} //End of class.

				/// <summary>
				/// Answer to an incoming connect request; it carries only whether the request was
				/// accepted.
				/// </summary>
				public class Response : SignalParameterBase
				{
					private bool _RequestAccepted;

					public bool RequestAccepted {
						get {
							return _RequestAccepted;
						} //End of get.
					} //End of RequestAccepted.

					public Response (bool requestAccepted)
						: base ()
					{
						_RequestAccepted = requestAccepted;
					} //End of constructor.

					public override string ToString ()
					{
						// Boolean.ToString gives "True" or "False", so the trace reads for example
						// "Incoming.ConnectRequest.Response(True)".
						return "Incoming.ConnectRequest.Response(" + _RequestAccepted.ToString () + ")";
					} //End of ToString.
				} //End of class.
			} //End of class.

			public abstract class DisconnectRequest
			{
				protected DisconnectRequest ()
					: base ()
				{
				} //End of constructor.

				/// <summary>
				/// Same shape as the connect request but without a protocol id; the constructor
				/// order is channel, invokeId, fieldbusFrame.
				/// </summary>
				public class Request : SignalParameterBase
				{
					private string _InvokeId;
					private string _FieldbusFrame;
					private DtmChannel _Channel;

					public string InvokeId {
						get {
							return _InvokeId;
						} //End of get.
					} //End of InvokeId.

					public string FieldbusFrame {
						get {
							return _FieldbusFrame;
						} //End of get.
					} //End of FieldbusFrame.

					public DtmChannel Channel {
						get {
							return _Channel;
						} //End of get.
					} //End of Channel.

					public Request (DtmChannel channel, string invokeId, string fieldbusFrame)
						: base ()
					{
						_Channel = channel;
						_InvokeId = invokeId;
						_FieldbusFrame = fieldbusFrame;
					} //End of constructor.

					public override string ToString ()
					{
						StringBuilder stringBuilder = new StringBuilder ();

						stringBuilder.Append ("Incoming.DisconnectRequest.Request(");

						if (_Channel != null) {
							stringBuilder.Append ("Channel: ").Append (_Channel.ToString ());
						} else {
							stringBuilder.Append ("Channel: NULL");
						} //End of if-else.

						if (_InvokeId != null) {
							stringBuilder.Append (", InvokeId: ").Append (_InvokeId);
						} else {
							stringBuilder.Append (", InvokeId: NULL");
						} //End of if-else.

						if (_FieldbusFrame != null) {
							stringBuilder.Append (", FieldbusFrame: ").Append (_FieldbusFrame);
						} else {
							stringBuilder.Append (", FieldbusFrame: NULL");
						} //End of if-else.

						stringBuilder.Append (")");

						return stringBuilder.ToString ();
					} //End of ToString.
				} //End of class.

				public class Response : SignalParameterBase
				{
					private bool _RequestAccepted;

					public bool RequestAccepted {
						get {
							return _RequestAccepted;
						} //End of get.
					} //End of RequestAccepted.

					public Response (bool requestAccepted)
						: base ()
					{
						_RequestAccepted = requestAccepted;
					} //End of constructor.

					public override string ToString ()
					{
						return "Incoming.DisconnectRequest.Response(" + _RequestAccepted.ToString () + ")";
					} //End of ToString.
				} //End of class.
			} //End of class.

			public abstract class Abort
			{
				protected Abort ()
					: base ()
				{
				} //End of constructor.

				/// <summary>
				/// An incoming abort carries no invoke id, so it cannot be matched to one earlier
				/// request by id; only the channel and frame identify it.
				/// </summary>
				public class Request : SignalParameterBase
				{
					private string _FieldbusFrame;
					private DtmChannel _Channel;

					public string FieldbusFrame {
						get {
							return _FieldbusFrame;
						} //End of get.
					} //End of FieldbusFrame.

					public DtmChannel Channel {
						get {
							return _Channel;
						} //End of get.
					} //End of Channel.

					public Request (DtmChannel channel, string fieldbusFrame)
						: base ()
					{
						_Channel = channel;
						_FieldbusFrame = fieldbusFrame;
					} //End of constructor.

					public override string ToString ()
					{
						StringBuilder stringBuilder = new StringBuilder ();

						stringBuilder.Append ("Incoming.Abort.Request(");

						if (_Channel != null) {
							stringBuilder.Append ("Channel: ").Append (_Channel.ToString ());
						} else {
							stringBuilder.Append ("Channel: NULL");
						} //End of if-else.

						if (_FieldbusFrame != null) {
							stringBuilder.Append (", FieldbusFrame: ").Append (_FieldbusFrame);
						} else {
							stringBuilder.Append (", FieldbusFrame: NULL");
						} //End of if-else.

						stringBuilder.Append (")");

						return stringBuilder.ToString ();
					} //End of ToString.
				} //End of class.

				/// <summary>
				/// Answer to an incoming abort: whether the abort took place and a communication
				/// reference.
				/// </summary>
				public class Response : SignalParameterBase
				{
					private bool _Aborted;
					private string _CommunicationReference;

					public bool IsAborted {
						get {
							return _Aborted;
						} //End of get.
					} //End of IsAborted.

					/// <summary>
					/// The property name is spelled CommunciationReference while the field and
					/// trace text use CommunicationReference; callers must use the property name as
					/// it stands.
					/// </summary>
					public string CommunciationReference {
						get {
							return _CommunicationReference;
						} //End of get.
					} //End of CommunciationReference.

					public Response (bool isAborted, string communicationReference)
						: base ()
					{
						_Aborted = isAborted;
						_CommunicationReference = communicationReference;
					} //End of constructor.

					public override string ToString ()
					{
						StringBuilder stringBuilder = new StringBuilder ();

						stringBuilder.Append ("Incoming.Abort.Response(");

						// The reference is written first and the flag after it, the reverse of the
						// constructor argument order.
						if (_CommunicationReference != null) {
							stringBuilder.Append ("CommunicationReference: ").Append (_CommunicationReference);
						} else {
							stringBuilder.Append ("CommunicationReference: NULL");
						} //End of if-else.

						// Appending the bool directly gives "True" or "False", the same text as
						// calling ToString on it.
						stringBuilder.Append (", IsAborted: ").Append (_Aborted);

						stringBuilder.Append (")");

						return stringBuilder.ToString ();
					} //End of ToString.
				} //End of class.
			} //End of class.

			public abstract class TransactionRequest
			{
				protected TransactionRequest ()
					: base ()
				{
				} //End of constructor.

				/// <summary>
				/// Same fields and constructor order as the incoming disconnect request: channel,
				/// invokeId, fieldbusFrame.
				/// </summary>
				public class Request : SignalParameterBase
				{
					private string _InvokeId;
					private string _FieldbusFrame;
					private DtmChannel _Channel;

					public string InvokeId {
						get {
							return _InvokeId;
						} //End of get.
					} //End of InvokeId.

					public string FieldbusFrame {
						get {
							return _FieldbusFrame;
						} //End of get.
					} //End of FieldbusFrame.

					public DtmChannel Channel {
						get {
							return _Channel;
						} //End of get.
					} //End of Channel.

					public Request (DtmChannel channel, string invokeId, string fieldbusFrame)
						: base ()
					{
						_Channel = channel;
						_InvokeId = invokeId;
						_FieldbusFrame = fieldbusFrame;
					} //End of constructor.

					public override string ToString ()
					{
						StringBuilder stringBuilder = new StringBuilder ();

						stringBuilder.Append ("Incoming.TransactionRequest.Request(");

						if (_Channel != null) {
							stringBuilder.Append ("Channel: ").Append (_Channel.ToString ());
						} else {
							stringBuilder.Append ("Channel: NULL");
						} //End of if-else.

						if (_InvokeId != null) {
							stringBuilder.Append (", InvokeId: ").Append (_InvokeId);
						} else {
							stringBuilder.Append (", InvokeId: NULL");
						} //End of if-else.

						if (_FieldbusFrame != null) {
							stringBuilder.Append (", FieldbusFrame: ").Append (_FieldbusFrame);
						} else {
							stringBuilder.Append (", FieldbusFrame: NULL");
						} //End of if-else.

						stringBuilder.Append (")");

						return stringBuilder.ToString ();
					} //End of ToString.
				} //End of class.

				/// <summary>
				/// Answer to an incoming transaction; unlike the outgoing transaction response it
				/// does not echo the invoke id back.
				/// </summary>
				public class Response : SignalParameterBase
				{
					private bool _RequestAccepted;

					public bool RequestAccepted {
						get {
							return _RequestAccepted;
						} //End of get.
					} //End of RequestAccepted.

					public Response (bool requestAccepted)
						: base ()
					{
						_RequestAccepted = requestAccepted;
					} //End of constructor.

					public override string ToString ()
					{
						return "Incoming.TransactionRequest.Response(" + _RequestAccepted.ToString () + ")";
					} //End of ToString.
				} //End of class.
			} //End of class.

			public abstract class GetSupportedProtocols
			{
				protected GetSupportedProtocols ()
					: base ()
				{
				} //End of constructor.

				/// <summary>
				/// Asks for the protocols of one channel; the channel is the only input.
				/// </summary>
				public class Request : SignalParameterBase
				{
					private DtmChannel _Channel;

					public DtmChannel Channel {
						get {
							return _Channel;
						} //End of get.
					} //End of Channel.

					public Request (DtmChannel channel)
						: base ()
					{
						_Channel = channel;
					} //End of constructor.

					public override string ToString ()
					{
						StringBuilder stringBuilder = new StringBuilder ();

						stringBuilder.Append ("Incoming.GetSupportedProtocols.Request(");

						if (_Channel != null) {
							stringBuilder.Append ("Channel: ").Append (_Channel.ToString ());
						} else {
							stringBuilder.Append ("Channel: NULL");
						} //End of if-else.

						stringBuilder.Append (")");

						return stringBuilder.ToString ();
					} //End of ToString.
				} //End of class.

				/// <summary>
				/// The supported protocols come back as one frame string, not as a list.
				/// </summary>
				public class Response : SignalParameterBase
				{
					private string _FieldbusFrame;

					public string FieldbusFrame {
						get {
							return _FieldbusFrame;
						} //End of get.
					} //End of FieldbusFrame.

					public Response (string fieldbusFrame)
						: base ()
					{
						_FieldbusFrame = fieldbusFrame;
					} //End of constructor.

					public override string ToString ()
					{
						StringBuilder stringBuilder = new StringBuilder ();

						stringBuilder.Append ("Incoming.GetSupportedProtocols.Response(");

						// The first field starts with ", ", so the trace reads "Response(,
						// FieldbusFrame: ...)"; a parser of these lines must allow the leading
						// separator.
						if (_FieldbusFrame != null) {
							stringBuilder.Append (", FieldbusFrame: ").Append (_FieldbusFrame);
						} else {
							stringBuilder.Append (", FieldbusFrame: NULL");
						} //End of if-else.

						stringBuilder.Append (")");

						return stringBuilder.ToString ();
					} //End of ToString.
				} //End of class.
			} //End of class.
		} //End of class.

		/// <summary>
		/// Parameters of signals this side sends; no request holds a channel, so the channel must
		/// be known from context by whoever handles them.
		/// </summary>
		public abstract class Outgoing
		{
			protected Outgoing ()
				: base ()
			{
			} //End of constructor.

			public abstract class ConnectRequest
			{
				protected ConnectRequest ()
					: base ()
				{
				} //End of constructor.

				/// <summary>
				/// Outgoing connect request; constructor order is invokeId, protocolId,
				/// fieldbusFrame.
				/// </summary>
				public class Request : SignalParameterBase
				{
					private string _InvokeId;
					private string _FieldbusFrame;
					private string _ProtocolId;

					public string InvokeId {
						get {
							return _InvokeId;
						} //End of get.
					} //End of InvokeId.

					public string FieldbusFrame {
						get {
							return _FieldbusFrame;
						} //End of get.
					} //End of FieldbusFrame.

					public string ProtocolId {
						get {
							return _ProtocolId;
						} //End of get.
					} //End of ProtocolId.

					public Request (string invokeId, string protocolId, string fieldbusFrame)
						: base ()
					{
						_InvokeId = invokeId;
						_ProtocolId = protocolId;
						_FieldbusFrame = fieldbusFrame;
					} //End of constructor.

					public override string ToString ()
					{
						StringBuilder stringBuilder = new StringBuilder ();

						stringBuilder.Append ("Outgoing.ConnectRequest.Request(");

						// This is the first field yet it is prefixed with ", ", so the text starts
						// "Request(, InvokeId: ...". The same holds for the other outgoing
						// requests.
						if (_InvokeId != null) {
							stringBuilder.Append (", InvokeId: ").Append (_InvokeId);
						} else {
							stringBuilder.Append (", InvokeId: NULL");
						} //End of if-else.

						if (_ProtocolId != null) {
							stringBuilder.Append (", ProtocolId: ").Append (_ProtocolId);
						} else {
							stringBuilder.Append (", ProtocolId: NULL");
						} //End of if-else.

						if (_FieldbusFrame != null) {
							stringBuilder.Append (", FieldbusFrame: ").Append (_FieldbusFrame);
						} else {
							stringBuilder.Append (", FieldbusFrame: NULL");
						} //End of if-else.

						stringBuilder.Append (")");

						return stringBuilder.ToString ();
					} //End of ToString.
				} //End of class.

				public class Response : SignalParameterBase
				{
					private bool _RequestAccepted;

					public bool RequestAccepted {
						get {
							return _RequestAccepted;
						} //End of get.
					} //End of RequestAccepted.

					public Response (bool requestAccepted)
						: base ()
					{
						_RequestAccepted = requestAccepted;
					} //End of constructor.

					public override string ToString ()
					{
						return "Outgoing.ConnectRequest.Response(" + _RequestAccepted.ToString () + ")";
					} //End of ToString.
				} //End of class.
			} //End of class.

			public abstract class DisconnectRequest
			{
				protected DisconnectRequest ()
					: base ()
				{
				} //End of constructor.

				public class Request : SignalParameterBase
				{
					private string _InvokeId;
					private string _FieldbusFrame;

					public string InvokeId {
						get {
							return _InvokeId;
						} //End of get.
					} //End of InvokeId.

					public string FieldbusFrame {
						get {
							return _FieldbusFrame;
						} //End of get.
					} //End of FieldbusFrame.

					public Request (string invokeId, string fieldbusFrame)
						: base ()
					{
						_InvokeId = invokeId;
						_FieldbusFrame = fieldbusFrame;
					} //End of constructor.

					public override string ToString ()
					{
						StringBuilder stringBuilder = new StringBuilder ();

						stringBuilder.Append ("Outgoing.DisconnectRequest.Request(");

						if (_InvokeId != null) {
							stringBuilder.Append (", InvokeId: ").Append (_InvokeId);
						} else {
							stringBuilder.Append (", InvokeId: NULL");
						} //End of if-else.

						if (_FieldbusFrame != null) {
							stringBuilder.Append (", FieldbusFrame: ").Append (_FieldbusFrame);
						} else {
							stringBuilder.Append (", FieldbusFrame: NULL");
						} //End of if-else.

						stringBuilder.Append (")");

						return stringBuilder.ToString ();
					} //End of ToString.
				} //End of class.

				public class Response : SignalParameterBase
				{
					private bool _RequestAccepted;

					public bool RequestAccepted {
						get {
							return _RequestAccepted;
						} //End of get.
					} //End of RequestAccepted.

					public Response (bool requestAccepted)
						: base ()
					{
						_RequestAccepted = requestAccepted;
					} //End of constructor.

					public override string ToString ()
					{
						return "Outgoing.DisconnectRequest.Response(" + _RequestAccepted.ToString () + ")";
					} //End of ToString.
				} //End of class.
			} //End of class.

			public abstract class Abort
			{
				protected Abort ()
					: base ()
				{
				} //End of constructor.

				/// <summary>
				/// Outgoing abort; the flag selects whether the primary connection is aborted, and
				/// it comes before the frame in the constructor.
				/// </summary>
				public class Request : SignalParameterBase
				{
					private string _FieldbusFrame;
					private bool _AbortPrimaryConnection;

					public string FieldbusFrame {
						get {
							return _FieldbusFrame;
						} //End of get.
					} //End of FieldbusFrame.

					public bool AbortPrimaryConnection {
						get {
							return _AbortPrimaryConnection;
						} //End of get.
					} //End of AbortPrimaryConnection.

					public Request (bool abortPrimaryConnection, string fieldbusFrame)
						: base ()
					{
						_AbortPrimaryConnection = abortPrimaryConnection;
						_FieldbusFrame = fieldbusFrame;
					} //End of constructor.

					public override string ToString ()
					{
						StringBuilder stringBuilder = new StringBuilder ();

						stringBuilder.Append ("Outgoing.Abort.Request(");
						// The bool is always written, as a value type it has no NULL case.
						stringBuilder.Append (", AbortPrimaryConnection: ").Append (_AbortPrimaryConnection.ToString ());

						if (_FieldbusFrame != null) {
							stringBuilder.Append (", FieldbusFrame: ").Append (_FieldbusFrame);
						} else {
							stringBuilder.Append (", FieldbusFrame: NULL");
						} //End of if-else.

						stringBuilder.Append (")");

						return stringBuilder.ToString ();
					} //End of ToString.
				} //End of class.

				/// <summary>
				/// An outgoing abort answer carries no data, so its trace text is fixed.
				/// </summary>
				public class Response : SignalParameterBase
				{
					public override string ToString ()
					{
						return "Outgoing.Abort.Response()";
					} //End of ToString.

					/// <summary>
					/// No explicit base call here; the parameterless SignalParameterBase
					/// constructor still runs implicitly, the same as ": base ()" elsewhere.
					/// </summary>
					public Response ()
					{
					} //End of constructor.
				} //End of class.
			} //End of class.

			public abstract class TransactionRequest
			{
				protected TransactionRequest ()
					: base ()
				{
				} //End of constructor.

				public class Request : SignalParameterBase
				{
					private string _InvokeId;
					private string _FieldbusFrame;

					public string InvokeId {
						get {
							return _InvokeId;
						} //End of get.
					} //End of InvokeId.

					public string FieldbusFrame {
						get {
							return _FieldbusFrame;
						} //End of get.
					} //End of FieldbusFrame.

					public Request (string invokeId, string fieldbusFrame)
						: base ()
					{
						_InvokeId = invokeId;
						_FieldbusFrame = fieldbusFrame;
					} //End of constructor.

					public override string ToString ()
					{
						StringBuilder stringBuilder = new StringBuilder ();

						stringBuilder.Append ("Outgoing.TransactionRequest.Request(");

						if (_InvokeId != null) {
							stringBuilder.Append (", InvokeId: ").Append (_InvokeId);
						} else {
							stringBuilder.Append (", InvokeId: NULL");
						} //End of if-else.

						if (_FieldbusFrame != null) {
							stringBuilder.Append (", FieldbusFrame: ").Append (_FieldbusFrame);
						} else {
							stringBuilder.Append (", FieldbusFrame: NULL");
						} //End of if-else.

						stringBuilder.Append (")");

						return stringBuilder.ToString ();
					} //End of ToString.
				} //End of class.

				/// <summary>
				/// Outgoing transaction answer; it echoes the invoke id so a caller can match the
				/// answer to its request when several are open.
				/// </summary>
				public class Response : SignalParameterBase
				{
					private string _InvokeId;
					private bool _RequestAccepted;

					public bool RequestAccepted {
						get {
							return _RequestAccepted;
						} //End of get.
					} //End of RequestAccepted.

					public string InvokeId {
						get {
							return _InvokeId;
						} //End of get.
					} //End of InvokeId.

					/// <summary>
					/// Argument order is requestAccepted then invokeId, the reverse of the request,
					/// whose first argument is the invoke id.
					/// </summary>
					public Response (bool requestAccepted, string invokeId)
						: base ()
					{
						_RequestAccepted = requestAccepted;
						_InvokeId = invokeId;
					} //End of constructor.

					public override string ToString ()
					{
						StringBuilder stringBuilder = new StringBuilder ();

						stringBuilder.Append ("Outgoing.TransactionRequest.Response(");
						stringBuilder.Append (", RequestAccepted: ").Append (_RequestAccepted.ToString ());

						if (_InvokeId != null) {
							stringBuilder.Append (", InvokeId: ").Append (_InvokeId);
						} else {
							stringBuilder.Append (", InvokeId: NULL");
						} //End of if-else.

						stringBuilder.Append (")");

						return stringBuilder.ToString ();
					} //End of ToString.
				} //End of class.
			} //End of class.

			public abstract class GetSupportedProtocols
			{
				/// <summary>
				/// This ToString belongs to the abstract grouping class, which is never created, so
				/// it does not apply to the nested Request; Request keeps the default ToString of
				/// its base type.
				/// </summary>
				public override string ToString ()
				{
					return "Outgoing.GetSupportedProtocols.Request()";
				} //End of ToString.

				protected GetSupportedProtocols ()
					: base ()
				{
				} //End of constructor.

				/// <summary>
				/// Outgoing protocol query with no parameters; only its type tells the receiver
				/// what is asked.
				/// </summary>
				public class Request : SignalParameterBase
				{
					public Request ()
					{
					} //End of constructor.
				} //End of class.

				/// <summary>
				/// Holds the supported protocols as a single frame string, like the incoming
				/// counterpart.
				/// </summary>
				public class Response : SignalParameterBase
				{
					private string _FieldbusFrame;

					public string FieldbusFrame {
						get {
							return _FieldbusFrame;
						} //End of get.
					} //End of FieldbusFrame.

					public Response (string fieldbusFrame)
					{
						_FieldbusFrame = fieldbusFrame;
					} //End of constructor.

					public override string ToString ()
					{
						StringBuilder stringBuilder = new StringBuilder ();

						stringBuilder.Append ("Outgoing.GetSupportedProtocols.Response(");

						if (_FieldbusFrame != null) {
							stringBuilder.Append (", FieldbusFrame: ").Append (_FieldbusFrame);
						} else {
							stringBuilder.Append (", FieldbusFrame: NULL");
						} //End of if-else.

						stringBuilder.Append (")");

						return stringBuilder.ToString ();
					} //End of ToString.
				} //End of class.
			} //End of class.
		} //End of class.
	} //End of class.
} //End of namespace.
