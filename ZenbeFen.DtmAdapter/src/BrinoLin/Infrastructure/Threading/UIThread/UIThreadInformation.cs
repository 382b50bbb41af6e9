using System;
using System.Collections.Specialized;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Contract;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.UIThread
{
    /// <summary>
    /// Holds informations about UI threads.
    /// </summary>
    internal class UIThreadInformation
    {
        /// <summary>UI thread identifiers storage.</summary>
        private static ListDictionary _UIThreadIdentifiers = new ListDictionary();

        /// <summary>
        /// Adds information about specified UI thread.
        /// </summary>
        /// <param name="logger">Logger for diagnostic messages.</param>
        /// <param name="threadId">Identifier of the UI thread.</param>
        public static void AddUIThread(IDtmLogger logger, int threadId)
        {
            // precondition: a UI thread identifier (not 0; Mono's may be negative, the native id cut to an int)
            DbC.Require(typeof(UIThreadInformation), threadId != 0, "Invalid UI thread identifier.");

            // if UI thread identifier is not already added to the storage
            if (_UIThreadIdentifiers.Contains(threadId) == false)
            {
                // then do it
                Log.Debug(logger, typeof(UIThreadInformation), "Add new UI thread, Id: " + threadId);
                // ListDictionary is used like a set of thread ids with null values. It is static
                // and has no lock, so registration and lookups from several threads are not
                // serialised.
                _UIThreadIdentifiers.Add(threadId, null);
            }
            else
            {
                // Registering the same thread again only logs, so AddUIThread can be called
                // repeatedly for one thread.
                Log.Debug(logger, typeof(UIThreadInformation), "Found known UI thread, Id: " + threadId);
            }
        }

        /// <summary>
        /// Gets identifier of the first fint UI thread.
        /// </summary>
        /// <returns>Identifier of the first UI thread.</returns>
        public static int GetFirstUIThread()
        {
            if (_UIThreadIdentifiers.Count == 0)
            {
                // An empty registry throws here instead of returning a sentinel, so callers must
                // register a UI thread before asking for one.
                throw new IndexOutOfRangeException("There are no known UI threads in the internal collection. Please use AddUIThread function to add some known UI threads.");
            }

            // get UI thread identifiers
            int[] uiThreadIdentifiers = GetUIThreads();
            // and return the first one
            return uiThreadIdentifiers[0];
        }

        /// <summary>
        /// Gets identifiers of the all UI threads.
        /// </summary>
        public static int[] GetUIThreads()
        {
            // The array is sized from Count, so an empty registry gives a zero-length array
            // instead of null.
            int[] uiThreadIdentifiers = new int[_UIThreadIdentifiers.Count];
            if (_UIThreadIdentifiers.Count > 0)
            {
                // ListDictionary keeps insertion order, so index 0 is the first thread that was
                // registered.
                _UIThreadIdentifiers.Keys.CopyTo(uiThreadIdentifiers, 0);
            }
            return uiThreadIdentifiers;
        }

        /// <summary>
        /// Gets information whether the current thread is a UI iread.
        /// </summary>
        /// <returns><c>True</c>: current thread is a UI thread, <c>False</c>: current thread is NOT a UI thread.</returns>
        public static bool IsUIThread()
        {
            // This method matches against every registered thread, unlike the provider's
            // InvokeRequired, which compares with a single id.
            bool bRet = false;
            // get current thread identifier
            int threadId = AppDomain.GetCurrentThreadId();

            // if this thread described as UI thread
            if (_UIThreadIdentifiers.Contains(threadId))
            {
                // set return value to true
                bRet = true;
            }

            // return result
            return bRet;
        }


    }
}
