/*
 * An AsyncHostSignal that passes its possibly null name, interface and argument types straight to
 * the base, reports HostSignalType.FDT, and prints itself by name.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals
{
    using System;
    using JetBrains.Annotations;
    
    internal sealed class HostFdtSignal : AsyncHostSignal
    {
        internal HostFdtSignal([CanBeNull] string signalName, [CanBeNull] Type signalInterface, [CanBeNull] Type[] methodArgumentsTypes) : base(signalName, signalInterface, methodArgumentsTypes)
        {
        }

        public override HostSignalType GetSignalType()
        {
            return HostSignalType.FDT;
        }

        public override string ToString()
        {
            // A null Name gives just the prefix text.
            return "HostFdtSignal: " + Name;
        }
    }
}
