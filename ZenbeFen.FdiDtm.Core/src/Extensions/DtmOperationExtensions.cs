using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace ZenbeFen.FdiDtm.Core.Extensions
{
    /// <summary>Operation helpers used with the execution groups of the DTM services.</summary>
    public static class DtmOperationExtensions
    {
        /// <summary>
        /// Completes a manual operation whatever state its begin action left it in: it is marked executing
        /// first if it never was, and an operation that has already ended is left as it is.
        /// </summary>
        public static void SetCompletedWithStateWorkaround(this ManualDtmOperation operation)
        {
            if (operation.IsCompleted)
            {
                return;
            }
            if (operation.Status != DtmOperationStatus.Executing)
            {
                operation.SetExecuting();
            }
            operation.SetCompleted();
        }

        /// <summary>Waits until the operations of <paramref name="group"/> have completed.</summary>
        public static void WaitAll(this IDtmOperationController controller, DtmOperationExecutionGroup group)
        {
            controller.WaitAll(name => name == group.Name);
        }

        /// <summary>Ends every operation of <paramref name="group"/> as cancelled.</summary>
        public static void ForceCancelAll(this IDtmOperationController controller, DtmOperationExecutionGroup group)
        {
            controller.ForceCancelAll(group.Name);
        }
    }
}
