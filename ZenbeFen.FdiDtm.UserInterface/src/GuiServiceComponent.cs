/*
 * Provides an abstract base for UI service components that send one signal request message to a
 * device model over the UI messaging channel and expose it as a Begin/End/Cancel asynchronous
 * operation. A component is bound to its GUI environment either by its constructor or later
 * through EnsureServiceComponentInitialized, which copies the messaging, function, frame and
 * window-manager references and the identifiers that the signal methods rely on. Each BeginSignal
 * variant starts a manual operation whose body sends the message, turns the first response into a
 * result, a cancellation or an exception, and hands the caller a SignalAsyncResult wrapper instead
 * of the operation itself. EndSignal and CancelSignal unwrap that wrapper to read the outcome or
 * cancel the pending send, and GetIntermediateSignalData returns caller data stored in it at Begin
 * time. A shared icon, loaded once from an embedded resource, can be put on a native window.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;
using Fdi;
using Fdt;
using Fdt.Datatypes;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Frame.Ui;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.FdiDtm.UserInterface.FdiLayer;

namespace ZenbeFen.FdiDtm.UserInterface {
    /// <summary>
    /// Base class for all GuiServiceComponent.
    ///
    /// </summary>
    public abstract class GuiServiceComponent : DtmService {
        #region Class Fields

        /// <summary>
        /// Win32 WM_SETICON message id sent by SetiDtmWindowIcon; the two values below are its
        /// wParam, choosing the small (0) or big (1) icon slot of the window.
        /// </summary>
        private const int WmSeticon = 0x0080;
        private const int IconSmall = 0;
        private const int IconBig = 1;

        /// <summary>
        /// One icon shared by every instance, created by the static constructor and handed by
        /// handle to native windows in SetiDtmWindowIcon.
        /// </summary>
        private static readonly Icon IDtmIcon;
        #endregion

        /// <summary>
        /// Runs once per AppDomain before the type is first used; the resource is looked up in the
        /// assembly that defines DtmEnvironment, so the name must match a resource embedded there,
        /// and the using block closes the stream once the Icon has been built.
        /// </summary>
        static GuiServiceComponent() {
            using (Stream iconStream = typeof (DtmEnvironment).Assembly.GetManifestResourceStream(
               "ZenbeFen.FdiDtm.Resources.iDTMLogo_color.ico")) {
                IDtmIcon = new Icon(iconStream);
            }
        }

        /// <summary>
        /// The base receives a null service environment, so until an environment is supplied here
        /// or through EnsureServiceComponentInitialized, Env and the reference properties stay null
        /// and the signal methods cannot send anything.
        /// </summary>
        internal GuiServiceComponent(IGuiEnvironment env = null) : base((IDtmServiceEnvironment)null) {
            if (env != null) {
                EnsureServiceComponentInitialized(env);
            }
        }

        /// <summary>
        /// Must have run before any BeginSignal call, because the operation bodies use
        /// DtmUiMessaging. Env is assigned first so the base ServiceEnv is set, and Function is
        /// assigned before FunctionId and InstanceId are read from it. Calling again rebinds every
        /// reference to the new environment.
        /// </summary>
        internal void EnsureServiceComponentInitialized(IGuiEnvironment env) {
            Env = env;
            GuiComponent = env.GuiComponent;
            DtmUiMessaging = env.GuiComponent.DtmUiMessaging;
            Function = env.GuiComponent.Function;
            FrameUi = env.GuiComponent.FrameUi;
            DeviceWindowManager = env.DeviceWindowManager;
            FunctionId = Function.FunctionId;
            InstanceId = Function.InvokeId;
        }

        #region Properties

        /// <summary>
        /// Hides the base Env and stores into the base ServiceEnv; the getter's cast passes null
        /// through but throws if the base holds an environment that is not an IGuiEnvironment.
        /// </summary>
        internal new IGuiEnvironment Env {
            get { return (IGuiEnvironment) ServiceEnv; }
            set { ServiceEnv = (IDtmServiceEnvironment) value; }
        }

        internal IUserInterfaceFunctionComponent GuiComponent { get; private set; }
        /// <summary>
        /// The FdiFunction interface class of this dTM instance.
        ///
        /// </summary>
        /// <remarks>
        /// This provides access to the dTM function GUI.
        /// </remarks>
        public IUserInterfaceFunctionController Function { get; internal set; }
        /// <summary>
        /// FDT function ID.
        ///
        /// </summary>
        /// <remarks>
        /// Provides the FDT function ID of this dTM instance.
        /// </remarks>
        public int FunctionId { get; protected set; }
        /// <summary>
        /// dTM instance ID.
        ///
        /// </summary>
        /// <remarks>
        /// Provides the dTM instance ID of this dTM.
        /// </remarks>
        public Guid InstanceId { get; protected set; }

        internal IDtmUiMessaging DtmUiMessaging { get; private set; }
        internal IFrameUi FrameUi { get; private set; }

        internal DeviceWindowManager DeviceWindowManager { get; set; }

        #endregion

        /// <summary>
        /// Doubled braces survive string.Format as single placeholders, leaving {0}, {1} and {2}
        /// for the base to fill. Example: a class named PageUi with FunctionId 7 gives
        /// "{0}-{1}-PageUi-{2}-UI[7]-InvokeId[&lt;InstanceId&gt;]".
        /// </summary>
        protected override string AsyncOperationNameFormatInitializer() {
            return string.Format("{{0}}-{{1}}-{0}-{{2}}-UI[{1}]-InvokeId[{2}]", GetType().Name, FunctionId, InstanceId.ToString());
        }

        /// <summary>
        /// Wrapper returned by every BeginSignal variant; its IAsyncResult members read through to
        /// the inner operation, and EndSignal and CancelSignal recognise their own results by this
        /// type and reach the operation through Operation.
        /// </summary>
        public class SignalAsyncResult : IAsyncResult {
            internal IAsyncResult Operation { get; set; }

            public bool IsCompleted => Operation.IsCompleted;
            public WaitHandle AsyncWaitHandle => Operation.AsyncWaitHandle;
            public object AsyncState => Operation.AsyncState;
            public bool CompletedSynchronously => Operation.CompletedSynchronously;


        }

        /// <summary>
        /// Adds caller data captured at Begin time, which GetIntermediateSignalData reads back by
        /// its exact type argument.
        /// </summary>
        public class SignalAsyncResult<TIntermediateSignalData> : SignalAsyncResult {
            internal TIntermediateSignalData IntermediateSignalData { get; set; }
        }

        #region dTM signals

        /// <summary>
        /// Typed variant: the operation's result is the SignalResult of a
        /// FdiDeviceModelSignalResponseMessage&lt;TResult&gt;, read back with
        /// EndSignal&lt;TResult&gt; using the same TResult.
        /// </summary>
        internal IAsyncResult BeginSignal<TResult>(string name, DtmOperationExecutionGroup executionGroup, DtmRequestMessage message, AsyncCallback callback, object asyncState, bool disableDeadlockDetection = false) {
            SignalAsyncResult signalAsyncResult = new SignalAsyncResult();
            var operation = StartManual<TResult>(name, executionGroup, (op, cancelToken) => {
                // If cancellation was requested before the body runs, the operation is marked
                // cancelled and no message is sent.
                if (cancelToken.IsCancellationRequested) {
                    op.SetCancelled();
                    return;
                }

                // Sends a list holding just this one message; the second delegate runs when the
                // send completes and is where the operation gets its outcome.
                var messageHandle = DtmUiMessaging.BeginSendMessages(
                    new FdtList<DtmRequestMessage> {message},
                    delegate { },
                    delegate(IAsyncResult handle) {
                        // Every outcome is recorded on op: a cancelled send becomes a cancellation
                        // with its message, a failed send is unwrapped to its original exception,
                        // and anything else, including the bad-response error below, is stored as
                        // is.
                        try {
                            // Only the first response counts; an empty response list
                            // (FirstOrDefault gives null) and a response of another type (as gives
                            // null) both end in the bad-response exception.
                            FdiDeviceModelSignalResponseMessage<TResult> responseMessage =
                                DtmUiMessaging.EndSendMessages(handle).FirstOrDefault() as FdiDeviceModelSignalResponseMessage<TResult>;

                            if (responseMessage == null) {
                                throw new InvalidOperationException("Bad response received.");
                            }
                            op.SetResult(responseMessage.SignalResult);

                        } catch (FdtOperationCancelledException cancelException) {
                            op.SetCancelled(cancelException.Message);
                        } catch (FdtOperationFailedException failedException) {
                            op.SetException(failedException.GetOriginalException());
                        } catch (Exception exception) {
                            op.SetException(exception);
                        }
                    },
                    null);

                // Registered after the send starts so that cancelling the operation cancels this
                // particular send through its handle.
                cancelToken.SetCancelNotificationAction(() => {
                    SignalCancelNotificationHandler(name, messageHandle);
                });
            }, (AsyncCallback)(operationAsyncResult => {
                // The callback gets the wrapper, not the inner operation, so the caller can pass
                // the same object to EndSignal or CancelSignal.
                callback?.Invoke(signalAsyncResult);
            }), asyncState, disableDeadlockDetection: disableDeadlockDetection);

            // Operation is filled in only after StartManual returns; the wrapper's IAsyncResult
            // members depend on it.
            signalAsyncResult.Operation = operation;

            return signalAsyncResult;
        }

        /// <summary>
        /// This methods is used to signal a message to the dTM.
        ///
        ///       <para>The message is sent to the dTM and the response message is read.</para>
        ///
        /// </summary>
        /// <param name="name">
        /// A<see cref="string"/> providing the name of the signal being made to the dTM.
        /// </param>
        /// <param name="executionGroup">
        /// A<see cref="DtmOperationExecutionGroup"/> providing the execution group applicable to the dTM signal.
        /// </param>
        /// <param name="message">
        /// A<see cref="DtmRequestMessage"/> providing the dTM signal. The response is expected to be a FdiDeviceModelSignalResponseMessage response dTM message.
        /// </param>
        /// <param name="callback">
        /// A optional<see cref="AsyncCallback"/> that is to be called when the signal being made to the dTM is complete.
        /// </param>
        /// <param name="asyncState">
        /// A optional<see cref="object"/> that is to be passed to the signal that is then passed too the optional callback method. This user determined object can be used by the callback to determine the state of signalling or to verify that this object is the result of a specific signal.
        /// </param>
        /// <param name="disableDeadlockDetection">
        /// When set to 'true' the UI thread monitoring for timeouts and deadlocks is disabled.
        /// </param>
        /// <returns>
        /// A <see cref="IAsyncResult"/> that represents the asynchronous status of the dTM signal with the possibility to cancel the operation.
        /// </returns>
        internal IAsyncResult BeginSignal(string name, DtmOperationExecutionGroup executionGroup, DtmRequestMessage message, AsyncCallback callback, object asyncState, bool disableDeadlockDetection = false) {
            // Untyped variant: the response must be a non-generic
            // FdiDeviceModelSignalResponseMessage, success carries no value, and the result is
            // checked with the untyped EndSignal.
            SignalAsyncResult signalAsyncResult = new SignalAsyncResult();
            var operation = StartManual(name, executionGroup, (op, cancelToken) => {
                var messageHandle = DtmUiMessaging.BeginSendMessages(
                    new FdtList<DtmRequestMessage> { message },
                    delegate { },
                    delegate (IAsyncResult handle) {
                        try {
                            FdiDeviceModelSignalResponseMessage responseMessage =
                                DtmUiMessaging.EndSendMessages(handle).FirstOrDefault() as FdiDeviceModelSignalResponseMessage;

                            if (responseMessage == null) {
                                throw new InvalidOperationException("Bad response received.");
                            }
                            // Marks success without a value, as there is no result to store.
                            op.SetCompletedWithStateWorkaround();

                        } catch (FdtOperationCancelledException cancelException) {
                            op.SetCancelled(cancelException.Message);
                        } catch (FdtOperationFailedException failedException) {
                            op.SetException(failedException.GetOriginalException());
                        } catch (Exception exception) {
                            op.SetException(exception);
                        }
                    },
                    null);

                cancelToken.SetCancelNotificationAction(() => {
                    SignalCancelNotificationHandler(name, messageHandle);
                });
            }, (AsyncCallback)(operationAsyncResult => {
                callback?.Invoke(signalAsyncResult);
            }), asyncState, disableDeadlockDetection: disableDeadlockDetection);

            signalAsyncResult.Operation = operation;

            return signalAsyncResult;
        }

        /// <summary>
        /// TResult must be the one used in BeginSignal&lt;TResult&gt;; otherwise the inner
        /// operation is not a ManualDtmOperation&lt;TResult&gt; and this throws. A null asyncResult
        /// also fails the type test and throws.
        /// </summary>
        internal void CancelSignal<TResult>(IAsyncResult asyncResult) {
            SignalAsyncResult signalAsyncResult = asyncResult as SignalAsyncResult;

            if (!(asyncResult is SignalAsyncResult)) {
                throw new FdiUnexpectedErrorException("The asyncResult is unknown");
            }

            var operation = signalAsyncResult.Operation as ManualDtmOperation<TResult>;

            if (operation == null) {
                throw new FdiUnexpectedErrorException("The asyncResult is unknown");
            }

            // The operation's Cancel runs through IgnoreAndLogCancelException under the
            // operation's name; the registered cancel notification then cancels the send.
            IgnoreAndLogCancelException(operation.Name, operation.Cancel);
        }

        /// <summary>
        /// Counterpart for results from the untyped BeginSignal variants, whose inner operation is
        /// a non-generic ManualDtmOperation.
        /// </summary>
        internal void CancelSignal(IAsyncResult asyncResult) {
            SignalAsyncResult signalAsyncResult = asyncResult as SignalAsyncResult;

            if (!(asyncResult is SignalAsyncResult)) {
                throw new FdiUnexpectedErrorException("The asyncResult is unknown.");
            }

            var operation = signalAsyncResult.Operation as ManualDtmOperation;

            if (operation == null) {
                throw new FdiUnexpectedErrorException("The asyncResult is unknown.");
            }

            IgnoreAndLogCancelException(operation.Name, operation.Cancel);
        }


        /// <summary>
        /// Checks null, the wrapper type and the operation type in that order, logging each failure
        /// before throwing FdiUnexpectedErrorException; TResult must match the one used in
        /// BeginSignal&lt;TResult&gt;.
        /// </summary>
        internal TResult EndSignal<TResult>(IAsyncResult asyncResult) {
            if (asyncResult == null) {
                string errorMessage = "EndSignal: The 'asyncResult' is invalid. Expected not null.";
                Logger.LogError(this, errorMessage);
                throw new FdiUnexpectedErrorException("The asyncResult is invalid.");
            }

            var asyncResultType = asyncResult.GetType();
            SignalAsyncResult signalAsyncResult = asyncResult as SignalAsyncResult;

            if (!(asyncResult is SignalAsyncResult)) {
                string errorMessage = string.Format("EndSignal: The 'asyncResult' is invalid. Expected SignalAsyncResult, was {0}.", asyncResultType);
                Logger.LogError(this, errorMessage);
                throw new FdiUnexpectedErrorException("The asyncresult is unknown.");
            }

            var operation = signalAsyncResult.Operation as ManualDtmOperation<TResult>;

            if (operation == null) {
                string errorMessage = string.Format("EndSignal The 'asyncResult' is invalid. Expected ManualDtmOperation, was {0}.", asyncResultType);
                Logger.LogError(this, errorMessage);
                throw new FdiUnexpectedErrorException("The asyncresult is unknown.");
            }

            TResult result;
            Exception exception;
            // On failure a cancellation is wrapped in FdiUnexpectedErrorException with the cancel
            // exception as inner exception, and any other stored exception is thrown as it is.
            if (!operation.TryGetResult(out result, out exception)) {
                if (exception is FdtOperationCancelledException) {
                    throw new FdiUnexpectedErrorException("Operation canceled successfully", exception);
                }
                throw exception;
            }
            return result;
        }

        /// <summary>
        /// Same checks and error mapping as EndSignal&lt;TResult&gt;, for operations that carry no
        /// result value; it returns nothing on success.
        /// </summary>
        internal void EndSignal(IAsyncResult asyncResult) {
            if (asyncResult == null) {
                string errorMessage = "EndSignal: The 'asyncResult' is invalid. Expected not null.";
                Logger.LogError(this, errorMessage);
                throw new FdiUnexpectedErrorException("The asyncResult is unknown.");
            }

            var asyncResultType = asyncResult.GetType();
            SignalAsyncResult signalAsyncResult = asyncResult as SignalAsyncResult;

            if (!(asyncResult is SignalAsyncResult)) {
                string errorMessage = string.Format("EndSignal: The 'asyncResult' is invalid. Expected SignalAsyncResult, was {0}.", asyncResultType);
                Logger.LogError(this, errorMessage);
                throw new FdiUnexpectedErrorException("The asyncResult is unknown.");
            }

            var operation = signalAsyncResult.Operation as ManualDtmOperation;

            if (operation == null) {
                string errorMessage = string.Format("EndSignal The 'asyncResult' is invalid. Expected ManualDtmOperation, was {0}.", asyncResultType);
                Logger.LogError(this, errorMessage);
                throw new FdiUnexpectedErrorException("The asyncResult is unknown.");
            }

            Exception exception;
            // The overload without a result out-parameter fits the non-generic ManualDtmOperation.
            if (!operation.TryGetResult(out exception)) {
                if (exception is FdtOperationCancelledException) {
                    throw new FdiUnexpectedErrorException("Operation canceled successfully", exception);
                }
                throw exception;
            }
        }

        /// <summary>
        /// Runs from a signal's cancel notification with the handle of its pending send. When
        /// CheckAccess reports access, the cancel is started as a separate operation in the
        /// ExG.Ui.Exec group instead of running inline; otherwise CancelSendMessages runs directly
        /// on the calling thread.
        /// </summary>
        protected void SignalCancelNotificationHandler(string signalName, IAsyncResult handleSendMessages) {
            if (Dispatcher.CurrentDispatcher.CheckAccess()) {
                Start("SignalCancelNotificationHandler", ExG.Ui.Exec, context => {
                    IgnoreAndLogCancelException(signalName, delegate {
                        DtmUiMessaging.CancelSendMessages(handleSendMessages);
                    });
                });
            } else {
                IgnoreAndLogCancelException(signalName, delegate {
                    DtmUiMessaging.CancelSendMessages(handleSendMessages);
                });
            }
        }

        /// <summary>
        /// Typed variant that also stores intermediateSignalData in the wrapper; the result is read
        /// with EndSignal&lt;TResult&gt; and the data with GetIntermediateSignalData using the same
        /// type argument.
        /// </summary>
        internal IAsyncResult BeginSignal<TResult, TIntermediateSignalData>(string name, DtmOperationExecutionGroup executionGroup, DtmRequestMessage message, TIntermediateSignalData intermediateSignalData, AsyncCallback callback, object asyncState, bool disableDeadlockDetection = false) {
            // The data is set before the operation starts, so it can already be read from the
            // wrapper inside the completion callback.
            SignalAsyncResult<TIntermediateSignalData> signalAsyncResult = new SignalAsyncResult<TIntermediateSignalData>{IntermediateSignalData = intermediateSignalData};
            var operation = StartManual<TResult>(name, executionGroup, (op, cancelToken) => {
                var messageHandle = DtmUiMessaging.BeginSendMessages(
                    new FdtList<DtmRequestMessage> { message },
                    delegate { },
                    delegate (IAsyncResult handle) {
                        try {
                            FdiDeviceModelSignalResponseMessage<TResult> responseMessage =
                                DtmUiMessaging.EndSendMessages(handle).FirstOrDefault() as FdiDeviceModelSignalResponseMessage<TResult>;

                            if (responseMessage == null) {
                                throw new InvalidOperationException("Bad response received.");
                            }
                            op.SetResult(responseMessage.SignalResult);

                        } catch (FdtOperationCancelledException cancelException) {
                            op.SetCancelled(cancelException.Message);
                        } catch (FdtOperationFailedException failedException) {
                            op.SetException(failedException.GetOriginalException());
                        } catch (Exception exception) {
                            op.SetException(exception);
                        }
                    },
                    null);

                cancelToken.SetCancelNotificationAction(() => {
                    SignalCancelNotificationHandler(name, messageHandle);
                });
            }, (AsyncCallback)(operationAsyncResult => {
                if (callback != null) {
                    callback(signalAsyncResult);
                }
            }), asyncState, disableDeadlockDetection: disableDeadlockDetection);

            signalAsyncResult.Operation = operation;

            return signalAsyncResult;
        }

        /// <summary>
        /// Untyped variant with intermediate data; since the generic wrapper derives from
        /// SignalAsyncResult and the operation is a non-generic ManualDtmOperation, the untyped
        /// EndSignal and CancelSignal accept its result.
        /// </summary>
        internal IAsyncResult BeginSignal<TIntermediateSignalData>(string name, DtmOperationExecutionGroup executionGroup, DtmRequestMessage message, TIntermediateSignalData intermediateSignalData, AsyncCallback callback, object asyncState, bool disableDeadlockDetection = false) {
            SignalAsyncResult<TIntermediateSignalData> signalAsyncResult = new SignalAsyncResult<TIntermediateSignalData> { IntermediateSignalData = intermediateSignalData };
            var operation = StartManual(name, executionGroup, (op, cancelToken) => {
                var messageHandle = DtmUiMessaging.BeginSendMessages(
                    new FdtList<DtmRequestMessage> { message },
                    delegate { },
                    delegate (IAsyncResult handle) {
                        try {
                            FdiDeviceModelSignalResponseMessage responseMessage =
                                DtmUiMessaging.EndSendMessages(handle).FirstOrDefault() as FdiDeviceModelSignalResponseMessage;

                            if (responseMessage == null) {
                                throw new InvalidOperationException("Bad response received.");
                            }
                            op.SetCompletedWithStateWorkaround();

                        } catch (FdtOperationCancelledException cancelException) {
                            op.SetCancelled(cancelException.Message);
                        } catch (FdtOperationFailedException failedException) {
                            op.SetException(failedException.GetOriginalException());
                        } catch (Exception exception) {
                            op.SetException(exception);
                        }
                    },
                    null);

                cancelToken.SetCancelNotificationAction(() => {
                    SignalCancelNotificationHandler(name, messageHandle);
                });
            }, (AsyncCallback)(operationAsyncResult => {
                if (callback != null) {
                    callback(signalAsyncResult);
                }
            }), asyncState, disableDeadlockDetection: disableDeadlockDetection);

            signalAsyncResult.Operation = operation;

            return signalAsyncResult;
        }

        /// <summary>
        /// The type argument must match the one given to BeginSignal exactly; a wrapper from a
        /// variant without data, a different type argument or a null asyncResult throws, and the
        /// message names the actual type when one exists.
        /// </summary>
        internal TIntermediateSignalData GetIntermediateSignalData<TIntermediateSignalData>(IAsyncResult asyncResult) {
            SignalAsyncResult<TIntermediateSignalData> signalAsyncResult = asyncResult as SignalAsyncResult<TIntermediateSignalData>;
            if (!(asyncResult is SignalAsyncResult<TIntermediateSignalData>)) {
                string errorMessage = "GetIntermediateSignalData<TIntermediateSignalData>: The 'asyncResult' is invalid. Expecetd SignalAsyncResult<TIntermediateSignalData>";
                if (asyncResult != null) {
                    string resultType = asyncResult.GetType().ToString();
                    errorMessage += ", was " + resultType;
                }
                throw new FdiUnexpectedErrorException(errorMessage);
            }
            return signalAsyncResult.IntermediateSignalData;
            
        }

        /// <summary>
        /// Win32 SendMessage imported under the name SendWindowMessage; it returns after the target
        /// window has handled the message.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendWindowMessage(IntPtr hwnd, Int32 message, Int32 wParam, IntPtr lParam);

        /// <summary>
        /// Sends WM_SETICON twice so the same icon fills both the small and the big slot of the
        /// window; any exception is swallowed, so a failure here never reaches the caller.
        /// </summary>
        protected void SetiDtmWindowIcon(IntPtr windowHandle) {
            try {
                SendWindowMessage(windowHandle,WmSeticon,IconSmall, IDtmIcon.Handle);
                SendWindowMessage(windowHandle, WmSeticon, IconBig, IDtmIcon.Handle);
            }catch {
                
            }
        }

        #endregion
    }
}
