/*
 * Carries one call through the DTM adapter. It records the state-machine signal, the call
 * parameters, the direction and sync/async flags, a default result, the signals allowed to nest,
 * the sender and receiver connectors, and an outcome exception. Factory methods and most
 * constructors go through initialize, which turns an attribute array into a flags field, a call
 * mode, a thread mode and an async call type, checks that the combination is consistent, and draws
 * a fresh identifier from a static factory. Copy constructors duplicate the state under a new
 * identifier. PrivateCreateResponse uses that copy to turn a request into its response, with the
 * direction reversed. Explicit interface members expose the same state to the execution engine.
 */
using System;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.RequestIdentifiers;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces;

using ExecutionModes = ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes;

namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types
{
	#region Class CallRuntimeInformation

	/// <summary>
	/// Both the call object and its response are instances of this class. A response is told apart
	/// only by its signal type and its reversed sender and receiver.
	/// </summary>
	[Serializable]
	internal class CallRuntimeInformation : ISyncCallContainer, ICallContainer, IAsyncCallContainer, Interfaces.ICallRuntimeInformation
	{
		#region Definitions

		/// <summary>
		/// Each member is its own bit, so flags can be combined. For example, FDTIncoming |
		/// Synchronous = 8 + 2 = 10 is the value createSynchronousIncoming produces. The Is*
		/// methods test single bits of this combined value.
		/// </summary>
		[Flags]
		private enum CallAttributes
		{
			None = 0,
			Asynchronous = 1,
			Synchronous = 2,
			NestedSynchronous = 4,
			FDTIncoming = 8,
			FDTOutgoing = 16,
			ReturnValueRequired = 64,
			InternalIncoming = 128,
			InternalOutgoing = 256
		};

		#endregion

		#region Variables

		/// <summary>
		/// Filled only by ParseAttributes, or copied from a source call. Starts at None in
		/// initialize, so a call built without attributes has no direction or mode bits.
		/// </summary>
		private CallAttributes _CallAttributes;
		/// <summary>
		/// Stays AsynchronousRequest unless an AsynchronousAttribute supplies another type.
		/// </summary>
		private AsynchronousCallType _AsynchronousCallType;
		/// <summary>
		/// Set by whichever Synchronous or Asynchronous attribute comes last in the array.
		/// Otherwise it stays ThreadModes.Default.
		/// </summary>
		private ThreadModes _ThreadMode;
		/// <summary>
		/// Null means no default, which is what IsDefaultExecutionResultExists tests. A
		/// DefaultReturnValueAttribute wrapping null therefore counts as no default.
		/// </summary>
		private object _DefaultResult;
		/// <summary>
		/// Holds parent signals, compared against a nested request's Parent in
		/// IsNestedExecutionAllowed. It is an empty array unless a NestedSynchronousAttribute
		/// provides one.
		/// </summary>
		private HostSignal[] _AllowedNestedCalls;
		/// <summary>
		/// Holds a request signal for calls and a response signal for responses built by
		/// PrivateCreateResponse.
		/// </summary>
		private HostSignal _DTMStateMachineSignal;
		/// <summary>
		/// Passed in by some constructors and settable through NestedHandle. Copies share the same
		/// reference.
		/// </summary>
		private NestedHandleObject _NestedHandleObject;
		/// <summary>
		/// Null input to initialize becomes an empty array. SetParams and responses can still store
		/// any array, including null.
		/// </summary>
		private object[] _DestinationMethodParameters;
		/// <summary>
		/// Null and an exception reporting IsSuccess both count as success in IsSuccess.
		/// </summary>
		private BrinoLinException _Exception;
		/// <summary>
		/// A response moves this value into its receiver slot, so the reply travels back to where
		/// the request came from.
		/// </summary>
		private ISignalConnector _Sender;
		/// <summary>
		/// None of the initialize paths set this; it stays null. It gets a value only by copying a
		/// source call or through the direction swap in PrivateCreateResponse.
		/// </summary>
		private ISignalConnector _Receiver;
		/// <summary>
		/// Only the static factory methods assign this, after construction. Other constructors
		/// leave the enum's default value unless they copy it from a source call.
		/// </summary>
		private ExecutionModes _ExecutionMode;

        /// <summary>
        /// Tracks the synchronous, asynchronous, nested and return-value bits next to
        /// _CallAttributes, combined with |=. It carries no direction information and is exposed
        /// through ICallContainer.CallMode.
        /// </summary>
        private CallModes _CallMode;
		/// <summary>
		/// A new value is drawn for every instance, copies included. So a request and its response
		/// never share an identifier.
		/// </summary>
		private int _CallIdentifier;

        #endregion

        #region Request/Response Factory

        /// <summary>
        /// Incoming FDT Request call (Server includes <paramref name="dtmStateMachineSignal"/>)
        /// </summary>
        /// <param name="dtmStateMachineSignal">State machine signal</param>
        /// <param name="arguments">Incoming call arguments</param>
        /// <param name="defaultReturnValue">Default return value in case of call failure</param>
        public static CallRuntimeInformation CreateSynchronousIncoming(
            ExecutionModes executionMode, object defaultReturnValue,
            RequestSignal dtmStateMachineSignal, params object[] arguments)
        {
            // Checked here rather than left to initialize so that a null signal fails before the
            // default value is wrapped. initialize itself only compares the signal with None.
            DbC.RequireParameterNotNull(typeof(CallRuntimeInformation), dtmStateMachineSignal);

            // The default value is wrapped in an attribute so that ParseAttributes can copy it
            // into _DefaultResult.
            return createSynchronousIncoming(executionMode, dtmStateMachineSignal, new DefaultReturnValueAttribute(defaultReturnValue), arguments);
        }

        /// <summary>
        /// Overload without a default result. IsDefaultExecutionResultExists returns false for
        /// calls built this way.
        /// </summary>
        public static CallRuntimeInformation CreateSynchronousIncoming(
            ExecutionModes executionMode, RequestSignal dtmStateMachineSignal,
            params object[] arguments)
        {
            DbC.RequireParameterNotNull(typeof(CallRuntimeInformation), dtmStateMachineSignal);

            // The null attribute becomes a null array element. It matches none of the is checks in
            // ParseAttributes and is skipped.
            return createSynchronousIncoming(executionMode, dtmStateMachineSignal, null, arguments);
        }

        private static CallRuntimeInformation createSynchronousIncoming(
            ExecutionModes executionMode, RequestSignal dtmStateMachineSignal,
            DefaultReturnValueAttribute defaultReturnValue, params object[] arguments)
        {
            // FDTIncoming plus Synchronous passes the synchronous rule in CheckCallDeclaration.
            // The thread mode is taken from the default SynchronousAttribute.
            Attribute[] attributes = new Attribute[] {
				new FDTIncomingAttribute(),
				new SynchronousAttribute(),
				defaultReturnValue
			};

            // Attribute parsing and the consistency check run inside this constructor. The
            // execution mode is set afterwards because initialize has no parameter for it.
            CallRuntimeInformation res = new CallRuntimeInformation(null, attributes, dtmStateMachineSignal, arguments);
            res._ExecutionMode = executionMode;

            return res;
        }

        /// <summary>
        /// Incoming FDT Request call (Server includes <paramref name="dtmStateMachineSignal"/>)
        /// </summary>
        /// <param name="dtmStateMachineSignal">State machine signal</param>
        /// <param name="arguments">Incoming call arguments</param>
        /// <param name="defaultReturnValue">Default return value in case of call failure</param>
        public static CallRuntimeInformation CreateAsynchronousIncoming(ExecutionModes executionMode,
            RequestSignal dtmStateMachineSignal, object defaultReturnValue,
            AsynchronousCallType callType, bool isReturnValueRequired, params object[] arguments)
        {
            DbC.RequireParameterNotNull(typeof(CallRuntimeInformation), dtmStateMachineSignal);

            // When isReturnValueRequired is false, the last element is null and ParseAttributes
            // ignores it. So ReturnValueRequired stays unset.
            Attribute[] attributes = new Attribute[] {
				new FDTIncomingAttribute(),
				new AsynchronousAttribute(callType),
				new DefaultReturnValueAttribute(defaultReturnValue),
				isReturnValueRequired ? new ReturnValueRequiredAttribute() : null
			};

            CallRuntimeInformation ret = new CallRuntimeInformation(null, attributes, dtmStateMachineSignal, arguments);

            ret._ExecutionMode = executionMode;

            return ret;
        }

        /// <summary>
        /// Incoming call from Nested Execution (StateMachineSignal has to be set from a server)
        /// </summary>
        /// <param name="dtmStateMachineSignal">State machine signal</param>
        /// <param name="arguments">Incoming call arguments</param>
        public static CallRuntimeInformation CreateNestedSynchronousIncoming(ExecutionModes executionMode, RequestSignal dtmStateMachineSignal,
            object defaultReturnValue, NestedSynchronousAttribute nestedAttribute, params object[] arguments)
        {
            // The nested attribute is required because it supplies the allowed nested signals.
            // Without it, the call would not be nested at all.
            DbC.RequireParameterNotNull(typeof(CallRuntimeInformation), dtmStateMachineSignal);
            DbC.RequireParameterNotNull(typeof(CallRuntimeInformation), nestedAttribute);

            // FDTIncoming is required here because CheckCallDeclaration asserts that nested
            // synchronous calls are FDT-incoming or internal-incoming.
            Attribute[] attributes = new Attribute[] {
				new FDTIncomingAttribute(),
				nestedAttribute,
				new DefaultReturnValueAttribute(defaultReturnValue)
			};

            CallRuntimeInformation ret = new CallRuntimeInformation(null, attributes, dtmStateMachineSignal, arguments);

            ret._ExecutionMode = executionMode;

            return ret;
        }

        #endregion

        #region Runtime information

        /// <summary>
        /// Nested handle object
        /// </summary>
        public NestedHandleObject NestedHandle
        {
            // The only field besides the exception and the signal that can be changed after
            // construction through a public member.
            get { return _NestedHandleObject; }
            set { _NestedHandleObject = value; }
        }

        /// <summary>
        /// Signal connector from which the message is received
        /// </summary>
        public ISignalConnector Sender
        {
            // Null for calls built through initialize unless a sender is passed. Null again in
            // responses made by CreateResponse.
            get { return _Sender; }
        }

        /// <summary>
        /// Signal connector to which the message shall be posted
        /// </summary>
        public ISignalConnector Receiver
        {
            // Null unless this instance is a copy or a response. In a response it holds the
            // original request's sender.
            get { return _Receiver; }
        }

        #endregion

        #region Class members

        /// <summary>
        /// Outgoing call parameters (calling method parameters)
        /// </summary>
        public object[] DestinationMethodParameters
        {
            // Returns the stored array itself, so callers that modify it change this call's
            // parameters.
            get { return _DestinationMethodParameters; }
        }

        /// <summary>
        /// Default value to be return if call has failure
        /// </summary>
        public object DefaultExecutionResult
        {
            get { return _DefaultResult; }
        }

        /// <summary>
        /// Synchronous calls to be allowed during execution of the call
        /// </summary>
        public HostSignal[] AllowedNestedCalls
        {
            get { return _AllowedNestedCalls; }
        }

        /// <summary>
        /// Call identifier used for logging 
        /// </summary>
        public string FormattedCallIdentifier
        {
            // For example, identifier 42 gives "42: ", ready to prefix a log line.
            get { return CallIdentifier.ToString() + ": "; }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Order matters. Defaults are reset first so that ParseAttributes can override them. The
        /// consistency check runs only after every attribute is merged. The identifier is drawn
        /// last, once the object is fully set up.
        /// </summary>
        void initialize(ISignalConnector sender, ISignalConnector receiver,
                NestedHandleObject nestedHandleObject, Attribute[] attributes,
                    HostSignal dtmStateMachineSignal, object[] destinationMethodParameters)
        {
            // HostSignal's comparison decides validity. Anything not greater than None is rejected
            // as a contract violation.
            DbC.Require(this, dtmStateMachineSignal > HostSignal.None,
                "Invalid state machine signal.");


            // default call attributes
            _Sender = sender;
            _Receiver = receiver;
            _NestedHandleObject = nestedHandleObject;
            _DTMStateMachineSignal = dtmStateMachineSignal;

            // Consumers of a freshly built call can read the parameter array's Length without a
            // null check.
            if (destinationMethodParameters == null)
            {
                _DestinationMethodParameters = new object[0];
            }
            else
            {
                _DestinationMethodParameters = destinationMethodParameters;
            }

            _ThreadMode = ThreadModes.Default;
            _CallAttributes = CallAttributes.None;
            _AsynchronousCallType = AsynchronousCallType.AsynchronousRequest;
            // An empty array means no nested call is permitted: the loop in
            // IsNestedExecutionAllowed finds no match.
            _AllowedNestedCalls = new HostSignal[0];

            // A null attribute array leaves every default in place.
            ParseAttributes(attributes);

            // Check correct call declaration
            CheckCallDeclaration();

            _Exception = null;

            InitializeCallIdentifier();
        }

        /// <summary>
        /// Outgoing call created out of Nested Execution (sender and receiver are both FDTHostCommDtm)
        /// </summary>
        /// <param name="dtmStateMachineSignal">
        /// State machine signal. Shall be the signal of state machine which request shall handle
        /// on the other side.
        /// </param>
        /// <param name="attributes">
        /// Call attributes.
        /// Obligatory is FDTOutgoing! Used to define the call as nested one.
        /// </param>
        /// <param name="destinationMethodParameters">
        /// Method parameters which will be forwarded to the destination DTM
        /// </param>
        public CallRuntimeInformation(NestedHandleObject nestedHandleObject, Attribute[] attributes,
            HostSignal dtmStateMachineSignal, object[] destinationMethodParameters)
        {
            // Receiver is always null on this path. Both connectors must be supplied later through
            // copying or response creation.
            initialize(null, null, nestedHandleObject, attributes, dtmStateMachineSignal, destinationMethodParameters);
        }

        /// <summary>
        /// Outgoing call created out of Nested Execution (sender is FDTHostCommDtm)
        /// </summary>
        /// <param name="dtmStateMachineSignal">
        /// State machine signal. Shall be the signal of state machine which request shall handle
        /// on the other side.
        /// </param>
        /// <param name="attributes">
        /// Call attributes.
        /// Obligatory is FDTOutgoing! Used to define the call as nested one.
        /// </param>
        /// <param name="destinationMethodParameters">
        /// Method parameters which will be forwarded to the destination DTM
        /// </param>
        public CallRuntimeInformation(ISignalConnector sender, NestedHandleObject nestedHandleObject, Attribute[] attributes,
            HostSignal dtmStateMachineSignal, object[] destinationMethodParameters)
        {
            // Only the sender is known here. The receiver is left null.
            initialize(sender, null, nestedHandleObject, attributes, dtmStateMachineSignal, destinationMethodParameters);
        }

        public CallRuntimeInformation(Attribute[] attributes,
            HostSignal dtmStateMachineSignal, object[] destinationMethodParameters)
        {
            // No connectors and no nested handle. The attributes alone define direction and mode.
            initialize(null, null, null, attributes, dtmStateMachineSignal, destinationMethodParameters);
        }

        /// <summary>
        /// Outgoing call created out of Nested Execution (sender and receiver are both FDTHostCommDtm)
        /// </summary>
        /// <param name="dtmStateMachineSignal">
        /// State machine signal. Shall be the signal of state machine which request shall handle
        /// on the other side.
        /// </param>
        /// <param name="destinationMethodParameters">
        /// Method parameters which will be forwarded to the destination DTM
        /// </param>
        public CallRuntimeInformation(HostSignal dtmStateMachineSignal, object[] destinationMethodParameters)
        {
            // With no attributes, no mode bits are set, so CheckCallDeclaration asserts nothing.
            // Every Is* query returns false.
            initialize(null, null, null, null, dtmStateMachineSignal, destinationMethodParameters);
        }

        /// <summary>
        /// Internal overload that records only the originating connector. Like the previous
        /// constructor, it carries no attributes.
        /// </summary>
        internal CallRuntimeInformation(ISignalConnector sender, HostSignal dtmStateMachineSignal, object[] destinationMethodParameters)
        {
            initialize(sender, null, null, null, dtmStateMachineSignal, destinationMethodParameters);
        }

        /// <summary>
        /// Parameters become an empty array because null is passed to initialize.
        /// </summary>
        public CallRuntimeInformation(HostSignal dtmStateMachineSignal)
        {
            initialize(null, null, null, null, dtmStateMachineSignal, null);
        }

        /// <summary>
        /// Copies the source call under a new signal, without going through initialize. So neither
        /// the signal check nor the attribute checks run. The parameter and allowed-call arrays are
        /// shared by reference with the source.
        /// </summary>
        public CallRuntimeInformation(HostSignal dtmStateMachineSignal, CallRuntimeInformation sourceCall)
        {

            _Sender = sourceCall._Sender;
            _Receiver = sourceCall._Receiver;
            _DTMStateMachineSignal = dtmStateMachineSignal;
            _DestinationMethodParameters = sourceCall.DestinationMethodParameters;
            _AllowedNestedCalls = sourceCall._AllowedNestedCalls;
            _AsynchronousCallType = sourceCall._AsynchronousCallType;
            _ThreadMode = sourceCall._ThreadMode;
            _CallAttributes = sourceCall._CallAttributes;
            _DefaultResult = sourceCall._DefaultResult;
            _NestedHandleObject = sourceCall.NestedHandle;
            _ExecutionMode = sourceCall._ExecutionMode;

            _CallMode = sourceCall._CallMode;
            _Exception = sourceCall._Exception;
            // Even a copy gets its own identifier, so log lines can tell it from the source.
            InitializeCallIdentifier();
        }

        /// <summary>
        /// Creates a request in which the sender of the request is set to the given
        /// sender
        /// </summary>
        /// <param name="sender">Sender signal which shall explain the origin of the request</param>
        /// <param name="sourceCall">Call which includes the rest of the parameters.</param>
        public CallRuntimeInformation(ISignalConnector sender, CallRuntimeInformation sourceCall)
        {
            _Sender = sender;
            _Receiver = sourceCall._Receiver;
            _DTMStateMachineSignal = sourceCall.DTMStateMachineSignal;
            _DestinationMethodParameters = sourceCall.DestinationMethodParameters;
            _AllowedNestedCalls = sourceCall._AllowedNestedCalls;
            _AsynchronousCallType = sourceCall._AsynchronousCallType;
            _ThreadMode = sourceCall._ThreadMode;
            _CallAttributes = sourceCall._CallAttributes;
            _DefaultResult = sourceCall._DefaultResult;
            _NestedHandleObject = sourceCall.NestedHandle;
            _ExecutionMode = sourceCall._ExecutionMode;
            _CallMode = sourceCall._CallMode;
            _Exception = sourceCall._Exception;
            InitializeCallIdentifier();
        }

        /// <summary>
        /// Full copy used by PrivateCreateResponse before it overwrites the signal, parameters,
        /// exception and direction.
        /// </summary>
        protected CallRuntimeInformation(CallRuntimeInformation sourceCall)
        {
            _Sender = sourceCall._Sender;
            _Receiver = sourceCall._Receiver;
            _DTMStateMachineSignal = sourceCall.DTMStateMachineSignal;
            _DestinationMethodParameters = sourceCall.DestinationMethodParameters;
            _AllowedNestedCalls = sourceCall.AllowedNestedCalls;
            _AsynchronousCallType = sourceCall._AsynchronousCallType;
            _ThreadMode = sourceCall._ThreadMode;
            _CallAttributes = sourceCall._CallAttributes;
            _DefaultResult = sourceCall._DefaultResult;
            _NestedHandleObject = sourceCall.NestedHandle;
            _ExecutionMode = sourceCall._ExecutionMode;
            _CallMode = sourceCall._CallMode;
            _Exception = sourceCall._Exception;
            InitializeCallIdentifier();
        }

        /// <summary>
        /// Builds a multi-line dump of every field for diagnostics. Null members print as
        /// &lt;null&gt;.
        /// </summary>
        public override string ToString()
        {
            string ret;

            // Member ToString calls could throw. On failure, the exception text is returned
            // instead, so logging never propagates an error.
            try
            {
                string EOL = Environment.NewLine;
                string NULL = "<null>";

                // Allowed nested calls are shown only as a count. A successful exception object
                // prints as <SUCCESS> instead of its full text.
                ret =
                    "CallRuntimeInformation(" + EOL +
                    "\tHostSignal:            \t" + this._DTMStateMachineSignal.ToString() + EOL +
                    "\tCallAttributes:        \t" + this._CallAttributes.ToString() + EOL +
                    "\tAsynchronousCallType:  \t" + this._AsynchronousCallType.ToString() + EOL +
                    "\tThreadMode:            \t" + this._ThreadMode.ToString() + EOL +
                    "\tDefaultResult:         \t" + ((this._DefaultResult != null) ? this._DefaultResult.ToString() : NULL) + EOL +
                    "\tAllowedNestedCalls:    \t" + ((this._AllowedNestedCalls != null) ? this._AllowedNestedCalls.Length.ToString() + " entries" : NULL) + EOL +
                    "\tNestedHandleObject:    \t" + ((this._NestedHandleObject != null) ? this._NestedHandleObject.ToString() : NULL) + EOL +
                    "\tDestinationMethodPars: \t" + argsToString(this._DestinationMethodParameters) + EOL +
                    "\tException:             \t" + ((this._Exception != null) ? (this._Exception.IsSuccess() ? "<SUCCESS>" : this._Exception.ToString()) : NULL) + EOL +
                    "\tSender:                \t" + ((this._Sender != null) ? this._Sender.ToString() : NULL) + EOL +
                    "\tReceiver:              \t" + ((this._Receiver != null) ? this._Receiver.ToString() : NULL) + EOL +
                    "\tExecutionMode:         \t" + this._ExecutionMode.ToString() + EOL +
                    "\tCallMode:              \t" + this._CallMode.ToString() + EOL +

                    ")"; ;
            }
            catch (Exception e)
            {
                ret = e.ToString();
            }

            return ret;
        }

        /// <summary>
        /// Entry point for the recursive formatter, so that one StringBuilder collects the whole
        /// nested structure.
        /// </summary>
        private string argsToString(Object args)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            argsToStringBuilder(args, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Recursive function, which analyses the argsToString type and integrates it into the builder.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="sb"></param>
        private void argsToStringBuilder(Object args, System.Text.StringBuilder sb)
        {
            if (args == null)
            {
                sb.Append("<null>");
                return;
            }
            // Checked before the string case, so arrays of strings recurse and their elements are
            // quoted individually.
            if (args.GetType().IsArray)
            {
                Array arr = args as Array;
                string delimiter = "";
                sb.Append("{");
                // The index restarts at 0 for each nested array, so labels show the position
                // within the innermost array only.
                int i = 0;

                foreach (Object obj in arr)
                {
                    //as we do not know which index this parameter is located in the original array, we add the new index by bulding a new string
                    sb.AppendFormat("args[{0}]", i);
                    i++;
                    sb.Append(delimiter);
                    delimiter = ", ";


                    argsToStringBuilder(obj, sb);
                }
                sb.Append("}");
                return;
            }

            ///
            /// String objects should be enquoted.
            /// 
            if (args.GetType() == typeof(string))
            {
                sb.Append("\"");
                sb.Append(args.ToString());
                sb.Append("\"");
                return;
            }

            ///
            /// As long as no specific convert function is implemented we only call the regular ToString method - fall back
            /// 
            sb.Append(args.ToString());
        }
        #endregion

        #region Operations

        /// <summary>
        /// Masks out one bit. Convert.ToBoolean of the masked enum value is true exactly when that
        /// bit is set. The same pattern serves all the queries below.
        /// </summary>
        public bool IsAsynchronous()
        {
            return Convert.ToBoolean(_CallAttributes & CallAttributes.Asynchronous);
        }

        public bool IsSynchronous()
        {
            return Convert.ToBoolean(_CallAttributes & CallAttributes.Synchronous);
        }

        public bool IsNestedSynchronous()
        {
            return Convert.ToBoolean(_CallAttributes & CallAttributes.NestedSynchronous);
        }

        public bool IsInternalIncoming()
        {
            return Convert.ToBoolean(_CallAttributes & CallAttributes.InternalIncoming);
        }

        public bool IsInternalOutgoing()
        {
            return Convert.ToBoolean(_CallAttributes & CallAttributes.InternalOutgoing);
        }

        public bool IsFDTIncoming()
        {
            return Convert.ToBoolean(_CallAttributes & CallAttributes.FDTIncoming);
        }

        public bool IsFDTOutgoing()
        {
            return Convert.ToBoolean(_CallAttributes & CallAttributes.FDTOutgoing);
        }

        public bool IsReturnValueRequired()
        {
            return Convert.ToBoolean(_CallAttributes & CallAttributes.ReturnValueRequired);
        }

        /// <summary>
        /// True only for a non-null default. A DefaultReturnValueAttribute holding null does not
        /// count.
        /// </summary>
        public bool IsDefaultExecutionResultExists()
        {
            return (_DefaultResult != null);
        }

        /// <summary>
        /// Also allowed on outgoing calls, which may lack the Asynchronous bit. In that case the
        /// type is whatever an AsynchronousAttribute set, or AsynchronousRequest.
        /// </summary>
        public AsynchronousCallType GetAsynchronousCallType()
        {
            DbC.Assert(this, IsAsynchronous() || IsFDTOutgoing() || IsInternalOutgoing(),
                "The call makes sense only for asynchronous functions");

            return _AsynchronousCallType;
        }

        /// <summary>The thread a call runs on (read by the host's filters).</summary>
        public ThreadModes ThreadMode
        {
            get { return _ThreadMode; }
        }

        /// <summary>How an incoming call is executed (read by the host's filters).</summary>
        public ExecutionModes ExecutionMode
        {
            get { return _ExecutionMode; }
        }

        /// <summary>
        /// Same guard as GetAsynchronousCallType. Returns the same value as the ThreadMode
        /// property, but asserts the call kind first.
        /// </summary>
        public ThreadModes GetAsynchronousExecutionMode()
        {
            DbC.Assert(this, IsAsynchronous() || IsFDTOutgoing() || IsInternalOutgoing(),
                "The call makes sense only for asynchronous functions");

            return _ThreadMode;
        }

        /// <summary>
        /// Returns true only when this call is nested synchronous, this call is FDT-incoming or
        /// internal-incoming, the nested call is synchronous or asynchronous, and the nested
        /// request's Parent is in _AllowedNestedCalls. For example, with allowed list [P], a nested
        /// request whose Parent is P is accepted. An empty list always yields false.
        /// </summary>
        public bool IsNestedExecutionAllowed(CallRuntimeInformation nestedCall)
        {
            bool ret = false;

            // Nested execution is allowed from host to host
            if (this.IsNestedSynchronous())
            {
                if (this.IsFDTIncoming() || this.IsInternalIncoming())
                {
                    if (nestedCall.IsSynchronous() || nestedCall.IsAsynchronous())
                    {
                        foreach (HostSignal signal in _AllowedNestedCalls)
                        {
                            // Requires the nested call's signal to be a RequestSignal, since the
                            // allowed list is matched against request parents.
                            RequestSignal request = (RequestSignal)nestedCall.DTMStateMachineSignal;
                            if (signal == request.Parent)
                            {
                                ret = true;
                                break;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// The response has a null sender. Its receiver is this call's sender.
        /// </summary>
        public CallRuntimeInformation CreateResponse(BrinoLinException exception, params object[] destinationParams)
        {
            return PrivateCreateResponse(null, exception, destinationParams);
        }

        /// <summary>
        /// Response with no exception, so the new call reports IsSuccess.
        /// </summary>
        public CallRuntimeInformation CreateResponse(params object[] destinationParams)
        {
            return PrivateCreateResponse(null, null, destinationParams);
        }

        #endregion

        /// <summary>
        /// Replaces the signal after construction, without the greater-than-None check that
        /// initialize performs.
        /// </summary>
        public void SetSignal(HostSignal signal)
        {
            DbC.RequireParameterNotNull(this, signal);

            _DTMStateMachineSignal = signal;
        }

        /// <summary>
        /// Wraps a single async result as the only parameter, for consumers that expect an object
        /// array.
        /// </summary>
        public void SetParams(AsyncResult args)
        {
            _DestinationMethodParameters = new object[] { args };
        }

        /// <summary>
        /// Stores the array as given; unlike initialize, null is not replaced.
        /// </summary>
        public void SetParams(object[] args)
        {
            _DestinationMethodParameters = args;
        }

        /// <summary>
        /// A missing exception and one that reports success are treated alike.
        /// </summary>
        public bool IsSuccess()
        {
            return ((_Exception == null) || (_Exception.IsSuccess()));
        }

        public BrinoLinException Exception
        {
            get { return _Exception; }
            set { _Exception = value; }
        }

        /// <summary>
        /// Drawn from one static factory shared by every instance. Identifiers are unique per
        /// factory, not per call chain.
        /// </summary>
        private void InitializeCallIdentifier()
        {
            _CallIdentifier = _CallIdentifierFactory.Create();
        }

        /// <summary>
        /// Call request/response identifier.
        /// </summary>
        private static RequestIdentifierFactory _CallIdentifierFactory = new RequestIdentifierFactory();

        /// <summary>
        /// Each attribute is tested against every type with separate if statements, not else-if.
        /// Flags are OR'd, so duplicates are harmless. Scalar fields such as thread mode, async
        /// type, allowed calls and default result keep the value from the last matching attribute.
        /// </summary>
        private void ParseAttributes(Attribute[] attributes)
        {
            if (attributes != null)
            {
                foreach (Attribute attribute in attributes)
                {
                    if (attribute is AsynchronousAttribute)
                    {
                        AsynchronousAttribute asynch = attribute as AsynchronousAttribute;

                        _CallAttributes |= CallAttributes.Asynchronous;
                        _AsynchronousCallType = asynch.AsynchronousCallType;
                        _ThreadMode = asynch.ThreadMode;
                        _CallMode |= CallModes.Asynchronous;
                    }
                    if (attribute is SynchronousAttribute)
                    {
                        _CallAttributes |= CallAttributes.Synchronous;
                        _CallMode |= CallModes.Synchronous;
                        SynchronousAttribute sync = attribute as SynchronousAttribute;
                        _ThreadMode = sync.ThreadMode;
                    }
                    if (attribute is NestedSynchronousAttribute)
                    {
                        _CallAttributes |= CallAttributes.NestedSynchronous;
                        NestedSynchronousAttribute nested = attribute as NestedSynchronousAttribute;
                        _AllowedNestedCalls = nested.AllowedNestedCalls;
                        _CallMode |= CallModes.NestedSynchronous;
                    }
                    if (attribute is InternalIncomingAttribute)
                    {
                        _CallAttributes |= CallAttributes.InternalIncoming;
                    }
                    if (attribute is InternalOutgoingAttribute)
                    {
                        _CallAttributes |= CallAttributes.InternalOutgoing;
                    }
                    if (attribute is FDTIncomingAttribute)
                    {
                        _CallAttributes |= CallAttributes.FDTIncoming;
                    }
                    if (attribute is FDTOutgoingAttribute)
                    {
                        _CallAttributes |= CallAttributes.FDTOutgoing;
                    }
                    if (attribute is DefaultReturnValueAttribute)
                    {
                        DefaultReturnValueAttribute defaultRet = attribute as DefaultReturnValueAttribute;
                        _DefaultResult = defaultRet.Value;
                    }
                    if (attribute is ReturnValueRequiredAttribute)
                    {
                        _CallAttributes |= CallAttributes.ReturnValueRequired;
                        _CallMode |= CallModes.ReturnValueRequired;
                    }
                }
            }
        }

        /// <summary>
        /// Enforces three rules. Each of the synchronous, asynchronous and nested modes must appear
        /// alone, sync and async calls need some direction bit, and nested calls need an incoming
        /// direction. For example, Synchronous with FDTOutgoing passes, while NestedSynchronous
        /// with FDTOutgoing fails the last assertion. Calls with no mode bit skip all checks.
        /// </summary>
        private void CheckCallDeclaration()
        {
            bool bAssert;

            if (this.IsAsynchronous())
            {
                bAssert = !this.IsSynchronous() && !this.IsNestedSynchronous();
                DbC.Assert(this, bAssert, _DTMStateMachineSignal + ": Invalid attributes combination found!");

                bAssert = this.IsFDTIncoming() || this.IsFDTOutgoing() || this.IsInternalIncoming() || this.IsInternalOutgoing();
                DbC.Assert(this, bAssert, _DTMStateMachineSignal + ": FDTOutgoing or FDTIncoming or Internal attribute is missed!");
            }

            if (this.IsSynchronous())
            {
                bAssert = !this.IsAsynchronous() && !this.IsNestedSynchronous();
                DbC.Assert(this, bAssert, _DTMStateMachineSignal + ": Invalid attributes combination found!");

                bAssert = this.IsFDTIncoming() || this.IsFDTOutgoing() || this.IsInternalIncoming() || this.IsInternalOutgoing();
                DbC.Assert(this, bAssert, _DTMStateMachineSignal + ": FDTOutgoing or FDTIncoming or Internal attribute is missed!");
            }

            if (this.IsNestedSynchronous())
            {
                bAssert = !this.IsSynchronous() && !this.IsAsynchronous();
                DbC.Assert(this, bAssert, _DTMStateMachineSignal + ": Invalid attributes combination found!");

                bAssert = this.IsFDTIncoming() || this.IsInternalIncoming();
                DbC.Assert(this, bAssert, _DTMStateMachineSignal + ": Outgoing or FDTIncoming attribute is missed!");
            }


        }

        private CallRuntimeInformation PrivateCreateResponse(
            ISignalConnector sender, BrinoLinException exception, params object[] destinationParams)
        {
            // A response can only be derived from a request, because the response signal is looked
            // up through the request's Parent.
            if (!(_DTMStateMachineSignal is RequestSignal))
            {
                string actual = _DTMStateMachineSignal != null ? _DTMStateMachineSignal.ToString() : "NULL";

                DbC.Fail(this,
                    String.Format("Wrong signal type, request expected. " +
                    "Expected {0}, real {1}", typeof(RequestSignal), actual));
            }

            // Create overknown response
            CallRuntimeInformation ret = new CallRuntimeInformation(this);
            // Get the appropriate type starting from request
            ResponseSignal signal = (_DTMStateMachineSignal as RequestSignal).Parent.Response;

            // The response signal is the counterpart of the request signal, reached through the
            // shared Parent.
            ret._DTMStateMachineSignal = signal;
            // The parameters are replaced outright. With the params keyword and no arguments, this
            // is an empty array.
            ret._DestinationMethodParameters = destinationParams;
            ret._Exception = exception;

            // Exchange direction of the call
            ret._Receiver = _Sender;
            // The new sender is whatever the caller passes. Both public CreateResponse overloads
            // pass null.
            ret._Sender = sender;

            return ret;
        }

        #region ISyncCallContainer Members
        /// <summary>
        /// Explicit implementation for the execution engine. Returns the same value as the public
        /// ExecutionMode property.
        /// </summary>
        ExecutionModes ISyncCallContainer.ExecutionMode
        {
            get { return _ExecutionMode; }
        }

        /// <summary>
        /// Only CallRuntimeInformation instances can be checked. Any other container is refused.
        /// </summary>
        bool ISyncCallContainer.IsNestedExecutionAllowed(ICallContainer nestedCall)
        {
            bool ret = false;

            if (nestedCall is CallRuntimeInformation)
            {
                ret = this.IsNestedExecutionAllowed((CallRuntimeInformation)nestedCall);
            }

            return ret;
        }
        #endregion

        #region IAsyncCallContainer Members
        /// <summary>
        /// Produces a success response with the given parameters, typed as the interface for the
        /// async engine.
        /// </summary>
        IAsyncCallContainer IAsyncCallContainer.CreateResponse(params object[] responseParameters)
        {
            return this.CreateResponse(responseParameters);
        }

        ThreadModes IAsyncCallContainer.ThreadMode
        {
            get { return _ThreadMode; }
        }

        /// <summary>
        /// The async engine reads the same parameter array that DestinationMethodParameters
        /// exposes.
        /// </summary>
        object[] IAsyncCallContainer.AsyncCallParameter
        {
            get { return _DestinationMethodParameters; }
        }
        #endregion

        #region ICallContainer Members
        /// <summary>
        /// Same value as DefaultExecutionResult. Null means no default.
        /// </summary>
        object ICallContainer.DefaultVaule
        {
            get { return _DefaultResult; }
        }

        /// <summary>
        /// Built in ParseAttributes alongside _CallAttributes. Direction bits have no counterpart
        /// here.
        /// </summary>
        CallModes ICallContainer.CallMode
        {
            get { return _CallMode; }
        }

        #endregion

        /// <summary>
        /// Unique per instance. A response and its request have different values.
        /// </summary>
        public int CallIdentifier
        {
            get { return _CallIdentifier; }
        }

        /// <summary>
        /// Combines the signal text with the identifier in parentheses, for example "&lt;signal&gt;
        /// (42)".
        /// </summary>
        public string FormattedCallInformation
        {
            get { return _DTMStateMachineSignal.ToString() + " (" + this.CallIdentifier.ToString() + ")"; }
        }


        /// <summary>
        /// A request signal on calls and a response signal on responses. Derived responses depend
        /// on this being a RequestSignal.
        /// </summary>
        public HostSignal DTMStateMachineSignal
        {
            get { return _DTMStateMachineSignal; }
        }
    }

	#endregion
}
