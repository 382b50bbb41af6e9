using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using JetBrains.Annotations;
using System;
using System.Threading;

namespace ZenbeFen.DtmAdapter.Managers.CommunicationManagement
{
    /// <summary>
    /// Represents an ongoing online operation request.
    /// </summary>
    public class OnlineOperation
    { 
        /// <summary>
        /// Gets/sets the operation context.
        /// </summary>
        [CanBeNull]
        public DtmOperation Operation
        { 
            // CompareExchange with null and null gives an atomic, fenced read of the reference
            // without changing it.
            get { return Interlocked.CompareExchange(ref _Operation, null, null); }
            set { Interlocked.Exchange(ref _Operation, value); }
        }
        [CanBeNull]
        private DtmOperation _Operation;

        /// <summary>
        /// Gets/sets the async result handler for the request.
        /// </summary>
        [CanBeNull]
        public IAsyncResult Handle
        {
            get { return Interlocked.CompareExchange(ref _Handle, null, null); }
            set { Interlocked.Exchange(ref _Handle, value); }
        }
        [CanBeNull]
        private IAsyncResult _Handle;

        /// <summary>
        /// Gets or sets the exception.
        /// </summary>
        [CanBeNull]
        public Exception Exception
        {
            get { return Interlocked.CompareExchange(ref _Exception, null, null); }
            set { Interlocked.Exchange(ref _Exception, value); }
        }
        [CanBeNull]
        private Exception _Exception;
         
        /// <summary>
        /// Gets/sets whether the current online call has been cancelled via <code>Cancel</code>.
        /// </summary>
        public bool Cancelled
        {
            // The flag is stored as an int because Interlocked has no overload for bool. A value
            // of 1 means cancelled.
            get { return Interlocked.CompareExchange(ref _Cancelled, 0, 0) == 1; }
            set { Interlocked.Exchange(ref _Cancelled, value ? 1 : 0); }
        }
        private int _Cancelled;
    }
}
