/*
 * Holds back an outgoing connect request after an abort event. ExecuteInternal watches synchronous
 * calls for OnAbort and sets a flag. When that flag is set and a ConnectRequest passes
 * ExecuteRequest, the filter checks the configured protocols and tests the request's protocol id.
 * On a match, it sleeps the calling thread for the configured number of seconds and then clears
 * the flag. The request is always returned unchanged, so it goes on after the delay; the abort
 * must be seen before the connect for any delay to happen.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple
{
    using DTMStateMachine = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
    using static ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtCommunicationDataContainer.Outgoing;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Text;
    using global::Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using System;

    #region Definition
    /// <summary>
    /// Filter for connection.
    /// 
    /// Filter performs additional 60 sec delay after OnAbort.
    /// </summary>
    internal sealed class DelayBeforeConnectAfterAbort : SimpleFilterBase
    {
        /// <summary>
        /// Name of the filter.
        /// </summary>
        private static readonly string s_Name = typeof(DelayBeforeConnectAfterAbort).Name;
        /// <summary>
        /// Built once in the constructor from the delay; it is logged and returned by ToString.
        /// </summary>
        private readonly string _Description;
        private readonly Protocols _SupportedProtocols;
        /// <summary>
        /// The initializer of 60 is always overwritten by the constructor's delaySec.
        /// </summary>
        private readonly int _DelaySec = 60;
        private bool _OnAbortDetected;
        /// <summary>
        /// Only set while the Profubus bit is configured; otherwise it stays false and no delay
        /// ever happens.
        /// </summary>
        private bool _IsProfibusDetected;

        /// <summary>
        /// Protocols attached with filter. 
        /// </summary>
        [Flags]
        public enum Protocols
        {
            /// <summary>
            /// Flag values, so both protocols can be passed together as 3.
            /// </summary>
            HART = 1, Profubus = 2
        }

        /// <summary>
        /// DelayBeforeConnectAfterAbort constructor.
        /// </summary>
        public DelayBeforeConnectAfterAbort(IDtmAdapterEnvironment env, string invariantFrameName, System.Version frameVersion, int delaySec, Protocols protocol)
            : base(env, invariantFrameName, frameVersion, "not used")
        {
            Log.Info(this, $"Filter '{s_Name}' included");
            // Seconds, not milliseconds; a delaySec of 5 later gives Thread.Sleep(5000).
            _DelaySec = delaySec;
            _SupportedProtocols = protocol;
            _OnAbortDetected = false;
            _IsProfibusDetected = false;
            _Description =
                $"After processing OnAbort() makes before ConnctRequest() make delay {_DelaySec.ToString()} sec{Environment.NewLine}After processing OnConnectRequest() reacts on OnConnectRequest() only after next OnAbort()";
            Log.Warn(this, $"Filter description '{_Description}'");
        }

        /// <summary>
        /// String representation as description for frame editor.
        /// </summary>
        public override string ToString()
        {
            return _Description;
        }
        protected override object ExecuteInternal(CallRuntimeInformation syncCall)
        {
            // Only the OnAbort signal arms the delay; every call still goes on to the base filter.
            if (syncCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IFdtCommunicationEvents.Incoming.OnAbort.Request)
            {
                Log.Warn(this, $"Filter {"OnAbort() detected"}:");
                _OnAbortDetected = true;
            }
            return base.ExecuteInternal(syncCall);
        }

        protected override CallRuntimeInformation ExecuteRequest(ManualDtmOperation<object> requestId, CallRuntimeInformation requestCall)
        {
            // Without a prior OnAbort, every request passes straight through.
            if (_OnAbortDetected)
            {
                if (requestCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IFdtCommunication.Outgoing.ConnectRequest.Request)
                {
                    if ((_SupportedProtocols & Protocols.Profubus) == Protocols.Profubus)
                    {
                        // The first destination parameter is read as the connect request's
                        // parameters to get its protocol id.
                        var param = requestCall.DestinationMethodParameters[0] as ConnectRequest.Request;
                        // The id is upper-cased before the exact comparison with the fixed id
                        // string, so lower-case ids also match; a non-matching id resets the flag
                        // to false.
                        _IsProfibusDetected = (param.ProtocolId.ToUpper() == "036D1499-387B-11D4-86E1-00E0987270B9");

                        if (_IsProfibusDetected == true)
                        {
                            Log.Warn(this, $"Filter {s_Name}: Protocol 'Profibus' detected");
                        }
                    }


                    // The HART bit only produces a warning and never leads to a delay.
                    if ((_SupportedProtocols & Protocols.HART) == Protocols.HART)
                    {
                        Log.Warn(this, $"Filter {s_Name}: Protocol 'HART' not supported");
                    }


                    if (_IsProfibusDetected == true)
                    {
                        Log.Warn(this, $"Filter {s_Name}: Detected ConnectRequest() after OnAbort(). Making additional delay {_DelaySec.ToString()} sec.");
                        // Blocks the thread running this request; with the default of 60 this is
                        // 60000 ms.
                        System.Threading.Thread.Sleep(1000 * _DelaySec);
                        // Clearing here means only the first matching connect after an abort is
                        // delayed, while a non-matching connect leaves the abort flag armed.
                        _OnAbortDetected = false;
                    }
                }
            }
            // Every path returns the call unchanged, so this filter delays but never rejects.
            return requestCall;
        }
    }
    #endregion
}
