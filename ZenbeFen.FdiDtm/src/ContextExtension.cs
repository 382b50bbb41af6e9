/*
 * Forwards the outcome of one manual DTM operation to another: once the child operation finishes,
 * its result or its exception is copied onto the parent operation.
 */
using System;
using ZenbeFen.FdiDtm.Core.Extensions;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace ZenbeFen.FdiDtm
{
    internal static class ContextExtension
    {
        public static void PropagateResultTo<TResult>(this ManualDtmOperation<TResult> context, ManualDtmOperation<TResult> parentContext)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            // A null parent is allowed and means nothing is forwarded, while a null context throws
            // before this check is reached.
            if (parentContext != null)
                context.ContinueWith((previousOperation, _) =>
                                       {
                                           if (previousOperation.TryGetResult(out TResult result, out var exception))
                                               parentContext.SetResult(result);
                                           else
                                               parentContext.SetException(exception);
                                       });
        }
    }
}
