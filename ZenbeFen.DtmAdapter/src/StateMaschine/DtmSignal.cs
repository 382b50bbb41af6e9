/*
 * Signals sent to the DTM state machine, numbered 1 to 20. No member is 0, so default(DtmSignal)
 * matches no named value.
 */
namespace ZenbeFen.DtmAdapter.StateMaschine
{
    internal enum DtmSignal
    {
        CreatePersistency = 1,
        LoadPersistency = 2,
        SetEnvironment = 3,
        Initialize = 4,
        Configure = 5,
        SetLanguage = 6,
        PrepareToDelete = 7,
        PrepareToRelease = 8,
        Release = 9,
        SavePersistency = 10,
        GetParameters = 11,
        SetParameters = 12,
        GetFunctions = 13,
        InvokeFunctionRequest = 14,
        SetCommunication = 15,
        PrepareToReleaseCommunication = 16,
        ReleaseCommunication = 17,        
        PassTrough = 18,
        PassTroughOnline = 19,
        GetActiveXInformation = 20
    }
}
