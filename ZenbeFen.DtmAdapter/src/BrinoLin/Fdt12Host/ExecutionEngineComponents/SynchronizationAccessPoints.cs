namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents
{
    /// <summary>
    /// The places in the execution engine where a call enters or leaves the engine's synchronization; the number is
    /// logged with the call so that a trace shows where a thread held or waited for the engine.
    /// </summary>
    internal static class SynchronizationAccessPoints
    {
        public const int EntryToSync = 1;
        public const int EntryToSyncError = 2;
        public const int EntryToAsync = 3;
        public const int AsyncOutgoingCall = 4;
        public const int AsyncOutgoingCallResult = 5;
        public const int AsyncOutgoingCallResultError = 6;
        public const int SyncWaitForOutgoingCall = 7;
        public const int SyncResumeParkedThread = 8;
        public const int PerformSyncViaGUIApp = 9;
        public const int PerformSyncViaGUIThead = 10;
        public const int RethrowException = 11;
    }
}
