/*
 * Registry of parked threads keyed by RequestIdentifier, with every access taken under the
 * Hashtable's SyncRoot. Threads are added by ParkThread and removed by UnparkThread, which closes
 * the entry first. CloseAllThreads instead completes each unfinished entry with its container's
 * default value before clearing the table. Lookups come in a strict form that requires the id to
 * be present and a tolerant form that reports absence. List queries return sorted snapshots, so
 * callers iterate without holding the lock.
 */
using System;
using System.Collections;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces;


namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents
{   
   internal sealed class ParkedThreadsManager : DtmAdapterServiceComponent
   {
      public ParkedThreadsManager(IDtmAdapterEnvironment env)
         : base(env)
      {
         _ParkedThreads = new Hashtable();
      }

      public void ParkThread(ParkedThread parkedThread)
      {
         // critical section
         lock (_ParkedThreads.SyncRoot)
         {
            ExecutionEngineLog.Trace(Logger, this, parkedThread.CallRuntimeInformation.CallIdentifier + ": Park thread: " + parkedThread.ThreadIdentifier);
            // Hashtable.Add throws ArgumentException if the RequestIdentifier is already
            // registered, so a request can be parked only once at a time.
            _ParkedThreads.Add(parkedThread.RequestIdentifier, parkedThread);
         }
      }

      public void UnparkThread(int identifier)
      {
         // critical section
         lock (_ParkedThreads.SyncRoot)
         {
            DbC.Require(this, _ParkedThreads.Contains(identifier), "Parked thread is not found");
            ParkedThread parkedThread = _ParkedThreads[identifier] as ParkedThread;           
            DbC.RequireMemberNotNull(this, parkedThread);

            ExecutionEngineLog.Trace(Logger, this, parkedThread.CallRuntimeInformation.CallIdentifier + ": Unpark thread: " + parkedThread.ThreadIdentifier);

            // Closed before removal, so the entry's ExecutionResult is interrupted with Finished
            // and closed even though the entry leaves the table.
            parkedThread.Close();
            _ParkedThreads.Remove(parkedThread.RequestIdentifier);
         }
      }

      public void CloseAllThreads()
      {
         // critical section
         lock (_ParkedThreads.SyncRoot)
         {
            foreach (ParkedThread parkedThread in _ParkedThreads.Values)
            {
               // Entries whose ExecutionResult is already finished are skipped; the others receive
               // their container's DefaultVaule as response value. The table is cleared afterwards
               // either way.
               if (!parkedThread.ExecutionResult.IsFinished())
               {
                  DbC.RequireMemberNotNull(this, parkedThread);
                  parkedThread.Close(parkedThread.CallRuntimeInformation.DefaultVaule);
               }
            }
            _ParkedThreads.Clear();
         }
      }

      public ParkedThread GetParkedThread(int identifier)
      {
         ParkedThread parkedThread;

         lock (_ParkedThreads.SyncRoot)
         {
            // Strict lookup: an absent id violates the requirement rather than returning null. Use
            // the out overload when absence is expected.
            DbC.Require(this, _ParkedThreads.Contains(identifier), "Parked thread is not found");
            parkedThread = _ParkedThreads[identifier] as ParkedThread;
            DbC.RequireMemberNotNull(this, parkedThread);
         }

         return parkedThread;
      }
   
      public bool GetParkedThread(int identifier, out ParkedThread parkedThread)
      {
         bool return_value = false;

         parkedThread = null;
         lock (_ParkedThreads.SyncRoot)
         {
            // An absent id returns false with parkedThread left null.
            if (_ParkedThreads.Contains(identifier))
            {
               parkedThread = _ParkedThreads[identifier] as ParkedThread;

               DbC.RequireMemberNotNull(this, parkedThread);

               return_value = true;
            }
         }

         return return_value;
      }

      public ParkedThread[] GetParkedThreads()
      {
         ArrayList arrayList = new ArrayList();

         lock (_ParkedThreads.SyncRoot)
         {
            foreach (DictionaryEntry item in _ParkedThreads)
            {
               ParkedThread parkedThread = item.Value as ParkedThread;
               DbC.Require(this, parkedThread != null, "Invalid parked thread found");

               arrayList.Add(parkedThread);
            }
         }

         // Sorting runs on the copy outside the lock, using ParkedThread.CompareTo. The array is
         // therefore ascending by RequestIdentifier, and callers treat its last element as the
         // newest request.
         arrayList.Sort();

         return arrayList.ToArray(typeof(ParkedThread)) as ParkedThread[];
      }

      public ParkedThread[] GetParkedThreads(int threadIdentifier)
      {
         ArrayList arrayList = new ArrayList();

         lock (_ParkedThreads.SyncRoot)
         {
            foreach (DictionaryEntry item in _ParkedThreads)
            {
               ParkedThread parkedThread = item.Value as ParkedThread;

               DbC.Require(this, parkedThread != null, "Invalid parked thread found");

               // Filters by OS thread id. More than one request can share an id, and the result is
               // ordered as in GetParkedThreads().
               if (parkedThread.ThreadIdentifier == threadIdentifier)
               {
                  arrayList.Add(parkedThread);
               }
            }
         }

         arrayList.Sort();

         return arrayList.ToArray(typeof(ParkedThread)) as ParkedThread[];
      }

      public bool IsEmpty()
      {
         return this.Count == 0;
      }

      /// <summary>
      /// Read under the lock, but the value can change as soon as it is returned.
      /// </summary>
      public int Count
      {
         get
         {
            int count;

            lock (_ParkedThreads.SyncRoot)
            {
               count = _ParkedThreads.Count;
            }

            return count;
         }
      }

      #region FIELDS

      private Hashtable _ParkedThreads;

      #endregion      
   }
}
