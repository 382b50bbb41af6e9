namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents
{
    using System;

    /// <summary>
    /// Flags enum, but Executing is zero, so it cannot be tested with HasFlag; compare with
    /// equality instead.
    /// </summary>
    [Flags]
    internal enum ExecutionInterruptionReason
    {
        Executing = 0x00,
        Finished = 0x01,
        SynchronousNestedCall = 0x02,
        FatalError = 0x04,
        /// <summary>
        /// Other names of Finished and SynchronousNestedCall, as ExecutionResult reads them.
        /// </summary>
        FunctionFinished = Finished,
        WantSynchronousCall = SynchronousNestedCall,
    }
}
