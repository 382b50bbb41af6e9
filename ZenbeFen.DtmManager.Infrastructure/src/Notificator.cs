/*
 * Routes notifications to subscribers by the type argument they subscribed with. Subscribe wraps
 * each handler in a weak or strong reference holder and stores it in a multi-dictionary under
 * typeof(T). Notify reads that key, calls HandleNotification on each live target, and removes
 * entries whose target reads as null. Matching uses the exact type argument, so a subscriber to a
 * base type is not reached by Notify of a derived type.
 */
using System;
using System.Collections.Generic;
using ZenbeFen.DtmManager.Environment;
using ZenbeFen.DtmManager.Interfaces;

namespace ZenbeFen.DtmManager.Infrastructure
{
    public class Notificator : INotificator, ISubscriber
    {
        private readonly MultiDictionary<Type, IReferenceWrapper> _Dictionary =
            new MultiDictionary<Type, IReferenceWrapper>();

        public void Notify<T>(T arg)
        {
            var subscribers = _Dictionary.Get(typeof (T));
            if (subscribers == null)
                return;

            for (int i = subscribers.Count - 1; i >= 0; i--)
            {
                var subscription = subscribers[i];
                var target = subscription.Target;
                
                // A collected weak target, or a null subscriber, reads as null here, and its entry
                // is dropped.
                if (target == null)
                {
                    _Dictionary.Remove(typeof(T), subscription);
                    continue;
                }

                (target as ISubscription<T>)?.HandleNotification(arg);
            }
        }

        public void Subscribe<T>(ISubscription<T> arg, SubsriptionType type)
        {
            IReferenceWrapper wrapper;
            switch (type)
            {
                case SubsriptionType.Weak:
                {
                    wrapper = new WeakReferenceWrapper(arg);
                    break;
                }
                // Any other value, including undefined ones, holds the subscriber strongly, so it
                // stays alive while registered.
                default:
                {
                    wrapper = new StrongReferenceWrapper(arg);
                    break;
                }
            }
            _Dictionary.Add(typeof(T), wrapper);
        }

        private class WeakReferenceWrapper: IReferenceWrapper
        {
            private readonly WeakReference _Inner; 
            public WeakReferenceWrapper(object target)
            {
                _Inner = new WeakReference(target);
            }

            public object Target => _Inner.Target;
        }

        private class StrongReferenceWrapper: IReferenceWrapper
        {
            public StrongReferenceWrapper(object target)
            {
                Target = target;
            }

            public object Target { get; }
        }

        private interface IReferenceWrapper
        {
            object Target { get; }
        }
    }
} 
