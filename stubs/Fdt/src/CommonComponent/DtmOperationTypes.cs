// Stands in for: FDT Common Components, the execution and thread types of DTM operations
// (Fdt.Dtm.CommonComponent.Contract.DtmOperations, Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations).
namespace Fdt.Dtm.CommonComponent.Contract.DtmOperations
{
    /// <summary>How the operations of one execution group run relative to each other.</summary>
    public enum DtmOperationExecutionType
    {
        /// <summary>One after another: the next starts when the previous one has completed.</summary>
        Synchronous,
        /// <summary>All at once.</summary>
        Asynchronous,
        /// <summary>One after another (the same value as Synchronous: the parts name it either way).</summary>
        Sequentially = Synchronous,
        /// <summary>One after another (the same value as Synchronous).</summary>
        DtmSequential = Synchronous,
        /// <summary>All at once.</summary>
        DtmParallel,
        /// <summary>All at once, without tracking of the caller.</summary>
        NoInformationFlow,
    }
}

namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
    using Fdt.Dtm.CommonComponent.Contract.DtmOperations;

    /// <summary>Kind of thread an operation needs. This stand-in runs every kind on pool threads.</summary>
    public enum DtmOperationThreadType
    {
        Default,
        Any,
        Background,
        DtmMainThread,
        DtmChangeState,
        UI,
        UiFunction,
        WinForms,
    }

    /// <summary>Life cycle of a DTM operation.</summary>
    public enum DtmOperationStatus
    {
        Created,
        Scheduled,
        Executing,
        Completed,
        Failed,
        Cancelled,
    }

    internal static class DtmOperationExecutionTypeExtensions
    {
        internal static bool IsSequential(this DtmOperationExecutionType type)
        {
            return type == DtmOperationExecutionType.Synchronous || type == DtmOperationExecutionType.Sequentially || type == DtmOperationExecutionType.DtmSequential;
        }
    }
}
