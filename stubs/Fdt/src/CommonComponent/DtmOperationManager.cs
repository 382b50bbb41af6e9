// Stands in for: FDT Common Components, Fdt.Dtm.CommonComponent.Contract.IDtmOperationController,
// Contract.DtmOperationInformation and Core.Managers.DtmOperationManager: the scheduler that runs DTM operations
// in named execution groups.
namespace Fdt.Dtm.CommonComponent.Contract
{
    using System;
    using System.Collections.Generic;
    using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

    /// <summary>Starts, waits for and cancels the operations of a DTM, grouped by execution group name.</summary>
    public interface IDtmOperationController
    {
        void Start(string executionGroupName, DtmOperation operation, DtmOperationExecutionType executionType, DtmOperationThreadType threadType);
        void Start(DtmOperation operation, DtmOperationExecutionType executionType, DtmOperationThreadType threadType = DtmOperationThreadType.Default);
        /// <summary>Waits until every operation (except the calling one) has completed.</summary>
        void WaitAll();
        /// <summary>Waits until the operations of the groups whose name matches have completed.</summary>
        void WaitAll(Func<string, bool> groupNameFilter);
        /// <summary>Requests cancellation of the operations of the matching groups.</summary>
        void CancelAll(Func<string, bool> groupNameFilter);
        void CancelAll(string executionGroupName);
        /// <summary>Ends the operations of the group as cancelled, also those that are running.</summary>
        void ForceCancelAll(string executionGroupName);
        void ClearExecutionGroups();
    }

    /// <summary>Names of the operations a controller holds, by kind of group.</summary>
    public sealed class DtmOperationInformation
    {
        public DtmOperationInformation(IEnumerable<string> parallelDtmOperations, IEnumerable<string> sequentialDtmOperations)
        {
            ParallelDtmOperations = new List<string>(parallelDtmOperations);
            SequentialDtmOperations = new List<string>(sequentialDtmOperations);
        }

