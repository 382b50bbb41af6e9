/*
 * Defines a manager signal that carries two outcome sub-signals, "Succeeded" and "Failed", each
 * built with the manager signal as its parent. Code holding a manager signal reaches its outcomes
 * through the Succeeded and Failed properties, and the signal reports its type as Managers.
 */
using System;
using ZenbeFen.DtmAdapter.BrinoLin.Services.DtmManagement.GenericTypes;

namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals
{
    internal class ExecutionSucceededSignal : HostSubSignal
    {
        internal ExecutionSucceededSignal(string signalName, HostSignal parentSignal) : base(signalName, parentSignal) { }
    }

    internal class ExecutionFailedSignal : HostSubSignal
    {
        internal ExecutionFailedSignal(string signalName, HostSignal parentSignal) : base(signalName, parentSignal) { }
    }

    internal class HostManagerSignal : HostSignal
    {
        private ExecutionSucceededSignal _ExecutionSucceededSignal = null;
        private ExecutionFailedSignal _ExecutionFailedSignal = null;

        /// <summary>
        /// Each instance creates its own pair of sub-signals once, here; the properties below
        /// return these same objects for the signal's whole life.
        /// </summary>
        internal HostManagerSignal(string signalName, Type signalInterface, Type[] methodArgumentsTypes) : base(signalName, signalInterface, methodArgumentsTypes)
        {
            _ExecutionFailedSignal = new ExecutionFailedSignal("Failed", this);
            _ExecutionSucceededSignal = new ExecutionSucceededSignal("Succeeded", this);
        }

        public ExecutionSucceededSignal Succeeded
        {
            get
            {
                return this._ExecutionSucceededSignal;
            }
        }
        public ExecutionFailedSignal Failed
        {
            get
            {
                return this._ExecutionFailedSignal;
            }
        }

        public override HostSignalType GetSignalType()
        {
            return HostSignalType.Managers;
        }

        /// <summary>
        /// Builds a log form from the base name and id; for example, a signal named Start with id 3
        /// prints "HostManagerSignal(Name: Start, SignalId: 3)".
        /// </summary>
        public override string ToString()
        {
            return "HostManagerSignal(Name: " + base.Name + ", SignalId: " + base.SignalId + ")";
        }
    }
}
