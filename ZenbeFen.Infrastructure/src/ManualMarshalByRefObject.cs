namespace ZenbeFen.Infrastructure
{
    using System;
    using System.Runtime.Remoting;

    /// <summary>
    /// An object passed by reference across application domains whose remoting lifetime is not leased:
    /// it stays reachable until <see cref="Dispose"/> disconnects it.
    /// </summary>
    public abstract class ManualMarshalByRefObject : MarshalByRefObject, IDisposable
    {
        /// <summary>No lease: the proxy keeps working however long the other side waits between calls.</summary>
        public sealed override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>Disconnects the object from remoting, so later calls through a proxy fail.</summary>
        public virtual void Dispose()
        {
            RemotingServices.Disconnect(this);
        }
    }
}
