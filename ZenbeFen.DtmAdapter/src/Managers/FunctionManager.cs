/*
 * Links a DTM's function list to the frame. Each change reported by DtmMain rebuilds a cached
 * functions XML document, and frame queries are answered from that cache inside state machine
 * transitions: listing functions, invoking one by opening its control, and giving the ActiveX
 * identity of its UI. Opened user interfaces are tracked by invoke id, and at shutdown they are
 * closed one at a time, newest first. Functions and FunctionsDocument are shared under
 * FunctionsSyncObject, and _ActiveFunctions is locked on itself. _OnUserInterfaceCloseAttempt
 * links a pending close to FunctionClosed or OnUserInterfaceCloseAttemptFailed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Linq;
using Fdt.Dtm.Functions;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using ZenbeFen.DtmAdapter.Managers.FunctionManagement;
using ZenbeFen.DtmAdapter.StateMaschine;
using ZenbeFen.DtmAdapter.StateMaschine.Extensions;
using ZenbeFen.DtmAdapter.Managers.LifetimeManagement;
using static ZenbeFen.DtmAdapter.Core.ExG;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ExGItems = ZenbeFen.DtmAdapter.Core.ExG.Core;

namespace ZenbeFen.DtmAdapter.Managers
{
    internal sealed class FunctionManager : DtmAdapterServiceComponent
    {
        /// <summary>
        /// Combined with Env.DtmDataPath to form the icon path written into every rebuilt functions
        /// document.
        /// </summary>
        internal const string IDtmIconFileName = "iDTMLogo_color.ico";

        /// <summary>
        /// The managers are held lazily and resolved only on first use through .Value.
        /// </summary>
        private readonly Lazy<IOutgoingEventManager> _OutgoingEventManager;
        private readonly Lazy<IOutgoingCallManager> _OutgoingCallManager;
        private readonly Lazy<ILocalizer> _Localizer;

        /// <summary>
        /// Holds the invoke ids of open user interfaces in opening order. The last entry counts as
        /// topmost and is the first one CloseTopMostGui closes.
        /// </summary>
        private readonly LinkedList<string> _ActiveFunctions;

        /// <summary>
        /// Set only while CloseTopMostGui waits for the outcome of one close request. It takes the
        /// invoke id, a failure title and message, and a success flag, and it ignores outcomes for
        /// any other invoke id.
        /// </summary>
        private Action<string, string, string, bool> _OnUserInterfaceCloseAttempt;

        /// <summary>
        /// Cache for the localized text, filled on first read of UipCannotBeDisplayedMessage.
        /// </summary>
        private string _UipCannotBeDisplayedMessage;

        // -----------------------------------------------------------------------------------------------
        private string FunctionsDocument
        {
            // XML returned by GetFunctions. It starts as the empty document and is replaced
            // together with Functions under FunctionsSyncObject.
            get;
            set;
        }

        // -----------------------------------------------------------------------------------------------
        private FunctionInfo Functions
        {
            // Stays null until the first function change arrives. IsKnownFunction then treats
            // every function as unknown.
            get;
            set;
        }

        // -----------------------------------------------------------------------------------------------
        private object FunctionsSyncObject
        {
            get;
        }

        // -----------------------------------------------------------------------------------------------
        public FunctionManager(
            [ZenbeFen.Infrastructure.LightInject.Inject] IDtmAdapterEnvironment env,
            [ZenbeFen.Infrastructure.LightInject.Inject] Lazy<IOutgoingCallManager> outgoingCallManager,
            [ZenbeFen.Infrastructure.LightInject.Inject] Lazy<IOutgoingEventManager> outgoingEventManager,
            [ZenbeFen.Infrastructure.LightInject.Inject] Lazy<ILocalizer> localizer)
            : base(env)
        {
            _OutgoingCallManager = outgoingCallManager;
            _OutgoingEventManager = outgoingEventManager;
            _Localizer = localizer;

            _ActiveFunctions = new LinkedList<string>();

            // Until RegisterForDtmMainEvents triggers a rebuild, GetFunctions serves the empty
            // document and no function call is recognised.
            Functions = null;
            FunctionsDocument = DtmFunctionDocument.EmptyXmlDocument;
            FunctionsSyncObject = new object();
        }

        // -----------------------------------------------------------------------------------------------
        public void ReleaseBeforeDtmMain()
        {
            // Detaching the handler is the only release work done here.
            UnregisterForDtmMainEvents();
        }

        // -----------------------------------------------------------------------------------------------
        public void RegisterForDtmMainEvents()
        {
            // Remark: We call the event handler manual in order to initialize the current document
            OnDtmMainFunctionsChanged(Env.DtmSystemTag, DtmMain.Functions.FunctionInfo);
            // Subscribing after the manual call means the first document is built even if DtmMain
            // never raises the event.
            DtmMain.Functions.FunctionsChanged += new FunctionsChangedEventHandler(OnDtmMainFunctionsChanged);
        }

        // -----------------------------------------------------------------------------------------------
        public void UnregisterForDtmMainEvents()
        {
            // Skipped when DtmMain was never created, so shutdown does not touch a missing
            // DtmMain.
            if (Env.IsDtmMainCreated)
            {
                // A freshly built delegate removes the earlier subscription because C# delegates
                // compare equal by target and method.
                DtmMain.Functions.FunctionsChanged -= new FunctionsChangedEventHandler(OnDtmMainFunctionsChanged);
            }
        }

        // -----------------------------------------------------------------------------------------------
        public string GetFunctions(string operationStateXml)
        {
            // The empty document is preset, so an exception in the action also yields the empty
            // document.
            var result = DtmFunctionDocument.EmptyXmlDocument;
            if (!DtmStateMachine.TryDoTransition(
                DtmSignal.GetFunctions,
                () => {
                    try
                    {
                        result = GetFunctionsAction(operationStateXml);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(this, e, "Error by calling GetFunctions()");
                    }
                }))
            {
                // A refused transition returns the empty document as well.
                result = DtmFunctionDocument.EmptyXmlDocument;
            }
            return result;
        }

        // -----------------------------------------------------------------------------------------------
        /// <summary>
        /// The frame asks to run one of the DTM's functions. Every function the DTM lists has a user interface, so a
        /// known function is run by asking the frame to open its control; the frame learns the outcome through
        /// OnInvokedFunctionFinished. An unknown or unreadable function call, or a refused transition, is not accepted.
        /// </summary>
        public bool InvokeFunctionRequest(string invokeId, string functionCall)
        {
            // Stays false when the transition is refused, when parsing fails or when the function
            // is unknown.
            bool accepted = false;

            DtmStateMachine.TryDoTransition(
                DtmSignal.InvokeFunctionRequest,
                () =>
                {
                    try
                    {
                        var function = new DtmFunctionCallDocument(functionCall);
                        // Only a parsed call whose FunctionId matches a listed UI function is
                        // accepted.
                        if (!function.HasParsingError && IsKnownFunction(function))
                        {
                            // The return value only reports that the call was recognised. Whether
                            // the control actually opened reaches the frame through
                            // OnInvokedFunctionFinished.
                            accepted = true;
                            Start(nameof(FunctionManager) + "." + nameof(InvokeFunctionRequest), ExGItems.OutgoingEvents, (context) =>
                            {
                                // The frame receives the call re-serialized from the parsed
                                // document.
                                bool opened = _OutgoingCallManager.Value.OpenActiveXControlRequest(function.ToXml());
                                _OutgoingEventManager.Value.OnInvokedFunctionFinished(invokeId, opened);
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(this, e, "Error by calling InvokeFunctionRequest()");
                        // Any exception counts as not accepted, even one thrown after the flag was
                        // set.
                        accepted = false;
                    }
                });

            return accepted;
        }

        // -----------------------------------------------------------------------------------------------
        public string GetActiveXGuid(string functionCall)
        {
            // Null is returned for unknown functions, refused transitions and exceptions.
            string result = null;
            
            DtmStateMachine.TryDoTransition(
                DtmSignal.GetActiveXInformation,
                () =>
                {
                    try
                    {
                        var function = new DtmFunctionCallDocument(functionCall);
                        if (IsKnownFunction(function))
                        {
                            // The GUID is resolved at run time from the registered ProgID. This is
                            // the same ProgID that GetActiveXProgId returns.
                            result = Type.GetTypeFromProgID("iDTM.FDIUI.1.8.101.0").GUID.ToString();
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(this, e, "Error by calling GetActiveXGuid()");
                        result = null;
                    }
                });

            return result;
        }

        // -----------------------------------------------------------------------------------------------
        public string GetActiveXProgId(string functionCall)
        {
            string result = null;

            DtmStateMachine.TryDoTransition(
                DtmSignal.GetActiveXInformation,
                () =>
                {
                    try
                    {
                        var function = new DtmFunctionCallDocument(functionCall);
                        if (IsKnownFunction(function))
                        {
                            // Every known function maps to this single ProgID.
                            result = "iDTM.FDIUI.1.8.101.0";
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(this, e, "Error by calling GetActiveXGuid()");
                        result = null;
                    }
                });

            return result;
        }

        // -----------------------------------------------------------------------------------------------
        public bool CloseAllActiveFunctions()
        {
            // CloseTopMostGui and the callbacks it installs set the operation result: true once no
            // active function remains, false at the first failed or refused close.
            var operation = StartManual<bool>("BeginCloseAllActiveFunction", ExGItems.ShutDown, CloseTopMostGui);
            
            return operation.GetResult();
        }

        // -----------------------------------------------------------------------------------------------

        public void OnUserInterfaceCloseAttemptFailed(string invokeId, string reasonTitle, string reasonMessage)
        {            
            // While a close is pending, the failure goes to the waiting callback, which shows the
            // message and ends the operation with false. Otherwise the message is shown here.
            if (_OnUserInterfaceCloseAttempt != null)
            {
                _OnUserInterfaceCloseAttempt?.Invoke(invokeId, reasonTitle, reasonMessage, false);                            
            }
            else
            {
                Frame.FrameUi.ShowMessageBox(reasonMessage, reasonTitle, MessageBoxButton.OK, MessageBoxImage.Hand);                                
            }                
        }

        // -----------------------------------------------------------------------------------------------
        public void FunctionOpened(string invokeId)
        {
            lock (_ActiveFunctions)
            {
                // Appending makes the newly opened interface the topmost one.
                _ActiveFunctions.AddLast(invokeId);
            }
        }

        // -----------------------------------------------------------------------------------------------

        public void FunctionClosed(string invokeId)
        {
            lock (_ActiveFunctions)
            {
                // Removal happens before the callback runs, so a recursive CloseTopMostGui already
                // sees the next interface as topmost.
                _ActiveFunctions.Remove(invokeId);
            }
            // Passing success lets a pending close chain move on. Without a pending close, nothing
            // happens.
            _OnUserInterfaceCloseAttempt?.Invoke(invokeId, null, null, true);
        }

        // -----------------------------------------------------------------------------------------------

        public bool HasActiveFunctions
        {
            get
            {
                lock (_ActiveFunctions)
                {
                    return _ActiveFunctions.Count > 0;
                }
            }
        }

        // -----------------------------------------------------------------------------------------------
        public string UipCannotBeDisplayedMessage
        {
            get
            {
                // Localized once and reused.
                if (_UipCannotBeDisplayedMessage == null)
                {
                    var localizer = _Localizer.Value;
                    _UipCannotBeDisplayedMessage = "Uip cannot be displayed because private dialogs are disabled".Loc(localizer);
                }
                return _UipCannotBeDisplayedMessage;
            }
        }

        // -----------------------------------------------------------------------------------------------
        private bool IsKnownFunction(DtmFunctionCallDocument function)
        {
            lock (FunctionsSyncObject)
            {
                // Only UiFunction entries are matched, by FunctionId. A null Functions or item
                // list gives false.
                return Functions?.FunctionItems?
                    .OfType<UiFunction>()
                    .Any(item => item.FunctionId == function.FunctionId) ?? false;
            }
        }

        // -----------------------------------------------------------------------------------------------
        private void OnDtmMainFunctionsChanged(Guid dtmSystemTag, FunctionInfo functions)
        {
            // The document is rebuilt inside an operation started under the outgoing events group.
            Start(nameof(FunctionManager) + "." + nameof(OnDtmMainFunctionsChanged), ExGItems.OutgoingEvents, (context) => {
                var path = Path.Combine(Env.DtmDataPath, IDtmIconFileName);
                var doc = DtmFunctionDocument.ToXml(functions, path, OperationState.Undefined, Env.DtmMain.Reporting.Reports);
                // Both values are swapped under one lock, so readers never pair a new Functions
                // with an old document or the reverse.
                lock (FunctionsSyncObject)
                {
                    Functions = functions;
                    FunctionsDocument = doc;
                }
                // The frame is notified only after the new document is stored, so a re-read gets
                // the new one.
                OutgoingEventManager.OnFunctionChanged();
            });
        }

        // -----------------------------------------------------------------------------------------------
        private string GetFunctionsAction(string operationStateXml)
        {
            // The parsed phase is discarded. Parsing only validates the input, and a non-null
            // error selects the empty document.
            FdtOperationPhaseDocument.FromXml(operationStateXml, out string parseError);
            if (parseError == null)
            {
                lock (FunctionsSyncObject)
                {
                    return FunctionsDocument;
                }
            }
            Logger.LogError(this, "Error parsing operationStateXml: {0}. Return default functions document", parseError);
            return DtmFunctionDocument.EmptyXmlDocument;
        }

        // -----------------------------------------------------------------------------------------------
        private void CloseTopMostGui(ManualDtmOperation<bool> context)
        {
            string topMostGuiInvokId;
            lock (_ActiveFunctions)
            {
                // An empty list gives null, which ends the chain as success.
                topMostGuiInvokId = _ActiveFunctions.LastOrDefault();
            }
            if (topMostGuiInvokId == null)
            {
                context.SetResult(true);
                return;
            }
            // Example with open ids [A, B]: B is requested to close. FunctionClosed(B) removes it
            // and invokes this callback with success, and the recursion then closes A. The next
            // call finds the list empty and sets true. If A's close fails instead, the message is
            // shown and the result is false.
            _OnUserInterfaceCloseAttempt = (invokeId, failedReasonTitle, failedReasonMessage, success) =>
            {
                if (topMostGuiInvokId != invokeId)
                {
                    return;
                }
                // The callback is cleared before recursing, because the recursive call installs
                // its own for the next id.
                _OnUserInterfaceCloseAttempt = null;
                if (success)
                {
                    CloseTopMostGui(context);
                }
                else
                {
                    Frame.FrameUi.ShowMessageBox(failedReasonMessage, failedReasonTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                    context.SetResult(false);
                }
            };
            // The callback is installed before the request is sent, so an outcome reported while
            // the request is still running already finds it. A refused request clears it and ends
            // the operation with false.
            if (!OutgoingCallManager.CloseActiveXControlRequest(topMostGuiInvokId))
            {
                _OnUserInterfaceCloseAttempt = null;
                context.SetResult(false);
            }
        }

        // -----------------------------------------------------------------------------------------------

        private IOutgoingEventManager OutgoingEventManager => _OutgoingEventManager.Value;

        // -----------------------------------------------------------------------------------------------
        private IOutgoingCallManager OutgoingCallManager => _OutgoingCallManager.Value;
    }
}
