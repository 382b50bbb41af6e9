using System;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace ZenbeFen.FdiDtm
{
    internal static class DtmOperationContinuationExtensions
    {
        /// <summary>
        /// Completes <paramref name="context"/> when <paramref name="operation"/> ends: with what
        /// <paramref name="continuation"/> makes of the finished operation, or with the operation's exception
        /// (also when the continuation throws).
        /// </summary>
        public static void StartAndContinueWith<TResult>(this DtmOperation operation, ManualDtmOperation<TResult> context, Func<DtmOperation, TResult> continuation)
        {
            operation.ContinueWith((previousOperation, _) =>
            {
                try
                {
                    if (previousOperation.TryGetResult(out Exception exception))
                    {
                        context.SetResult(continuation(previousOperation));
                    }
                    else
                    {
                        context.SetException(exception);
                    }
                }
                catch (Exception exception)
                {
                    context.SetException(exception);
                }
            });
        }
    }
}
