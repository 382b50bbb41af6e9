/*
 * Passes host signal calls on to a lazily resolved ISignalConnector. A call runs either under an
 * operation the caller already owns or under a new manual operation that this class starts. A
 * result is read back only when the call is synchronous or asks for a return value.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine
{
    using System;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces;
    using ZenbeFen.DtmAdapter.Core;
    using JetBrains.Annotations;
    using ZenbeFen.Infrastructure.LightInject;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

    internal sealed class SignalSplitter : DtmAdapterServiceComponent
    {
        /// <summary>
        /// Lazy delays resolving the connector until SignalConnector is first read, instead of at
        /// construction.
        /// </summary>
        private readonly Lazy<ISignalConnector> _SignalConnector;
        public SignalSplitter([Inject] IDtmAdapterEnvironment env, [Inject] Lazy<ISignalConnector> signalConnector) : base(env)
        {
            _SignalConnector = signalConnector;
        }

        [NotNull]
        public ISignalConnector SignalConnector => _SignalConnector.Value;

        internal void SendAndExecute(HostSignal hostSignal, ManualDtmOperation<object> callIdentifier, CallRuntimeInformation call)
        {
            SignalConnector.Execute(callIdentifier, call);
        }

        internal object SendAndExecute(HostSignal hostSignal, CallRuntimeInformation call)
        {
            // The new operation is named by call.ToString(), and its body runs the connector with
            // that same operation.
            var operation = StartManual<object>(call.ToString(), ExG.Host.OutgoingFdtCalls, dtmOperation => SignalConnector.Execute(dtmOperation, call));
            object result = null;
            // only wait if synchronous mode or a return value is requested..
            if (call.IsSynchronous() || call.IsReturnValueRequired())
            {
                // get the result of the signal..
                var callResult = operation.GetResult() as object[];
                // Only a one-element object array yields a value; a null result, another type, or
                // an array of length 0 or 2 all leave result null.
                if (callResult?.Length == 1)
                {
                    result = callResult[0];
                }
            }

            return result;
        }
    }
}