        public IList<string> ParallelDtmOperations { get; }
        public IList<string> SequentialDtmOperations { get; }
    }
}

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
    using Fdt.Dtm.CommonComponent.Core.SignalExecution;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

    /// <summary>
    /// Runs operations on pool threads. In a sequential group an operation starts when the one before it has
    /// completed (a manual operation completes when it is set so); in a parallel group it starts at once.
    /// </summary>
    public class DtmOperationManager : IDtmOperationController
    {
        private sealed class Group
        {
            public bool Sequential;
            public readonly List<DtmOperation> Operations = new List<DtmOperation>();
            public DtmOperation Running;
        }

        private readonly object _Sync = new object();
        private readonly Dictionary<string, Group> _Groups = new Dictionary<string, Group>();
        private readonly IDtmLogger _Logger;
        private readonly DeadlockDetector _DeadlockDetector;
        private bool _Released;

        public DtmOperationManager(IDtmLogger logger, DeadlockDetector deadlockDetector, bool detectDeadlocks = true)
        {
            _Logger = logger;
            _DeadlockDetector = detectDeadlocks ? deadlockDetector : null;
            _DeadlockDetector?.Watch(GetCurrentStatus);
        }

        public void Start(DtmOperation operation, DtmOperationExecutionType executionType, DtmOperationThreadType threadType = DtmOperationThreadType.Default)
        {
            Start(operation?.Name, operation, executionType, threadType);
        }

        public void Start(string executionGroupName, DtmOperation operation, DtmOperationExecutionType executionType, DtmOperationThreadType threadType)
        {
            if (operation == null)
            {
                throw new ArgumentNullException(nameof(operation));
            }
            executionGroupName = executionGroupName ?? string.Empty;
            bool runNow;
            lock (_Sync)
            {
                if (_Released)
                {
                    throw new FdtInvalidStateException("The operation controller is released.");
                }
                if (!_Groups.TryGetValue(executionGroupName, out var group))
                {
                    group = new Group { Sequential = executionType.IsSequential() };
                    _Groups.Add(executionGroupName, group);
                }
                operation.GroupName = executionGroupName;
                operation.MarkScheduled();
                group.Operations.Add(operation);
                operation.Finished += OnFinished;
                runNow = !group.Sequential || group.Running == null;
                if (group.Sequential && runNow)
                {
                    group.Running = operation;
                }
            }
            if (operation.IsCompleted)
            {
                OnFinished(operation);
            }
            else if (runNow)
            {
                Run(operation);
            }
        }

        public void WaitAll()
        {
            WaitAll(_ => true);
        }

        public void WaitAll(Func<string, bool> groupNameFilter)
        {
            var current = DtmOperation.Current;
            while (true)
            {
                DtmOperation[] pending;
                lock (_Sync)
                {
                    pending = _Groups.Where(g => groupNameFilter(g.Key)).SelectMany(g => g.Value.Operations)
                        .Where(o => o != current && !o.IsCompleted).ToArray();
                }
                if (pending.Length == 0)
                {
                    return;
                }
                foreach (var operation in pending)
                {
                    operation.AsyncWaitHandle.WaitOne();
                }
            }
        }

        public void CancelAll(string executionGroupName)
        {
            CancelAll(name => name == executionGroupName);
        }

        public void CancelAll(Func<string, bool> groupNameFilter)
        {
            foreach (var operation in Select(groupNameFilter))
            {
                operation.Cancel();
            }
        }

        public void ForceCancelAll(string executionGroupName)
        {
            foreach (var operation in Select(name => name == executionGroupName))
            {
                operation.Cancel();
                operation.Complete(null, new FdtOperationCancelledException($"The operation '{operation.Name}' was cancelled."));
            }
        }

        public void ClearExecutionGroups()
        {
            lock (_Sync)
            {
                _Groups.Clear();
            }
        }

        /// <summary>Names of the operations not yet completed.</summary>
        public DtmOperationInformation GetCurrentStatus()
        {
            lock (_Sync)
            {
                var pending = _Groups.Values.SelectMany(g => g.Operations.Where(o => !o.IsCompleted).Select(o => new { g.Sequential, o.Name })).ToArray();
                return new DtmOperationInformation(pending.Where(p => !p.Sequential).Select(p => p.Name), pending.Where(p => p.Sequential).Select(p => p.Name));
            }
        }

        /// <summary>Cancels what is left and refuses new operations.</summary>
        public void Release()
        {
            DtmOperation[] left;
            lock (_Sync)
            {
                _Released = true;
                left = _Groups.Values.SelectMany(g => g.Operations).ToArray();
                _Groups.Clear();
            }
            foreach (var operation in left)
            {
                operation.Cancel();
            }
            _DeadlockDetector?.Watch(null);
        }

        private DtmOperation[] Select(Func<string, bool> groupNameFilter)
        {
            lock (_Sync)
            {
                return _Groups.Where(g => groupNameFilter(g.Key)).SelectMany(g => g.Value.Operations).ToArray();
            }
        }

        private void Run(DtmOperation operation)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    operation.Execute();
                }
                catch (Exception exception)
                {
                    _Logger?.LogError(this, exception, "The operation '{0}' failed.", operation.Name);
                }
            });
        }

        private void OnFinished(DtmOperation operation)
        {
            DtmOperation next = null;
            lock (_Sync)
            {
                if (!_Groups.TryGetValue(operation.GroupName ?? string.Empty, out var group) || !group.Operations.Remove(operation))
                {
                    return;
                }
                if (group.Sequential && group.Running == operation)
                {
                    group.Running = next = group.Operations.FirstOrDefault();
                }
            }
            _DeadlockDetector?.OperationFinished();
            if (next != null)
            {
                Run(next);
            }
        }
    }
}

namespace Fdt.Dtm.CommonComponent.Core.SignalExecution
{
    using System;
    using System.Linq;
    using System.Threading;
    using Fdt.Dtm.CommonComponent.Contract;

    /// <summary>
    /// Watches the operations of a controller: when the same operations stay pending and none finishes for
    /// <see cref="Timeout"/>, it reports a possible deadlock.
    /// </summary>
    public sealed class DeadlockDetector : IDisposable
    {
        private readonly IDtmLogger _Logger;
        private readonly Action _PossibleDeadlockDetected;
        private readonly Action _UpdateExecutionHistory;
        private readonly Timer _Timer;
        private Func<DtmOperationInformation> _Status;
        private DateTime _LastFinished = DateTime.UtcNow;

        public DeadlockDetector(IDtmLogger logger, Action possibleDeadlockDetected, Action updateExecutionHistory)
        {
            _Logger = logger;
            _PossibleDeadlockDetected = possibleDeadlockDetected;
            _UpdateExecutionHistory = updateExecutionHistory;
            _Timer = new Timer(_ => Check(), null, Timeout, Timeout);
        }

        public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        internal void Watch(Func<DtmOperationInformation> status)
        {
            _Status = status;
        }

        internal void OperationFinished()
        {
            _LastFinished = DateTime.UtcNow;
            _UpdateExecutionHistory?.Invoke();
        }

        private void Check()
        {
            var status = _Status?.Invoke();
            if (status == null || DateTime.UtcNow - _LastFinished < Timeout)
            {
                return;
            }
            if (status.ParallelDtmOperations.Concat(status.SequentialDtmOperations).Any())
            {
                _Logger?.LogWarning(this, "Possible deadlock: no operation finished for {0}.", Timeout);
                _PossibleDeadlockDetected?.Invoke();
            }
        }

        public void Dispose()
        {
            _Timer.Dispose();
        }
    }
}
