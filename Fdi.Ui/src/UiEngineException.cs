using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Fdi.Ui
{
	/// <summary>
	/// Represents all exceptions that comes from the UIEngine DLL.
	/// </summary>
	[Serializable]
	public class UiEngineException : Exception
	{
		/// <summary>
		/// Deserialized instances get the code back from the serialization constructor.
		/// </summary>
		private readonly UiEngineErrorCode _errorCode;

		/// <summary>
		/// Use the constructor to create an instance of this class.
		/// </summary>
		/// <param name="errorCode">
		/// Indicates the nature of UiEngine exception that has occured. Must not be null.
		/// </param>
		public UiEngineException(UiEngineErrorCode errorCode)
			: this(errorCode, null)
		{
		}

		/// <summary>
		/// Use this constructor to create an instance of this class.
		/// </summary>
		/// <param name="errorCode">
		/// Indicates the nature of UiEngine exception that has occured. Must not be null.
		/// </param>
		/// <param name="inner">
		/// An exception that caused this exception.
		/// </param>
		public UiEngineException(UiEngineErrorCode errorCode, Exception inner)
			: base(errorCode.ToString(), inner)
		{
			// The message is the text from UiEngineErrorCode.ToString, fixed at construction.
			_errorCode = errorCode;
		}

		/// <summary>
		/// This constructor is reserved for deserialization purpose. 
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected UiEngineException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_errorCode = new UiEngineErrorCode(info.GetInt32("ErrorCode"));
		}

		/// <summary>
		/// Stores the error code along with the base exception data.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("ErrorCode", (int)_errorCode);
		}

		/// <summary>
		/// Returns one of the error codes defined by UiEngineErrorCode
		/// </summary>
		public UiEngineErrorCode ErrorCode
		{
			get { return _errorCode; }
		}
	}

	/// <summary>
	/// This structure defines error codes for all exceptions that comes from the UIEngine dll.
	/// </summary>
	public struct UiEngineErrorCode
	{
		/// <summary>
		/// A caller attempted to call a function on a doomed Uid Renderer.
		/// </summary>
		public const int UidRendererDoomed = 1;

		/// <summary>
		/// The device description contains an invalid plugin identifier.
		/// </summary>
		public const int InvalidPluginIdentifier = 2;

		/// <summary>
		/// UIP Host could not properly respond to a GetUipStartupInfo Call.
		/// </summary>
		public const int GetUipStartupInfoFailed = 3;

		/// <summary>
		/// UIP Assemby DLL cannot be loaded at Uid Renderer site.
		/// </summary>
		public const int FailedToLoadUipAssembly = 4;

		/// <summary>
		/// UIP object is not found in specified UIP assembly
		/// </summary>
		public const int UipObjectNotFoundInAssembly = 5;

		/// <summary>
		/// UIP object could not be properly created from UIP assembly.
		/// </summary>
		public const int FailedToCreateUipObject = 6;

		/// <summary>
		/// UIP object could not be properly initialized.
		/// </summary>
		public const int FailedToInitializeUipObject = 7;

		/// <summary>
		/// UIP could not display itself.
		/// </summary>
		public const int FailedToShowUip = 8;

		/// <summary>
		/// Unhandled exception was thrown while closing UIP
		/// </summary>
		public const int UnhandledExceptionWhileClosingModalUip = 9;

		/// <summary>
		/// Caller tried to open UIP twice before the previous instance was closed
		/// </summary>
		public const int CannotOpenUipBeforePreviousInstanceIsClosed = 10;

		/// <summary>
		/// Codes 11 to 75 follow; each needs a matching case in ToString, otherwise it reports
		/// "Unknown error code".
		/// </summary>
		public const int CannotOpenModalUipIfSameUipIsAlreadyOpen = 11;

		public const int FailedToSubscribeForLayouts = 12;

		public const int InvalidSubscribeResults = 13;

		public const int FailedUnsubscribeForLayouts = 14;

		public const int InvalidUnubscribeResults = 15;

		public const int InvalidNodePath = 16;

		public const int FailedToSubscribeForParameters = 17;

		public const int FailedToUnsubscribeForParameters = 18;

		public const int FailedToWriteValuesToServer = 19;

		public const int FailedToCancelWrite = 20;

		public const int InvalidWriteResults = 21;

		public const int InvalidSubscriptionIdReceived = 22;

		public const int FailedToCreateSubscriptionChannel = 23;

		public const int InvalidLayoutInformation = 24;

		public const int ActionExecutionFailed = 25;

		public const int ActionCancellationRequested = 26;

		public const int PendingActionWindowAlreadyClosed = 27;

		public const int PendingActionWindowInInvalidState = 28;

		public const int InvalidActionRequest = 29;

		public const int PreEditActionFailed = 30;

		public const int PostEditActionFailed = 31;

		public const int FailedToWriteParameterToEditContext = 32;

		public const int FailedToDeleteSubscriptionChannel = 33;

		public const int ActionExecutionFailedDueToInnerActionFailure = 34;

		public const int AbortingPendingAction = 35;

		public const int FailedToCloseUip = 36;

		public const int UipRefusesToClose = 37;

		public const int RefuseToAbortActionExecution = 38;

		public const int FailedToCreateRootMenuView = 39;

		public const int FailedToHostUipService = 40;

		public const int FailedToLaunchUipHostProcess = 41;

		public const int UipHostProcessStartupTimeout = 42;

		public const int UipInUnexpectedStateException = 43;

		public const int UipDoomed = 44;

		public const int UipOpeningAborted = 45;

		public const int UipServiceCallbackOperationInvocationNotAllowed = 46;

		public const int UipHostProcessCrashed = 47;

		public const int FailedToCreateUipHostWindow = 48;

		public const int UnknownUipServiceError = 49;

		public const int UipHtmlFilePathIsEmptyOrNotSpecified = 50;

		public const int ActionRequestMissing = 51;

		public const int ApplicationFatal = 52;

		public const int AssemblyNotFoundOrSignatureVerificationFailed = 53;

		public const int CannotCreateProtocolInstance = 54;

		public const int CreateLayoutSubscriptionFailed = 55;

		public const int ErrorPendingActionWindowNotClosed = 56;

		public const int FunctionManagerInternalError = 57;

		public const int InitializationFailed = 58;

		public const int InitiateWriteFailed = 59;

		public const int InteractionError = 60;

		public const int InvalidActionResponse = 61;

		public const int MenuOrMethodLaunchFailed = 62;

		public const int NestedActionExecutionInProgress = 63;

		public const int NullSubscriptionIdReceivedFromSessionManager = 64;

		public const int SynchronizationError = 65;

		public const int UidInitializationFailed = 66;

		public const int UidInitializationPartiallyFailed = 67;

		public const int UipClosed = 68;

		public const int UipClosingDenied = 69;

		public const int UipClosingError = 70;

		public const int UipDeactivated = 71;

		public const int UipError = 72;

		public const int UipHostingError = 73;

		public const int UipOpeningError = 74;

		public const int UnexpectedFatalError = 75;

		// Other names of the codes above.
		public const int UipInUnexpectedState = UipInUnexpectedStateException;
		public const int CreateUipHostWindowFailure = FailedToCreateUipHostWindow;
		public const int UipServiceHostingError = FailedToHostUipService;
		public const int FailedToCreateSubscription = FailedToCreateSubscriptionChannel;
		public const int InvalidSubscriptionIdReceivedFromServer = InvalidSubscriptionIdReceived;
		public const int ErrorPendingActionWindowClosed = PendingActionWindowAlreadyClosed;
		public const int ErrorPendingActionWindowUnknown = PendingActionWindowInInvalidState;
		public const int UipHostProcessInitializeTimeout = UipHostProcessStartupTimeout;


		/// <summary>
		/// Exclusive upper bound for valid codes; it must be one above the last public constant
		/// when a code is added.
		/// </summary>
		private const int NextErrorCode = 76;


		/// <summary>
		/// A default-constructed struct holds 0, which has no named constant and passes the range
		/// check.
		/// </summary>
		private readonly int _errorCode;

		/// <summary>
		/// Use the constructor to create an instance of this structure.
		/// </summary>
		/// <param name="errorCode">
		/// Must be a valid error code defined by this structure.
		/// </param>
		public UiEngineErrorCode(int errorCode)
		{
			// Accepted range is 0 to NextErrorCode - 1, so 0 is accepted although no constant names it.
			if (errorCode < 0 || errorCode >= NextErrorCode)
				throw new System.ArgumentException("Illegal UIEngine error code " + errorCode.ToString());

			_errorCode = errorCode;
		}

		/// <summary>
		/// An error code can be implicitly converted from an integer value.
		/// </summary>
		/// <param name="errorCode"></param>
		/// <returns></returns>
		public static implicit operator UiEngineErrorCode(int errorCode)
		{
			// Every int literal compared or assigned as an error code runs the range check, so
			// out-of-range values throw ArgumentException.
			return new UiEngineErrorCode(errorCode);
		}

		/// <summary>
		/// An error code converts to its integer value, so a switch over an error code can use
		/// the constants of this structure as case labels.
		/// </summary>
		public static implicit operator int(UiEngineErrorCode errorCode)
		{
			return errorCode._errorCode;
		}

		/// <summary>
		/// Considered equal if the error codes are the same.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public static bool operator ==(UiEngineErrorCode x, int y)
		{
			// Only the struct-on-the-left comparison with int is defined; comparing two structs
			// with == converts the right-hand side through the implicit operator.
			return x._errorCode == y;
		}

		/// <summary>
		/// Considered unequal if the error codes are different.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public static bool operator !=(UiEngineErrorCode x, int y)
		{
			return !(x._errorCode == y);
		}

		/// <summary>
		/// Considered equal if the error codes are the same.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool Equals(UiEngineErrorCode other)
		{
			return _errorCode == other._errorCode;
		}

		/// <summary>
		/// Considered equal if the error codes are the same.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// Boxed values of any other type, including a plain int, compare as unequal.
			UiEngineErrorCode? other = obj as UiEngineErrorCode?;
			if (!other.HasValue)
				return false;

			return Equals(other.Value);
		}

		/// <summary>
		/// Returns the error code.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// The code is its own hash, so equal codes always hash alike.
			return _errorCode;
		}

		/// <summary>
		/// Returns a meaningful description for the error code.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Codes 10 and 11 appear in reverse order here; only the case values matter.
			switch (_errorCode)
			{
				case UidRendererDoomed:
					return "Uid Renderer is in doomed state - all further calls to it will cause this exception";

				case InvalidPluginIdentifier:
					return "The device description contains an invalid plugin identifier.";

				case GetUipStartupInfoFailed:
					return "Host failed to deliver UipStartupInfo";

				case FailedToLoadUipAssembly:
					return "Failed to load UipAssembly";

				case UipObjectNotFoundInAssembly:
					return "Uip object not found in assembly";

				case FailedToCreateUipObject:
					return "Failed to create UIP object";

				case FailedToInitializeUipObject:
					return "Failed to initialize UIP object";

				case FailedToShowUip:
					return "Failed to show UIP";

				case UnhandledExceptionWhileClosingModalUip:
					return "Unhandled exception while closing modal UIP";

				case CannotOpenModalUipIfSameUipIsAlreadyOpen:
					return "Cannot open modal UIP if same UIP is already opened";

				case CannotOpenUipBeforePreviousInstanceIsClosed:
					return "Cannot open UIP before previous instance is closed";

				case FailedToCreateSubscriptionChannel:
					return "Failed to create subscription channel";

				case InvalidSubscriptionIdReceived:
					return "Invalid subscription id received";

				case FailedToSubscribeForLayouts:
					return "Failed to subscribe for layout updates";

				case InvalidSubscribeResults:
					return "Invalid subscribe results received";

				case FailedUnsubscribeForLayouts:
					return "Failed to unsubscribe for layout updates";

				case InvalidUnubscribeResults:
					return "Invalid unsubscribe results received";

				case InvalidNodePath:
					return "Invalid nodepath identified";

				case FailedToSubscribeForParameters:
					return "Failed to subscribe for data updates";

				case FailedToUnsubscribeForParameters:
					return "Failed to unsubscribe for data updates";

				case FailedToWriteValuesToServer:
					return "Failed to write values to server";

				case FailedToCancelWrite:
					return "Failed to cancel the write operation";

				case InvalidWriteResults:
					return "Invalid write results received";

				case InvalidLayoutInformation:
					return "Invalid layout information received";

				case ActionExecutionFailed:
					return "Failed to execute action";

				case ActionCancellationRequested:
					return "The action has been cancelled or cancellation is in progress";

				case PendingActionWindowAlreadyClosed:
					return "The pending action window has already been closed.";

				case PendingActionWindowInInvalidState:
					return "The pending action window in in an invalid state.";

				case InvalidActionRequest:
					return "An invalid action request was made to the pending action window.";

				case PreEditActionFailed:
					return "The invocatoin of a pre-edit action failed.";

				case PostEditActionFailed:
					return "The invocatoin of a post-edit action failed.";

				case FailedToWriteParameterToEditContext:
					return "Failed to write parameter to edit context";

				case FailedToDeleteSubscriptionChannel:
					return "Failed to delete subscription channel.";

				case ActionExecutionFailedDueToInnerActionFailure:
					return "Action execution failed due to inner action exeuction failure.";

				case AbortingPendingAction:
					return "Action exection is aborting.";

				case FailedToCloseUip:
					return "Failed to close uip properly.";

				case UipRefusesToClose:
					return "Uip refuses to close";

				case RefuseToAbortActionExecution:
					return "Action execution engine refuse to abort action.";

				case FailedToCreateRootMenuView:
					return "Failed to create root menu view.";

				case FailedToHostUipService:
					return "Failed to host UIP Manager service.";

				case FailedToLaunchUipHostProcess:
					return "Failed to launch UIP host process";

				case UipHostProcessStartupTimeout:
					return "Failed to start up within the specified timeout";

				case UipInUnexpectedStateException:
					return "The UIP is in an unexpected state. The host process should be closed."; 

				case UipDoomed:
					return "The UIP is doomed and the host UIP process should be closed";

				case UipOpeningAborted:
					return "The UIP was closed and the host UIP process should be closed, too.";

				case UipServiceCallbackOperationInvocationNotAllowed:
					return "The UIP service callback operation invocation not allowed in its current state.";

				case UipHostProcessCrashed:
					return "The UIP host process is crashed.";

				case FailedToCreateUipHostWindow:
					return "Failed to create UIP host window.";

				case UipHtmlFilePathIsEmptyOrNotSpecified:
					return "The UIP HTML file path is emtpy or not specified.";

				case UnknownUipServiceError:
					return "An unknown error occured during communication between host and UIP host process.";

				case ActionRequestMissing:
					return "The action request document holds no action request.";

				case ApplicationFatal:
					return "The UIP host application failed fatally.";

				case AssemblyNotFoundOrSignatureVerificationFailed:
					return "The UIP assembly was not found or its signature could not be verified.";

				case CannotCreateProtocolInstance:
					return "The UIP host could not create the protocol instance.";

				case CreateLayoutSubscriptionFailed:
					return "Failed to create the subscription for layout updates.";

				case ErrorPendingActionWindowNotClosed:
					return "The pending action window has not been closed.";

				case FunctionManagerInternalError:
					return "Internal error of the UIP function manager.";

				case InitializationFailed:
					return "Initialization failed.";

				case InitiateWriteFailed:
					return "Failed to start writing the value.";

				case InteractionError:
					return "Error in the interaction with the running action.";

				case InvalidActionResponse:
					return "An invalid action response was produced.";

				case MenuOrMethodLaunchFailed:
					return "Failed to launch the menu or method.";

				case NestedActionExecutionInProgress:
					return "A nested action is already being executed.";

				case NullSubscriptionIdReceivedFromSessionManager:
					return "No subscription id received from the session manager.";

				case SynchronizationError:
					return "Synchronization error.";

				case UidInitializationFailed:
					return "Initialization of the UID renderer failed.";

				case UidInitializationPartiallyFailed:
					return "Initialization of the UID renderer partially failed.";

				case UipClosed:
					return "The UIP has been closed.";

				case UipClosingDenied:
					return "The UIP denied to close.";

				case UipClosingError:
					return "Error while closing the UIP.";

				case UipDeactivated:
					return "The UIP has been deactivated.";

				case UipError:
					return "The UIP reported an error.";

				case UipHostingError:
					return "Error while hosting the UIP.";

				case UipOpeningError:
					return "Error while opening the UIP.";

				case UnexpectedFatalError:
					return "An unexpected fatal error occured.";

				default:
					return "Unknown error code " + _errorCode.ToString();
			}
		}
	}
}
