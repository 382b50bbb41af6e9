/*
 * Declares the contract shared by outgoing-call adapters: one Execute entry point that takes a
 * call identifier and its runtime information, plus three accessors for the callback interfaces an
 * adapter offers.
 */
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces;

using Fdt.Interfaces;

using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDTOutgoingCallAdapter
{
    internal abstract class FdtOutgoingCallAdapterBase : ISignalConnector
    {
        protected FdtOutgoingCallAdapterBase()
            : base()
        {
        }

        /// <summary>
        /// Implementations decide which signal kinds they accept; FdtOutgoingCallAdapter accepts
        /// only response signals.
        /// </summary>
        public abstract void Execute(ManualDtmOperation<Object> callIdentifier, CallRuntimeInformation callRuntimeInformation);

        internal abstract ICommunicationCallbacks CommunicationCallbacks { get; }

        internal abstract IFrameApplicationCallbacks FrameApplicationCallbacks { get; }
        /// <summary>
        /// May return null, as FdtOutgoingCallAdapter does.
        /// </summary>
        internal abstract IDtmCallbacks DtmCallbacks { get; }
    }
}
