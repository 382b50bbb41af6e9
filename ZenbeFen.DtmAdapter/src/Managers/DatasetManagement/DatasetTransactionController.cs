/*
 * Runs the start, commit and close callbacks of a dataset transaction as operations through the
 * base component's Start, all grouped under Core.ExG.Core.SyncDatasetTransactions. Starting yields
 * a LockResult through the operation's GetResult, while commit and close return nothing.
 */
using ZenbeFen.DtmAdapter.Core;
using static ZenbeFen.DtmAdapter.Core.ExG;
using ZenbeFen.Infrastructure.LightInject;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Exceptions;
using Fdt.Frame.Storage;
using System;
using System.Diagnostics.CodeAnalysis;

namespace ZenbeFen.DtmAdapter.Managers.DatasetManagement
{
    internal class DatasetTransactionController : DtmAdapterServiceComponent
    {
        public DatasetTransactionController ([Inject] IDtmAdapterEnvironment env)
            : base (env)
        {
        }

        public LockResult StartTransaction(Func<LockResult> startTransaction)
        {
            // The operation context passed to the lambda is ignored, so the callback runs with no
            // arguments and its LockResult becomes the operation result; the two trailing nulls
            // are passed to Start unchanged.
            var operation = Start<LockResult>(nameof(startTransaction), Core.ExG.Core.SyncDatasetTransactions, context => startTransaction(), null, null);
            return operation.GetResult();
        }

        public void CommitTransaction(Action commitTransaction)
        {
            // Unlike StartTransaction, this uses the non-generic Start and keeps no operation
            // object, so the caller gets no result back.
            Start(nameof(CommitTransaction), Core.ExG.Core.SyncDatasetTransactions, context => commitTransaction());
        }

        public void CloseTransaction(Action closeTransaction)
        {
            Start(nameof(CloseTransaction), Core.ExG.Core.SyncDatasetTransactions, context => closeTransaction());
        }
    }
}
