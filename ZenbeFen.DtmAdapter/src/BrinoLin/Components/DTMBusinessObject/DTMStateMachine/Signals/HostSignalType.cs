/*
 * Enumerates four host signal kinds with explicit integer values zero to three.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals
{
    enum HostSignalType : int
    {
        FDT = 0,
        BrinoLin = 1,
        Internal = 2,
        Managers = 3
    }
}
