/*
 * Tracks dataset locks that UI plugins hold per device node. InitLock opens a dataset transaction
 * monitor and records it under the node and the plugin instance. ExitLock and Cleanup pop those
 * monitors again, drop node entries that become empty and close the monitors outside the
 * dictionary lock. Release closes whatever is still held. Monitors per instance form a stack, so
 * each ExitLock undoes the most recent InitLock of that instance on that node.
 */
namespace ZenbeFen.FdiDtm.FdiLayer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ZenbeFen.Infrastructure.LightInject;
    using ZenbeFen.FdiDtm.Core;
    using ZenbeFen.FdiDtm.DatasetManagement;
    using Fdi;
    using Fdi.DeviceAccess;

    internal class UipLockController : DtmServiceComponent
    {
        /// <summary>
        /// Resolved lazily, so the dataset lock controller is created only on first use.
        /// </summary>
        private DatasetLockController DatasetLockController => _DatasetLockController.Value;

        public UipLockController([Inject] IDtmEnvironment env, [Inject] Lazy<DatasetLockController> datasetLockController) : 
            base(env)
        {
            _DatasetLockController = datasetLockController;
            // The custom comparer makes two NodeSpecifier values the same key when their NodePath
            // and UseOnline match, whether or not they are the same object.
            _UipLocks = new Dictionary<NodeSpecifier, UipLock>(new NodeComparer());
        }
        private readonly Lazy<DatasetLockController> _DatasetLockController;
        private readonly Dictionary<NodeSpecifier, UipLock> _UipLocks;

        public void InitLock(NodeSpecifier node, string lockContext, Guid instanceId)
        {
            // The monitor is opened before the dictionary is touched. A monitor that is not Idle
            // is closed again before the exception, so a refused lock leaves nothing open.
            var monitor = DatasetLockController.OpenDatasetTransactionMonitor(null);
            if (monitor.State != DatasetTransactionState.Idle)
            {
                DatasetLockController.CloseDatasetTransactionMonitor(monitor);
                throw new FdiAlreadyLockedException("The dataset could not be locked. No dataset modifications are allowed.");
            }

            lock (_UipLocks)
            {
                // A second InitLock on a node that is already locked adds a reference; the
                // original lockContext is kept and the new one is ignored.
                if (_UipLocks.TryGetValue(node, out var uipLock))
                {
                    uipLock.AddReference(monitor, instanceId);
                }
                else
                {
                    _UipLocks.Add(node, new UipLock(monitor, lockContext, instanceId));
                }
            }
        }
        public void ExitLock(NodeSpecifier node, Guid instanceId)
        {
            IDatasetTransactionMonitor monitor = null;
            lock (_UipLocks)
            {
                if (_UipLocks.TryGetValue(node, out var uipLock))
                {
                    // RemoveReference returns true once no instance references the node any more.
                    // Only then is the node entry removed.
                    if (uipLock.RemoveReference(instanceId, out monitor))
                    {
                        _UipLocks.Remove(node);
                    }
                }
                else
                {
                    // An unknown node is an error, but an unknown instance on a known node is not:
                    // monitor stays null and nothing is closed.
                    throw new FdiInvalidStateException("The node has not been locked");
                }
            }
            // Closing happens outside the dictionary lock, so the controller is not called while
            // _UipLocks is held.
            if (monitor != null)
            {
                DatasetLockController.CloseDatasetTransactionMonitor(monitor);
            }
        }
        public bool IsLocked()
        {
            lock (_UipLocks)
            {
                // True while any node still has an entry; entries are removed as soon as their
                // last instance reference goes.
                return _UipLocks.Any();
            }
        }

        /// <summary>
        /// The Uip Instance is going to be released and all locks may be freed.
        /// </summary>
        /// <param name="instanceId"></param>
        public void Cleanup(Guid instanceId)
        {
            // Every monitor the instance holds on each node is released here, and node entries
            // that become empty are removed from the dictionary.
            var monitors = new List<IDatasetTransactionMonitor>();
            var emptyNodes = new List<NodeSpecifier>();
            lock (_UipLocks)
            {
                foreach (var uipLock in _UipLocks)
                {
                    bool empty;
                    IDatasetTransactionMonitor monitor;
                    // Pops until the instance has no monitors left. Example: instance A holds two
                    // monitors and B holds one. The first pop returns a monitor and the node is
                    // not empty. The second pop removes A's entry, B remains, so the loop
                    // continues. The third pop finds no A and returns null, which ends the loop.
                    do
                    {
                        empty = uipLock.Value.RemoveReference(instanceId, out monitor);
                        if (monitor != null)
                        {
                            monitors.Add(monitor);
                        }
                    } while (monitor != null && !empty);
                    if (empty)
                    {
                        emptyNodes.Add(uipLock.Key);
                    }
                }
                // Removal happens after the enumeration, because changing a Dictionary inside its
                // own foreach throws InvalidOperationException.
                foreach (var node in emptyNodes)
                {
                    _UipLocks.Remove(node);
                }
            }
            // Monitors are closed only after the lock is released, the same ordering that ExitLock
            // uses.
            foreach (var monitor in monitors)
            {
                DatasetLockController.CloseDatasetTransactionMonitor(monitor);
            }
        }

        public override void Release()
        {
            if (IsLocked())
            {
                List<UipLock> uipLocks;
                lock (_UipLocks)
                {
                    // A snapshot is taken under the lock, so the logging and closing below do not
                    // run while the dictionary lock is held.
                    uipLocks = _UipLocks.Values.ToList();
                }
                foreach (var uipLock in uipLocks)
                {
                    // Each entry still present at this point is logged with the context given to
                    // the InitLock that created it.
                    Logger.LogError(this, "Not all UIPs have released their locks. Uips InitLock context: {0}", uipLock.LockContext);
                    foreach (var dtm in uipLock.AllDatasetTransactionMonitors)
                    {
                        DatasetLockController.CloseDatasetTransactionMonitor(dtm);
                    }
                }
            }
            base.Release();
        }

        /// <summary>
        /// Reference record for one node. For each plugin instance it keeps a stack of the monitors
        /// that instance opened, and the first caller's lock context.
        /// </summary>
        private class UipLock
        {
            public UipLock(IDatasetTransactionMonitor datasetTransactionMonitor, string lockContext, Guid instanceId)
            {
                LockContext = lockContext;
                _InstanceLocks = new Dictionary<Guid, List<IDatasetTransactionMonitor>>
                {
                    { instanceId, new List<IDatasetTransactionMonitor>() { datasetTransactionMonitor } }
                };
            }
            public string LockContext { get; }
            /// <summary>
            /// Returns a flattened copy built under the lock, so callers can enumerate it while
            /// other threads change the references.
            /// </summary>
            public IEnumerable<IDatasetTransactionMonitor> AllDatasetTransactionMonitors
            {
                get
                {
                    var monitors = new List<IDatasetTransactionMonitor>();
                    lock (_InstanceLocks)
                    {
                        foreach (var monitor in _InstanceLocks.Values)
                        {
                            foreach (var m in monitor)
                            {
                                monitors.Add(m);
                            }
                        }
                    }
                    return monitors;
                }
            }
            public void AddReference(IDatasetTransactionMonitor datasetTransactionMonitor, Guid instanceId)
            {
                lock (_InstanceLocks)
                {
                    if (_InstanceLocks.ContainsKey(instanceId))
                    {
                        _InstanceLocks[instanceId].Add(datasetTransactionMonitor);
                    }
                    else
                    {
                        _InstanceLocks.Add(instanceId, new List<IDatasetTransactionMonitor>() { datasetTransactionMonitor });
                    }
                }
            }
            public bool RemoveReference(Guid instanceId, out IDatasetTransactionMonitor datasetTransactionMonitor)
            {
                lock (_InstanceLocks)
                {
                    if (_InstanceLocks.ContainsKey(instanceId))
                    {
                        var list = _InstanceLocks[instanceId];
                        // Last-in, first-out: the most recently added monitor is handed back. The
                        // instance entry is dropped when this was its only monitor.
                        datasetTransactionMonitor = list.Last();
                        if (list.Count == 1)
                        {
                            _InstanceLocks.Remove(instanceId);
                        }
                        else
                        {
                            list.RemoveAt(list.Count - 1);
                        }
                    }
                    else
                    {
                        datasetTransactionMonitor = null;
                    }

                    // Reports whether any instance is left at all, so it can return true even when
                    // instanceId was not present.
                    return (_InstanceLocks.Count == 0);
                }
            }
            private readonly Dictionary<Guid, List<IDatasetTransactionMonitor>> _InstanceLocks;
        }

        /// <summary>
        /// Key equality for _UipLocks; NodePath must not be null, or Equals and GetHashCode throw.
        /// </summary>
        private class NodeComparer : IEqualityComparer<NodeSpecifier>
        {
            public bool Equals(NodeSpecifier x, NodeSpecifier y)
            {
                return (x.UseOnline == y.UseOnline && x.NodePath.Equals(y.NodePath));
            }
            public int GetHashCode(NodeSpecifier obj)
            {
                // Matches Equals: NodePath and UseOnline together form the hash, so equal nodes
                // always share a bucket.
                return obj.NodePath.GetHashCode() ^ obj.UseOnline.GetHashCode();
            }
        }
    }
}
