/*
 * Hands out LocalizedResources objects shared per views factory, culture and the caller's
 * synchronization context. Each object is held only through a WeakReference, so an unused one can
 * be collected and is rebuilt on the next request for the same key. All dictionary access runs
 * under one lock. A views factory's Disposed event is hooked when its first entry is added, and
 * the handler removes every entry for that factory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace Fdi.Ui.View
{
    /// <summary>
    /// This class maintains a repository of localized data object created per user thread for a specific localization culture.
    /// It does not create duplicates of the objects if multiple uip calls request for localization object.
    /// </summary>
    internal static class LocalizedResourcesRespository
    {
        /// <summary>
        /// Dictionary key that compares the factory by reference and the culture and context with
        /// Equals; the hash XORs the three hashes, so equal keys hash alike.
        /// </summary>
        private class RepositoryKey
        {
            private readonly ViewsFactory _viewFactory;
            private readonly CultureInfo _cultureInfo;
            private readonly SynchronizationContext _synchrozationContext;


            public RepositoryKey(ViewsFactory viewFactory, CultureInfo cultureInfo, SynchronizationContext synchronizationContext)
            {
                this._viewFactory = viewFactory;
                this._cultureInfo = cultureInfo;
                this._synchrozationContext = synchronizationContext;
            }

            public ViewsFactory ViewFactory
            {
                get { return this._viewFactory; }
            }

            public override bool Equals(object obj)
            {
                // Requires an exact type match, so a subclass instance never compares equal.
                if (obj.GetType() != typeof(RepositoryKey))
                    return false;

                RepositoryKey otherKey = (RepositoryKey)obj;

                return (this._viewFactory == otherKey._viewFactory &&
                    this._cultureInfo.Equals(otherKey._cultureInfo) &&
                    this._synchrozationContext.Equals(otherKey._synchrozationContext));
            }

            public override int GetHashCode()
            {
                return (this._viewFactory.GetHashCode() ^ this._cultureInfo.GetHashCode() ^ this._synchrozationContext.GetHashCode());
            }
        }


        private static readonly Dictionary<RepositoryKey, WeakReference> _dictionary;
        private static readonly object _sync;
        static LocalizedResourcesRespository()
        {
            _sync = new object();
            _dictionary = new Dictionary<RepositoryKey, WeakReference>();
        }

        public static LocalizedResources GetLocalizedResources(ViewsFactory viewFactory, CultureInfo cultureInfo)
        {
            SynchronizationContext currentContext = SynchronizationContext.Current;
            // The context comes from the calling thread, so the same factory and culture requested
            // from two different contexts give two separate objects.
            RepositoryKey key = new RepositoryKey(viewFactory, cultureInfo, currentContext);

            lock(_sync)
            {
                if (_dictionary.ContainsKey(key))
                {
                    WeakReference wr = _dictionary[key];
                    // Target is null once the collector has reclaimed the object; the existing
                    // WeakReference is then pointed at a fresh instance instead of a new entry
                    // being added.
                    LocalizedResources existing = (LocalizedResources)wr.Target;
                    if (existing == null)
                    {
                        LocalizedResources locale = CreateAndInitializatLocalizedResources(viewFactory, cultureInfo, currentContext);
                        wr.Target = locale;
                        return locale;
                    }

                    else
                        return existing;
                }

                // Need not return any existing localization object, we dont know what all objects are used by the viewsFactory.
                // we dont know what weakrefence already pointing to them. just return a new instance.

                if(_dictionary.Keys.FirstOrDefault(a => a.ViewFactory == viewFactory) == null)
                    viewFactory.Disposed += ViewsFactoryDisposed;

                // The Disposed handler is attached just above only when no key names this factory
                // yet, so each factory is subscribed once however many cultures or contexts it
                // serves.
                LocalizedResources retval = CreateAndInitializatLocalizedResources(viewFactory, cultureInfo, currentContext);

                WeakReference reference = new WeakReference(retval);
                _dictionary.Add(key, reference);

                return retval;
            }
        }

        /// <summary>
        /// The constructor records the given context's thread as owner, and the factory fills the
        /// object for the culture before it is cached.
        /// </summary>
        private static LocalizedResources CreateAndInitializatLocalizedResources(ViewsFactory viewFactory, CultureInfo cultureInfo, SynchronizationContext synchrozationContext)
        {
            LocalizedResources locale = new LocalizedResources(synchrozationContext);
            viewFactory.SetLocalizedResources(locale, cultureInfo);

            return locale;
        }

        private static void ViewsFactoryDisposed(object sender, EventArgs e)
        {
            ViewsFactory viewFactory = sender as ViewsFactory;

            lock(_sync)
            {
                // Unsubscribed under the lock, matching the single subscription made in
                // GetLocalizedResources.
                viewFactory.Disposed -= ViewsFactoryDisposed;

                // ToList copies the matching keys first, because removing from the dictionary
                // while enumerating its Keys would throw.
                foreach (RepositoryKey key in _dictionary.Keys.Where(a => a.ViewFactory == viewFactory).ToList())
                    _dictionary.Remove(key);
            }
        }
    }
}
