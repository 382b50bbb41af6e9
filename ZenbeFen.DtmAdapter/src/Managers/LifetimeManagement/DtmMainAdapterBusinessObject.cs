using System;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host;
using ZenbeFen.FdiDtm.Core;

namespace ZenbeFen.DtmAdapter.Managers.LifetimeManagement
{
    /// <summary>
    /// The adapter's business object behind the FDT 1.2 host: the calls the frame makes (and the host's own internal
    /// ones) go to the manager that handles them; the calls the managers make to the frame go to the host's
    /// connector, which runs them through the host's outgoing scheduler; the host's response to such a call ends the
    /// operation that sent it (<see cref="SignalSplitter"/> waits on it for a result).
    /// </summary>
    internal sealed class DtmMainAdapterBusinessObject : ISignalConnector, IDtmService
    {
        private readonly IDtmAdapterEnvironment _Env;
        private readonly FDT12HostConnector _HostConnector;
        private SignalToManagerSplitter _Managers;

        public DtmMainAdapterBusinessObject(IDtmAdapterEnvironment env, LifetimeManager lifetimeManager, FDT12HostConnector hostConnector)
        {
            _Env = env;
            _HostConnector = hostConnector;
            _Managers = new SignalToManagerSplitter(lifetimeManager);
        }

        public void Execute(ManualDtmOperation<Object> callIdentifier, CallRuntimeInformation callRuntimeInformation)
        {
            if (callRuntimeInformation.DTMStateMachineSignal is ResponseSignal)
            {
                var failure = callRuntimeInformation.Exception;
                if (failure != null && !failure.IsSuccess())
                {
                    callIdentifier.SetException(failure);
                }
                else
                {
                    callIdentifier.SetResult(callRuntimeInformation.DestinationMethodParameters);
                }
            }
            else if (callRuntimeInformation.IsFDTIncoming() || callRuntimeInformation.IsInternalIncoming())
            {
                var managers = _Managers ?? throw new ObjectDisposedException(nameof(DtmMainAdapterBusinessObject));
                managers.Execute(callIdentifier, callRuntimeInformation);
            }
            else
            {
                _HostConnector.Execute(callIdentifier, callRuntimeInformation);
            }
        }

        /// <summary>After release no call of the frame reaches the managers any more.</summary>
        public void Release()
        {
            _Managers = null;
        }
    }
}
