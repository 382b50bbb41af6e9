/*
 * Routes outgoing calls from the FDT side into the DTM state machine. The adapter holds one
 * SignalSplitter, passed in by injection. It hands that splitter to the communication and
 * frame-application callback objects it builds, so those callbacks and Execute feed the same state
 * machine. Execute accepts only response signals: it maps each one through MapSignalType and
 * passes the result, with the call identifier and runtime information, to SendAndExecute. Request
 * signals and any other type end in a contract failure.
 */
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using Fdt.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using System;

using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDTOutgoingCallAdapter
{
    internal class FdtOutgoingCallAdapter : FdtOutgoingCallAdapterBase
    {
        /// <summary>
        /// Shared target for Execute and both callback objects; it is set once in the injecting
        /// constructor after a non-null check.
        /// </summary>
        private SignalSplitter _DTMStateMachine = null;

        /// <summary>
        /// Both callback objects are created in the injecting constructor around _DTMStateMachine
        /// and returned by the properties below; they stay null if the private constructor is used.
        /// </summary>
        private CommunicationCallbacks _CommunicationCallbacks = null;
        private FrameApplicationCallbacks _FrameApplicationCallbacks = null;

        internal override ICommunicationCallbacks CommunicationCallbacks
        {
            get { return _CommunicationCallbacks; }
        }

        internal override IFrameApplicationCallbacks FrameApplicationCallbacks
        {
            get { return _FrameApplicationCallbacks; }
        }

        internal override IDtmCallbacks DtmCallbacks
        {
            // Returns null instead of a callbacks object, so this adapter exposes no DTM callback
            // interface.
            get { return null; } // BrinoLin5 : not allowed;
        }

        public FdtOutgoingCallAdapter([Inject] SignalSplitter DTMStateMachine)
        {
            // Fails the contract before any field is set, so a null splitter never reaches the
            // callback objects.
            DbC.RequireParameterNotNull(this, DTMStateMachine);

            _DTMStateMachine = DTMStateMachine;

            // intererfaces for outgoing calls
            _CommunicationCallbacks = new CommunicationCallbacks(_DTMStateMachine);
            // _DTMStateMachine must already be assigned here, because both callbacks are built
            // from the field rather than from the parameter.
            _FrameApplicationCallbacks = new FrameApplicationCallbacks(_DTMStateMachine);
        }

        /// <summary>
        /// Private, so outside this class the adapter can only be built through the injecting
        /// constructor, which sets every field.
        /// </summary>
        private FdtOutgoingCallAdapter()
        {
        }

        //########################################################################
        #region FdtOutgoingCallAdapterBase Members

        public override void Execute(ManualDtmOperation<object> callIdentifier, CallRuntimeInformation callRuntimeInformation)
        {
            // Type test on the signal carried in the runtime information; only ResponseSignal
            // instances are mapped and sent on to the state machine.
            if (callRuntimeInformation.DTMStateMachineSignal is ResponseSignal)
            {
                HostSignal signal = MapSignalType(callRuntimeInformation);
                // Sends the mapped signal, which may differ from the one held in
                // callRuntimeInformation, together with the unchanged runtime information.
                _DTMStateMachine.SendAndExecute(signal, callIdentifier, callRuntimeInformation);
            }
            else if (callRuntimeInformation.DTMStateMachineSignal is RequestSignal)
            {
                // not allowed
                DbC.Fail(this, "Info: use for request signals properties for each required interface.");
            }
            else
            {
                // Reached for a signal that is neither a response nor a request, including a null
                // signal, since both is tests are false for null.
                DbC.Fail(this, "Signal must be type of ResponseSignal");
            }
        }

        #endregion

        //########################################################################

        
        private HostSignal MapSignalType(CallRuntimeInformation callRuntimeInformation)
        {
            HostSignal result = callRuntimeInformation.DTMStateMachineSignal;
            // Compares by reference, not by equality, against fixed response instances in
            // FDTSignals and InternalSignals. A match falls into its empty branch and is returned
            // unchanged; for example, FDTSignals.IDtm.Config.Response comes back as itself.
            if (object.ReferenceEquals(result, FDTSignals.IPersistXXX.InitNew.Response))
            {
            }
            else if (object.ReferenceEquals(result, FDTSignals.IPersistXXX.Load.Response))
            {
            }

            else if (object.ReferenceEquals(result, FDTSignals.IDtm.Environment.Response))
            {
            }
            else if (object.ReferenceEquals(result, FDTSignals.IDtm.InitNew.Response))
            {
                // no transition to distinguish between InitNew and Init in the state machine
            }
            else if (object.ReferenceEquals(result, FDTSignals.IDtm.Config.Response))
            {
                // no transition to distinguish between Init and Config in the state machine
            }
            else if (object.ReferenceEquals(result, FDTSignals.IDtm.SetCommunication.Response))
            {
            }
            else if (object.ReferenceEquals(result, FDTSignals.IDtm.ReleaseCommunication.Response))
            {
            }
            else if (object.ReferenceEquals(result, FDTSignals.IDtm.PrepareToDelete.Response))
            {
                // response without input
            }
            else if (object.ReferenceEquals(result, FDTSignals.IDtm.PrepareToRelease.Response))
            {
            }
            else if (object.ReferenceEquals(result, FDTSignals.IFdtCommunicationEvents.Incoming.OnAbort.Response))
            {

            }
            else if (object.ReferenceEquals(result, FDTSignals.IFdtCommunicationEvents.Incoming.OnConnectResponse.Response))
            {
            }
            else if (object.ReferenceEquals(result, FDTSignals.IFdtCommunicationEvents.Incoming.OnDisconnectResponse.Response))
            {
            }
            else if (object.ReferenceEquals(result, FDTSignals.IFdtCommunication.Incoming.ConnectRequest.Response))
            {
                // no transition to distinguish between OnConnect and Connect in the state machine
            }
            else if (object.ReferenceEquals(result, FDTSignals.IFdtCommunication.Incoming.DisconnectRequest.Response))
            {
                // no transition to distinguish between OnDisconnect and Disconnect in the state machine
            }
            else if (object.ReferenceEquals(result, FDTSignals.IFdtCommunication.Incoming.Abort.Response))
            {
            }
            else if (object.ReferenceEquals(result, FDTSignals.IFdtCommunicationEvents.Incoming.OnTransactionResponse.Response))
            {
            }
            else if (object.ReferenceEquals(result, ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.InternalSignals.Configuration.GetDtmType.Response))
            {
            }
            else
            {
                // Any response instance not named in the branches above is replaced by
                // ContinueSequenceExecution, while a signal that is not a response is returned as
                // given.
                if (result is ResponseSignal)
                {
                    // if a nosignal-response is omitted, then the user has authorized the operation
                    // i.e. user is coming back after triggering dtm-internal event, no request type event
                    result = InternalSignals.ContinueSequenceExecution;
                }

            }

            return result;
        }
    }
}
