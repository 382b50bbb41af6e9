/*
 * A keyed collection of InvokeActionInfo items looked up by their InvokeId, with a second
 * dictionary that indexes the same items by their IPendingAction. Every insert, removal and clear
 * goes through the overridden hooks, which update both stores under one lock so the two lookups
 * stay in step. Replacing an item in place is refused.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fdi.Ui;

namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{
    internal class InvokeActionInfoCollection : KeyedCollection<Guid, InvokeActionInfo>
    {
        private readonly object _SyncObject = new object();
        /// <summary>
        /// Secondary index; each PendingAction can map to one item only.
        /// </summary>
        private readonly Dictionary<IPendingAction, InvokeActionInfo> _PendingActionIndex = new Dictionary<IPendingAction, InvokeActionInfo>();

        protected override Guid GetKeyForItem(InvokeActionInfo item)
        {
            return item.InvokeId;
        }

        /// <summary>
        /// Contains and the indexer run under the same lock, so no removal can slip in between the
        /// check and the read.
        /// </summary>
        public bool TryGetValue(Guid invokeId, out InvokeActionInfo value)
        {
            lock (_SyncObject)
            {
                if (Contains(invokeId))
                {
                    value = this[invokeId];
                    return true;
                }

                value = null;
                return false;
            }
        }

        public bool TryGetValue(IPendingAction pendingAction, out InvokeActionInfo value)
        {
            lock (_SyncObject)
            {
                return _PendingActionIndex.TryGetValue(pendingAction, out value);
            }
        }

        /// <summary>
        /// Does nothing for an unknown pending action. Otherwise the base Remove leads to
        /// RemoveItem, which takes the same lock again; lock allows this on the same thread.
        /// </summary>
        public void Remove(IPendingAction pendingAction)
        {
            lock (_SyncObject)
            {
                InvokeActionInfo item;
                if (_PendingActionIndex.TryGetValue(pendingAction, out item))
                    Remove(item);
            }
        }

        protected override void ClearItems()
        {
            lock (_SyncObject)
            {
                _PendingActionIndex.Clear();
                base.ClearItems();
            }
        }

        protected override void InsertItem(int index, InvokeActionInfo item)
        {
            lock (_SyncObject)
            {
                // Dictionary.Add throws on a PendingAction already present before the base insert
                // runs, so such an item is not added.
                _PendingActionIndex.Add(item.PendingAction, item);
                base.InsertItem(index, item);
            }
        }

        protected override void RemoveItem(int index)
        {
            lock (_SyncObject)
            {
                InvokeActionInfo item = this[index];
                _PendingActionIndex.Remove(item.PendingAction);
                base.RemoveItem(index);
            }
        }

        protected override void SetItem(int index, InvokeActionInfo item)
        {
            // Replacing an item through the indexer would leave the pending-action index pointing
            // at the old item, so it is rejected.
            throw new InvalidOperationException("Items can only be added or removed.");
        }

    }
}
