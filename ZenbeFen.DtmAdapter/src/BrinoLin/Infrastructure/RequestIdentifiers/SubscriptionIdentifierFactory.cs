using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using System.Collections;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.RequestIdentifiers
{
    /// <summary>
    /// Subscriotion identifier factory. This class provides possibility to create identifiers for each protocol instance (trasnport)
    /// without colision.
    /// </summary>
    /// <remarks>Instances of this class follow disposable pattern. Please use "using" statement to automatically release resources.</remarks>
    internal sealed class SubscriptionIdentifierFactory : System.IDisposable
    {
        /// <summary>
        /// Constructor of the class, creates factory instance for the passed parameters if doesn't exist yet.
        /// </summary>
        /// <param name="applicationId">Identifier of the application.</param>
        /// <param name="applicationInstanceId">Identifier of the application instance.</param>
        public SubscriptionIdentifierFactory(string applicationId, int applicationInstanceId)
        {
            // For example, application "A" with instance 3 gives the key "A_3"; every object with
            // the same pair shares one identifier pool.
            _InstanceIdentifier = applicationId + "_" + applicationInstanceId;
            // check if we already have instantiated class for specified transport 
            lock (_SyncRoot)
            {
                if (_SubscriptionIdentifierFactoryInstances.Contains(_InstanceIdentifier) == false)
                {
                    // The check and insert run under the shared lock.
                    _SubscriptionIdentifierFactoryInstances.Add(_InstanceIdentifier, new ManagedRequestIdentifierFactory());
                }
                object count = _SubscriptionIdentifierFactoryReferences[_InstanceIdentifier];
                _SubscriptionIdentifierFactoryReferences[_InstanceIdentifier] = (count == null ? 0 : (int)count) + 1;
            }
        }

        /// <summary>
        /// Shared synchronization object.
        /// </summary>
        private static object _SyncRoot = new object();

        /// <summary>
        /// Collection of shared instances of ManagedRequestIdentifierFactory.
        /// </summary>
        private static Hashtable _SubscriptionIdentifierFactoryInstances = new Hashtable();

        /// <summary>
        /// Number of live objects per shared instance key.
        /// </summary>
        private static Hashtable _SubscriptionIdentifierFactoryReferences = new Hashtable();

        /// <summary>
        /// String identifier of the instance.
        /// </summary>
        private string _InstanceIdentifier;

        /// <summary>
        /// Flag, this object has been disposed.
        /// </summary>
        private bool _Disposed;

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);   
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        private void Dispose(bool disposing)
        {
            lock (_SyncRoot)
            {
                // only free if we haven't before
                if (disposing == true)
                {
                    if (_Disposed == false)
                    {
                        // The shared pool is removed only when it holds no active identifiers
                        // and no other live object uses the same key.
                        object count = _SubscriptionIdentifierFactoryReferences[_InstanceIdentifier];
                        int remaining = (count == null ? 0 : (int)count) - 1;
                        if (remaining <= 0)
                        {
                            _SubscriptionIdentifierFactoryReferences.Remove(_InstanceIdentifier);
                        }
                        else
                        {
                            _SubscriptionIdentifierFactoryReferences[_InstanceIdentifier] = remaining;
                        }
                        ManagedRequestIdentifierFactory instance = (_SubscriptionIdentifierFactoryInstances[_InstanceIdentifier] as ManagedRequestIdentifierFactory);
                        if (instance != null)
                        {
                            if (instance.IsEmpty() == true && remaining <= 0)
                            {
                                _SubscriptionIdentifierFactoryInstances.Remove(_InstanceIdentifier);
                            }
                        }
                    }
                }
                // released already
                _Disposed = true;
            }
        }

        /// <summary>
        /// Creates unique subscription identifier of the instance.
        /// </summary>
        /// <returns>
        /// Subscription identifier.
        /// </returns>
        public int Create()
        {
            int subscriptionId;

            lock (_SyncRoot)
            {
                ManagedRequestIdentifierFactory instance = (_SubscriptionIdentifierFactoryInstances[_InstanceIdentifier] as ManagedRequestIdentifierFactory);
                // The pool stays while any object with the same key is alive.
                DbC.Require(this, (instance != null), "Error getting instance-specific subscription identifier factory.");

                subscriptionId = instance.CreateIdentifier();
            }

            return subscriptionId;
        }

        /// <summary>
        /// Releases specific identifier.
        /// </summary>
        /// <param name="subscriptionIdentifier">
        /// Subscription identifier to release for future usage.
        /// </param>
        public void Release(int subscriptionIdentifier)
        {
            lock (_SyncRoot)
            {
                ManagedRequestIdentifierFactory instance = (_SubscriptionIdentifierFactoryInstances[_InstanceIdentifier] as ManagedRequestIdentifierFactory);
                DbC.Require(this, (instance != null), "Error getting instance-specific subscription identifier factory.");

                instance.CloseIdentifier(subscriptionIdentifier);
            }
        }

        /// <summary>
        /// Check if request identifier set is empty.
        /// </summary>
        /// <returns>
        /// true - when there are no active ids within the request identifier set.
        /// false - when at least one request identifier is active.
        /// </returns>
        public bool IsEmpty()
        {
            bool isEmpty = true;

            lock (_SyncRoot)
            {
                ManagedRequestIdentifierFactory instance = (_SubscriptionIdentifierFactoryInstances[_InstanceIdentifier] as ManagedRequestIdentifierFactory);
                if (instance != null)
                {
                    isEmpty = instance.IsEmpty();
                }
            }

            return isEmpty;
        }

        /// <summary>
        /// Gets all active identifiers within this factory.
        /// </summary>
        /// <returns>Array of all active identifiers.</returns>
        public int[] AllIdentifiers()
        {
            lock (_SyncRoot)
            {
                ManagedRequestIdentifierFactory instance = (_SubscriptionIdentifierFactoryInstances[_InstanceIdentifier] as ManagedRequestIdentifierFactory);
                if (instance != null)
                {
                    return instance.AllIdentifiers();
                }

                // A missing pool reports no identifiers instead of failing.
                return new int[0];
            }
        }
    }
}
