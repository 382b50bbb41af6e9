/*
 * Turns calls coming from a DTM into signals for its state machine. Each method builds an array of
 * attributes that describe how the call is to run, and packs that array, a fixed signal request
 * constant and the call's arguments into a CallRuntimeInformation through the inherited
 * CreateCallInformation. It then passes that information's DTMStateMachineSignal, together with
 * the information itself, to the inherited DTMStateMachine.SendAndExecute. The SignalSplitter
 * given to the constructor goes to CallbacksBase, so every method in this class sends through that
 * one shared state machine. Methods with a return type cast whatever SendAndExecute yields, and
 * void methods ignore it.
 */
using System;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using static ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IDtmEvents;
using static ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IDtmEvents.OnPreparedToRelease;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtActiveX.CloseActiveXControlRequest;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtActiveX.OpenActiveXControlRequest;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtContainer.GetXmlSchemaPath;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtContainer.LockDataSet;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtContainer.SaveRequest;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtContainer.UnlockDataSet;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtDialog.UserDialog;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtTopology.CreateChild;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtTopology.DeleteChild;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtTopology.GetChildNodes;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtTopology.GetDtmForSystemTag;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtTopology.GetDtmInfoList;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtTopology.GetParentNodes;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtTopology.MoveChild;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtTopology.ReleaseDtmForSystemTag;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
using DtmInstance = ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology.DtmAccessService.DtmInstance;

namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDTOutgoingCallAdapter
{
    /// <summary>
    /// Class of frame application callbacks from dtm to the host.
    /// </summary>
    internal sealed class FrameApplicationCallbacks : CallbacksBase, IFrameApplicationCallbacks
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FrameApplicationCallbacks"/> class.
        /// </summary>
        /// <param name="dtmStateMachine">Sender state machine.</param>
        public FrameApplicationCallbacks(SignalSplitter dtmStateMachine)
            : base(dtmStateMachine)
        {
        }
        #endregion
        #region Methods
        /// <summary>
        /// Sends a SaveRequest signal for the data set named by dtmReference and returns the result
        /// as bool. The result is unboxed with a cast: if SendAndExecute yields null the cast
        /// throws NullReferenceException, and any non-bool value throws InvalidCastException. That
        /// holds for every bool-returning method in this class.
        /// </summary>
        bool IFrameApplicationCallbacks.SaveRequestRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference)
        {
            // This set marks the call as outgoing and as an AsynchronousRequest, gives false to
            // DefaultReturnValueAttribute, and adds ReturnValueRequiredAttribute. Close and
            // OpenActiveXControlRequest use the same four attributes, so a change to how
            // asynchronous requests with results behave affects all three.
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousRequest),
                new DefaultReturnValueAttribute(false),
                new ReturnValueRequiredAttribute()
            };
            // The object array is positional: dtmReference is element 0. Whatever handles the
            // signal reads the arguments by index, so reordering or inserting parameters here has
            // to match the receiving side.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IFdtContainer.SaveRequest.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference });

            // The signal is taken from the call information built one step earlier, so the two
            // arguments always belong to the same call and must not be built separately.
            return (bool)DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// LockDataSet runs as a SynchronousAttribute call with false as the given default. Unlike
        /// SaveRequest and UnlockDataSet, it carries no ReturnValueRequiredAttribute, even though
        /// the caller still receives a bool through the cast.
        /// </summary>
        bool IFrameApplicationCallbacks.LockDataSetRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference)
        {
            // Three attributes only: outgoing, synchronous, and a default of false.
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new SynchronousAttribute(),
                new DefaultReturnValueAttribute(false)
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IFdtContainer.LockDataSet.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference });

            return (bool)DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// UnlockDataSet is marked as an AsynchronousNotification on ThreadModes.ThreadPool, yet it
        /// still returns a bool and carries ReturnValueRequiredAttribute. It is the only method in
        /// this class whose literal default is true, where LockDataSet uses false.
        /// </summary>
        bool IFrameApplicationCallbacks.UnlockDataSetRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference)
        {
            // Explicitly choosing ThreadPool here differs from most notifications in this class,
            // which pass no thread mode to AsynchronousAttribute.
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousNotification, ThreadModes.ThreadPool),
                new DefaultReturnValueAttribute(true),
                new ReturnValueRequiredAttribute()
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IFdtContainer.UnlockDataSet.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference });

            return (bool)DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Returns the XML schema path as a string. No argument array is given, so the
        /// CreateCallInformation overload without arguments is used. Casting to string lets a null
        /// result pass through as null instead of throwing, unlike the bool casts elsewhere.
        /// </summary>
        string IFrameApplicationCallbacks.GetXmlSchemaPathRequest(NestedHandleObject nestedHandleObject)
        {
            // The verbatim literal @"\" is a single backslash, given as the default path value.
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new DefaultReturnValueAttribute(@"\"),
                new SynchronousAttribute()
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IFdtContainer.GetXmlSchemaPath.Request,
                                            nestedHandleObject, attributes);

            return (string)DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Raises OnApplicationClosed with invokeId and control. It is marked AsynchronousCallback
        /// on ThreadModes.GUIThread, the only call in this class bound to GUIThread. Since control
        /// is passed as object, any type reaches the receiver unchanged in element 1.
        /// </summary>
        void IFrameApplicationCallbacks.OnApplicationClosedRequest(NestedHandleObject nestedHandleObject, string invokeId, object control)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousCallback, ThreadModes.GUIThread)
            };
            // Arguments go in the order invokeId, then control; the receiver depends on that
            // order.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmEvents.OnApplicationClosed.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { invokeId, control });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Raises OnParameterChanged for dtmReference with the parameter string. As a plain
        /// AsynchronousNotification with no thread mode, it leaves thread choice to whatever
        /// AsynchronousAttribute does with only a call type.
        /// </summary>
        void IFrameApplicationCallbacks.OnParameterChangedRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference, string parameter)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousNotification)
            };
            // parameter is element 1, after dtmReference; a null string is stored as a null
            // element without any check here.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmEvents.OnParameterChanged.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference, parameter });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Raises OnScanResponse, which is marked AsynchronousCallback. The invokeId in element 0
        /// pairs the response with the request that started the scan.
        /// </summary>
        void IFrameApplicationCallbacks.OnScanResponseRequest(NestedHandleObject nestedHandleObject, string invokeId, string response)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousCallback)
            };
            // response travels as element 1 exactly as given; this method does no parsing or
            // validation.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmEvents.OnScanResponse.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { invokeId, response });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Raises OnOnlineStateChanged for dtmReference. The bool onlineState is boxed into the
        /// object array, so the receiving side has to unbox it as bool.
        /// </summary>
        void IFrameApplicationCallbacks.OnOnlineStateChangedRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference, bool onlineState)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousNotification)
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmEvents.OnOnlineStateChanged.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference, onlineState });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Raises OnChannelFunctionChanged with the DTM reference and the affected DtmChannel, in
        /// that order, as an AsynchronousNotification.
        /// </summary>
        void IFrameApplicationCallbacks.OnChannelFunctionChangedRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference, DtmChannel dtmChannel)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousNotification)
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmEvents.OnChannelFunctionChanged.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference, dtmChannel });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Raises OnFunctionChanged carrying only dtmReference as an AsynchronousNotification. It
        /// is one of several notifications in this class built the same way and differing only in
        /// signal and arguments.
        /// </summary>
        void IFrameApplicationCallbacks.OnFunctionChangedRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousNotification)
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmEvents.OnFunctionChanged.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Raises OnPrint for dtmReference, passing functionCall as element 1 without change.
        /// </summary>
        void IFrameApplicationCallbacks.OnPrintRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference, string functionCall)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousNotification)
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmEvents.OnPrint.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference, functionCall });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Raises OnProgress with title, percent and show as an AsynchronousNotification on
        /// ThreadModes.ThreadPool. percent is a short and is boxed as a short, so code that unboxes
        /// it must use short. Unboxing it directly as int throws InvalidCastException, for example
        /// a boxed 50 read as (int) fails.
        /// </summary>
        void IFrameApplicationCallbacks.OnProgressRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference, string title, short percent, bool show)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousNotification, ThreadModes.ThreadPool)
            };
            // Four arguments in fixed order: dtmReference, title, percent, show.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmEvents.OnProgress.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference, title, percent, show });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Raises OnNavigation for dtmReference as an AsynchronousNotification with a one-element
        /// argument array.
        /// </summary>
        void IFrameApplicationCallbacks.OnNavigationRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousNotification)
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmEvents.OnNavigation.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Raises OnErrorMessage with the DTM reference and the message text, as an
        /// AsynchronousNotification.
        /// </summary>
        void IFrameApplicationCallbacks.OnErrorMessageRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference, string errorMessage)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousNotification)
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmEvents.OnErrorMessage.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference, errorMessage });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Raises OnInvokedFunctionFinished as an AsynchronousCallback keyed by invokeId. The
        /// success flag in element 1 is boxed as bool.
        /// </summary>
        void IFrameApplicationCallbacks.OnInvokedFunctionFinishedRequest(NestedHandleObject nestedHandleObject, string invokeId, bool success)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousCallback)
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmEvents.OnInvokedFunctionFinished.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { invokeId, success });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Raises OnPreparedToRelease. Unlike every other method here, it does not pass its
        /// parameters as separate array elements. It first wraps dtmReference, persistentData and
        /// false into one Request signal parameter object.
        /// </summary>
        void IFrameApplicationCallbacks.OnPreparedToReleaseRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference, byte[] persistentData)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousCallback)
            };
            // Request is the signal parameter type brought in by the static imports at the top. It
            // is built with false as its third constructor argument, and persistentData is handed
            // over as the same array reference, not copied here.
            Request signalRequest = new Request(dtmReference, persistentData, false);
            // The argument array holds one element, the Request object, so receivers of this
            // signal read a single parameter object instead of indexed values.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmEvents.OnPreparedToRelease.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { signalRequest });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Raises OnUploadFinished. It also takes an ISignalConnector sender and passes it first to
        /// a CreateCallInformation overload that accepts a sender. Only this method and
        /// OnDownloadFinishedRequest pass a sender; all other calls use the overloads without one.
        /// </summary>
        void IFrameApplicationCallbacks.OnUploadFinishedRequest(ISignalConnector sender, NestedHandleObject nestedHandleObject, string invokeId, bool success)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousCallback)
            };
            // The signal request constant comes after sender here, and the argument array holds
            // invokeId and success in that order.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(sender,
                FDTSignals.IDtmEvents.OnUploadFinished.Request, nestedHandleObject,
                                        attributes, new object[]
                                            { invokeId, success });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Raises OnPreparedToReleaseCommunication for dtmReference as an AsynchronousCallback.
        /// Unlike OnPreparedToRelease, it passes the reference directly instead of wrapping it in a
        /// Request object.
        /// </summary>
        void IFrameApplicationCallbacks.OnPreparedToReleaseCommunicationRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousCallback)
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmEvents.OnPreparedToReleaseCommunication.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference });
            
            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Raises OnDownloadFinished through the sender-taking overload, mirroring
        /// OnUploadFinishedRequest with the OnDownloadFinished signal.
        /// </summary>
        void IFrameApplicationCallbacks.OnDownloadFinishedRequest(ISignalConnector sender, NestedHandleObject nestedHandleObject, string invokeId, bool success)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousCallback)
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(sender, FDTSignals.IDtmEvents.OnDownloadFinished.Request, nestedHandleObject,
                                        attributes, new object[]
                                            { invokeId, success });
            
            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Sends a synchronous UserDialog request carrying dtmReference and the userMessage string,
        /// and returns the answer as a string. A null result comes back as null through the cast.
        /// </summary>
        string IFrameApplicationCallbacks.UserDialogRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference, string userMessage)
        {
            // The default given is a complete FDT user message XML whose resultMessage is
            // buttonCancel. Code that reads this default therefore sees a Cancel answer.
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new SynchronousAttribute(),
                new DefaultReturnValueAttribute(@"<?xml version=""1.0"" encoding=""UTF-8""?>" +
                       "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" +
                       @"<FDTUserMessage messageType=""messageQuestion"" messageButtons=""buttonsOkCancel"" " +
                       @"messageDefault=""buttonCancel"" resultMessage=""buttonCancel"" title=""Information""></FDTUserMessage></FDT>")
            };
            // userMessage is forwarded unchanged as element 1; this method does not inspect its
            // content.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IFdtDialog.UserDialog.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference, userMessage });

            return (string)DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Sends a synchronous DeleteChild request for dtmReference and dtmChannel. A default of
        /// false is supplied, but the method is void, so the value SendAndExecute yields is not
        /// passed back to the caller.
        /// </summary>
        void IFrameApplicationCallbacks.DeleteChildRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference, DtmChannel dtmChannel)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new SynchronousAttribute(),
                new DefaultReturnValueAttribute(false)
            };
            // The channel is element 1, after the reference of the child being deleted.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IFdtTopology.DeleteChild.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference, dtmChannel });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Sends a synchronous MoveChild request. It has the same shape as DeleteChildRequest, with
        /// the target channel as the second argument.
        /// </summary>
        void IFrameApplicationCallbacks.MoveChildRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference, DtmChannel destinationDtmChannel)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new SynchronousAttribute(),
                new DefaultReturnValueAttribute(false)
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IFdtTopology.MoveChild.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference, destinationDtmChannel });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Sends a synchronous CreateChild request. It takes a DtmType, not a DtmReference, as
        /// element 0, and gives no DefaultReturnValueAttribute, only outgoing and synchronous.
        /// </summary>
        void IFrameApplicationCallbacks.CreateChildRequest(NestedHandleObject nestedHandleObject, DtmType dtmType, DtmChannel dtmChannel)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new SynchronousAttribute()
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IFdtTopology.CreateChild.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmType, dtmChannel });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Sends a synchronous GetParentNodes request for dtmReference. The given default is an XML
        /// document with an empty DtmParentList. As with the other void topology calls, nothing
        /// from SendAndExecute reaches the caller.
        /// </summary>
        void IFrameApplicationCallbacks.GetParentNodesRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new SynchronousAttribute(),
                new DefaultReturnValueAttribute(@"<?xml version=""1.0""?><FDT xmlns=""x-schema:DTMSystemTagListSchema.xml"">" +
                    "<DtmParentList></DtmParentList></FDT>")

            };
            // Only dtmReference is passed; the parent list itself is not built here.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IFdtTopology.GetParentNodes.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Sends a synchronous GetDtmForSystemTag request for dtmReference, with neither a default
        /// value nor a required return value among its attributes.
        /// </summary>
        void IFrameApplicationCallbacks.GetDtmForSystemTagRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new SynchronousAttribute()
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IFdtTopology.GetDtmForSystemTag.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Sends a synchronous GetChildNodes request for dtmReference and dtmChannel. The given
        /// default is an XML document with an empty DtmChildList.
        /// </summary>
        void IFrameApplicationCallbacks.GetChildNodesRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference, DtmChannel dtmChannel)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new SynchronousAttribute(),
                new DefaultReturnValueAttribute(@"<?xml version=""1.0""?><FDT xmlns=""x-schema:DTMSystemTagListSchema.xml"">" +
                    "<DtmChildList></DtmChildList></FDT>")
            };
            // The channel goes in element 1 so the child lookup is scoped to that channel of the
            // referenced DTM.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IFdtTopology.GetChildNodes.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference, dtmChannel });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Sends a synchronous GetDtmInfoList request with no arguments, using the
        /// CreateCallInformation overload without an argument array.
        /// </summary>
        void IFrameApplicationCallbacks.GetDtmInfoListRequest(NestedHandleObject nestedHandleObject)
        {
            // The default value is one fixed XML document assembled from string literals joined
            // with +. Each piece is appended as written, with no separator added between them.
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new SynchronousAttribute(),
                new DefaultReturnValueAttribute(
                    @"<?xml version=""1.0""?>" +
                    "<FDT xmlns=\"x-schema:DTMParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"" +
                    @"fdt:storageState=""persistent"" fdt:dataSetState=""default "">" +
                    @"<fdt:DtmDeviceType >" +
                     @"<fdt:VersionInformation name=""default"" vendor=""default Vendor name"" version=""1.0"" date=""2009-01-31""" +
                    @"descriptor=""Bus coupler""/>" +
                    "<fdt:BusCategories>" +
                    @"<fdt:BusCategory busCategory=""000000-0000-0000-0000-0000000""/>" +
                    "</fdt:BusCategories>" +
                    "</fdt:DtmDeviceType>" +
                    @"<DtmDevice fdt:tag=""00PGH10EC001"">" +
                    "<fdt:ChannelReferences>" +
                    @"<fdt:ChannelReference idref=""Binary input""/>" +
                    "</fdt:ChannelReferences>" +
                    "</DtmDevice>" +
                    "</FDT>")
            };
            // Only the signal, the handle and the attributes are given, so the call information
            // has no argument list for this request.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IFdtTopology.GetDtmInfoList.Request,
                                            nestedHandleObject, attributes);

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Sends a synchronous ReleaseDtmForSystemTag request. dtmInstance is of the aliased
        /// DtmAccessService.DtmInstance type, not a DtmReference, and false is the given default.
        /// </summary>
        void IFrameApplicationCallbacks.ReleaseDtmForSystemTagRequest(NestedHandleObject nestedHandleObject, DtmInstance dtmInstance)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new SynchronousAttribute(),
                new DefaultReturnValueAttribute(false)
            };
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IFdtTopology.ReleaseDtmForSystemTag.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmInstance });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Asks to close the control identified by invokeId as an AsynchronousRequest with a
        /// required return value, and returns the result as bool. A null or non-bool result throws
        /// on the cast.
        /// </summary>
        bool IFrameApplicationCallbacks.CloseActiveXControlRequest(NestedHandleObject nestedHandleObject, string invokeId)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousRequest),
                new DefaultReturnValueAttribute(false),
                new ReturnValueRequiredAttribute()
            };
            // invokeId is the only argument; no DtmReference is sent with this request.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IFdtActiveX.CloseActiveXControlRequest.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { invokeId });

            return (bool)DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        /// <summary>
        /// Asks to open a control for dtmReference with the given functionCall, using the same
        /// attributes as CloseActiveXControlRequest, and returns the result as bool.
        /// </summary>
        bool IFrameApplicationCallbacks.OpenActiveXControlRequest(NestedHandleObject nestedHandleObject, DtmReference dtmReference, string functionCall)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new AsynchronousAttribute(AsynchronousCallType.AsynchronousRequest),
                new DefaultReturnValueAttribute(false),
                new ReturnValueRequiredAttribute()
            };
            // The argument order is dtmReference, then functionCall.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IFdtActiveX.OpenActiveXControlRequest.Request,
                                            nestedHandleObject, attributes,
                                            new object[] { dtmReference, functionCall});

            return (bool)DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }

        /// <summary>
        /// Sends an OnAuditTrailEvent signal synchronously with dtmReference and logEntry. This
        /// method is public rather than an explicit IFrameApplicationCallbacks implementation, so
        /// it can be called directly on a FrameApplicationCallbacks reference. No default value is
        /// given for it.
        /// </summary>
        public void OnAuditTrailEvent(NestedHandleObject nestedHandleObject, DtmReference dtmReference, string logEntry)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new SynchronousAttribute()
            };

            // The signal comes from FDTSignals.IDtmAuditTrailEvents, not from the IDtmEvents group
            // used by the other notifications.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmAuditTrailEvents.OnAuditTrailEvent.Request,
                                        nestedHandleObject, attributes,
                                        new object[] { dtmReference,logEntry });

            DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }

        /// <summary>
        /// Sends OnEndTransaction synchronously for dtmReference and returns the result as bool.
        /// Its default is not a literal; it comes from
        /// DefaultReturnValues.IDtmAuditTrailEvents.OnEndTransaction, so changing that shared value
        /// changes this call's default too.
        /// </summary>
        public bool OnEndTransaction(NestedHandleObject nestedHandleObject, DtmReference dtmReference)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new SynchronousAttribute(),
                new DefaultReturnValueAttribute(DefaultReturnValues.IDtmAuditTrailEvents.OnEndTransaction)
            };

            // The argument array holds only dtmReference, matching OnStartTransaction.
            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmAuditTrailEvents.OnEndTransaction.Request,
                                        nestedHandleObject, attributes,
                                        new object[] { dtmReference });

            return (bool)DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }

        /// <summary>
        /// Sends OnStartTransaction synchronously for dtmReference and returns a bool. Its default
        /// comes from DefaultReturnValues.IDtmAuditTrailEvents.OnStartTransaction. Like the other
        /// bool casts, a null result throws NullReferenceException.
        /// </summary>
        public bool OnStartTransaction(NestedHandleObject nestedHandleObject, DtmReference dtmReference)
        {
            Attribute[] attributes = new Attribute[]
            {
                new FDTOutgoingAttribute(),
                new SynchronousAttribute(),
                new DefaultReturnValueAttribute(DefaultReturnValues.IDtmAuditTrailEvents.OnStartTransaction)
            };

            CallRuntimeInformation callRuntimeInformation = CreateCallInformation(FDTSignals.IDtmAuditTrailEvents.OnStartTransaction.Request,
                                        nestedHandleObject, attributes,
                                        new object[] { dtmReference });

            // The cast requires SendAndExecute to yield a boxed bool; any other type throws
            // InvalidCastException.
            return (bool)DTMStateMachine.SendAndExecute(callRuntimeInformation.DTMStateMachineSignal, callRuntimeInformation);
        }
        #endregion
    }
}
