namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types
{
    /// <summary>How the host executes an incoming call: on the caller's thread, or queued.</summary>
    internal enum ExecutionType
    {
        Synchronous,
        Asynchronous,
    }
}
