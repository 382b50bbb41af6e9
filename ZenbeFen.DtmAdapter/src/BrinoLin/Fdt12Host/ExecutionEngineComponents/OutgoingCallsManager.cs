/*
 * Queues outgoing calls and dispatches them one at a time, choosing where each runs from the state
 * of the parked threads. Append adds to the tail. Each ExecuteOutgoingCalls invocation tries only
 * the head, removes it once dispatch succeeds and otherwise leaves it for a later invocation. With
 * no parked threads the call runs independently on the GUI thread or the thread pool. Otherwise it
 * goes to the parked thread its NestedHandle names, or to the most recently parked thread that
 * accepts it, falling back to independent dispatch when none fits. A flag guarded by the queue's
 * SyncRoot keeps two invocations from dispatching at once.
 */
using System;
using System.Collections;
using System.Threading;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;


namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents
{
   internal sealed class OutgoingCallsManager : DtmAdapterServiceComponent
   {
      public OutgoingCallsManager(IDtmAdapterEnvironment env, ParkedThreadsManager parkedThreadsManager, GUIThreadExecution GUIThreadExecution)
         : base(env)
      {
         DbC.RequireParameterNotNull(this, parkedThreadsManager);
         DbC.RequireParameterNotNull(this, GUIThreadExecution);

         _GUIThreadExecution = GUIThreadExecution;
         _ParkedThreadsManager = parkedThreadsManager;
         // The synchronized wrapper locks each single Add, RemoveAt and Count operation. Its
         // SyncRoot also guards _IsExecutionActive.
         _OutgoingCalls = ArrayList.Synchronized(new ArrayList());
      }

      public void Append(OutgoingCall outgoingCall)
      {
         // Appending does not dispatch. The call waits until ExecuteOutgoingCalls finds it at the
         // head of the queue.
         _OutgoingCalls.Add(outgoingCall);
      }

      public void ExecuteOutgoingCalls()
      {
         bool isExecutionActive;

         // Test and set happen under one lock, so of two concurrent invocations only the first
         // sees false and proceeds. The other just logs an alert if calls are pending.
         lock (_OutgoingCalls.SyncRoot)
         {
            isExecutionActive = _IsExecutionActive;
            _IsExecutionActive = true;
         }

         if (!isExecutionActive)
         {
            // Only the head is attempted per invocation, so calls leave in FIFO order. A head that
            // cannot run yet holds back those behind it until a later invocation succeeds.
            if (_OutgoingCalls.Count > 0)
            {
               OutgoingCall currentCall = (OutgoingCall)_OutgoingCalls[0];
               if (ExecuteOutgoingCall(currentCall))
               {
                  // Removed only after a successful dispatch. On false the call stays at index 0
                  // and is retried on the next invocation.
                  Remove(0);
               }
               else
               {
                  ExecutionEngineLog.Alert(Logger, this, "Call could not be executed, ExecuteOutgoingCall returned with false.");

                  // CallIdentifier may be null. Any exception from building the detail text is
                  // swallowed here.
                  try
                  {
                     String newMessage = "Details: " + currentCall.CallIdentifier.Name;
                     ExecutionEngineLog.Alert(Logger, this, newMessage);
                  }
                  catch
                  {
                     // never log inside here, please! Infinite recursion trap!
                  }
               }
            }

            // Reset even when the queue was empty, so the next invocation can dispatch.
            lock (_OutgoingCalls.SyncRoot)
            {
               _IsExecutionActive = false;
            }
         }
         else if (_OutgoingCalls.Count > 0)
         {
            ExecutionEngineLog.Alert(Logger, this, "Call could not be executed, execution is active");
         }
      }

      private void Remove(int index)
      {
         _OutgoingCalls.RemoveAt(index);
      }

      private bool ExecuteOutgoingCall(OutgoingCall call)
      {
         ExecutionEngineLog.Trace(Logger, this, call.CallContainer.CallIdentifier + ": Execute outgoing call: " + call.CallContainer.ToString());
         
         bool execute;

         // independent call send
         if (_ParkedThreadsManager.IsEmpty())
         {
            // An empty parked-thread table means no thread can take the call, so it runs
            // independently.
            execute = ExecuteIndependentCall(call);
         }
         // nested call or independent call if parked threads collection is not empty
         else
         {
            // Any parked thread, even one unrelated to this call, sends it down the nested path.
            // That path still falls back to independent dispatch when no parked thread fits.
            execute = ExecuteNestedCall(call);
         }

         return execute;
      }

      private bool ExecuteIndependentCall(OutgoingCall call)
      {
         ExecutionEngineLog.Trace(Logger, this, call.CallContainer.CallIdentifier + ": Execute as independent outgoing call");

         // independent call send
         DbC.Require(this, call.ThreadMode != ThreadModes.Default, "Undefined execution mode found");

         // GUIThread and ThreadPool are tested separately and the matching route dispatches the
         // call. True is returned once it is handed off, so the caller dequeues it without waiting
         // for it to run.
         if (call.ThreadMode == ThreadModes.GUIThread)
         {
            ExecutionEngineLog.Trace(Logger, this, call.CallContainer.CallIdentifier + ": Use GUI thread");
            _GUIThreadExecution.Execute(call);
         }
         if (call.ThreadMode == ThreadModes.ThreadPool)
         {
            ExecutionEngineLog.Trace(Logger, this, call.CallContainer.CallIdentifier + ": Use thread pool thread");
            // The OutgoingCall itself is the work item's state, matching how
            // ParkedThread.ExecuteOutgoingCall invokes the callback.
            ThreadPool.QueueUserWorkItem(call.AsynchronousCallback, call);
         }

         return true;
      }

      private bool ExecuteNestedCall(OutgoingCall call)
      {
         bool returnValue;
         bool connectedParkedThreadFound = false;
         ParkedThread connectedParkedThread = null;

         // NestedHandle.IncomingCallIdentifier holds the RequestIdentifier of the parked thread
         // that created the handle. The lookup uses the out overload, so a handle whose request is
         // no longer parked falls through to ExecuteIndependentCallOnParkedThreads instead of
         // failing.
         ExecutionEngineLog.Trace(Logger, this, call.CallContainer.CallIdentifier + ": Execute as nested call");

         // find connected parked thread
         if (call.CallContainer.NestedHandle != null &&
            _ParkedThreadsManager.GetParkedThread(call.CallContainer.NestedHandle.IncomingCallIdentifier, out connectedParkedThread))
         {
            connectedParkedThreadFound = true;
            ExecutionEngineLog.Trace(Logger, this, call.CallContainer.CallIdentifier + ": Connected parked thread found");
         }

         // we found connected thread
         if (connectedParkedThreadFound)
         {
            returnValue = ExecuteSynchronousNestedCall(connectedParkedThread, call);
         }
         // there is no connected thread
         else
         {
            returnValue = ExecuteIndependentCallOnParkedThreads(call);
         }

         return returnValue;
      }

      private bool ExecuteSynchronousNestedCall(ParkedThread connectedParkedThread, OutgoingCall call)
      {
         bool returnValue = false;

         // The connected parked call must accept this outgoing call; otherwise the assertion fires
         // before any state changes.
         DbC.Assert(this,
                    connectedParkedThread.CallRuntimeInformation.IsNestedExecutionAllowed(call.CallContainer),
                    "Execution of nested outgoing call \"" + call.CallContainer.ToString() + "\"is not possible because is not allowed for this incoming call: " + connectedParkedThread.CallRuntimeInformation.ToString());

         // execute nested call
         if (!connectedParkedThread.IsExecutionFinished())
         {
            // Reached only for an unfinished thread; a finished one leaves returnValue false and
            // the call stays queued. BeginOutgoingCall rechecks under the thread's lock and
            // returns false if the thread finished in between.
            if (!connectedParkedThread.IsOutgoingCallActive())
            {
               returnValue = connectedParkedThread.BeginOutgoingCall(call);
            }
            else
            {
               // take it later
               ParkedThread[] parkedThreads = _ParkedThreadsManager.GetParkedThreads(connectedParkedThread.ThreadIdentifier);
               // GetParkedThreads(int) is sorted by RequestIdentifier ascending, so the last entry
               // is the most recent request parked on the same OS thread. When that entry is busy,
               // returnValue stays false and the call waits for a later invocation.
               if (!parkedThreads[parkedThreads.Length - 1].IsOutgoingCallActive())
               {
                  returnValue = connectedParkedThread.BeginOutgoingCall(call);
               }
            }
         }

         return returnValue;
      }

      /// <summary>
      /// Returns false when the call carries no NestedHandle. With a handle, the strict
      /// GetParkedThread overload is used, so the referenced request must still be parked. The
      /// answer then comes from that parked call's IsNestedExecutionAllowed, and a refusal is
      /// logged as a warning.
      /// </summary>
      internal bool CanPerformNestedCall(ICallContainer call)
      {
         bool isNestedExecutionAllowed = false;
         ParkedThread connectedParkedThread = null;

         // find connected parked thread and ask if nested execution is allowed
         if (call.NestedHandle != null)
         {
            connectedParkedThread = _ParkedThreadsManager.GetParkedThread(call.NestedHandle.IncomingCallIdentifier);
         }
         if (connectedParkedThread != null)
         {
            isNestedExecutionAllowed = connectedParkedThread.CallRuntimeInformation.IsNestedExecutionAllowed(call);

            if (!isNestedExecutionAllowed)
            {
               ExecutionEngineLog.Warn(this.Logger, this,
                  String.Format("Not allowed nested call {0} comming within {1}.", call.ToString(), connectedParkedThread.CallRuntimeInformation.ToString()));
            }
         }

         return isNestedExecutionAllowed;
      }

      private bool ExecuteIndependentCallOnParkedThreads(OutgoingCall call)
      {
         bool returnValue = false;

         ExecutionEngineLog.Trace(Logger, this, call.CallContainer.CallIdentifier + ": Execute as independent call on one parked thread");

         ParkedThread parkedGUIThread = null;
         ArrayList suitableParkedThreads = new ArrayList();

         // search suitable threads
         ParkedThread[] parkedThreads = _ParkedThreadsManager.GetParkedThreads();

         ExecutionEngineLog.Trace(this.Logger, this, call.CallContainer.CallIdentifier + ": Iterate all parked threads ...");
         // The snapshot is ascending by RequestIdentifier. So parkedGUIThread ends as the most
         // recently parked unfinished GUI thread, and suitableParkedThreads keeps the same order.
         foreach (ParkedThread parkedThread in parkedThreads)
         {
            bool isThreadExecutionFinished = parkedThread.IsExecutionFinished();

            if (Logger.IsLogVerboseEnabled)
            {
               string trace = call.CallContainer.CallIdentifier.ToString();

               ExecutionEngineLog.Trace(Logger, this, trace + ": Check parked thread: " + parkedThread.ThreadIdentifier);
               ExecutionEngineLog.Trace(Logger, this, trace + ": Is execution of parked thread finished: " + isThreadExecutionFinished);
            }

            // A GUI thread is remembered even when it refuses this call. It is used only if no
            // parked thread accepts the call.
            if (parkedThread.IsGUIThread() && !isThreadExecutionFinished)
            {
               parkedGUIThread = parkedThread;
            }
            if (!isThreadExecutionFinished && parkedThread.CallRuntimeInformation.IsNestedExecutionAllowed(call.CallContainer))
            {
               suitableParkedThreads.Add(parkedThread);
            }
         }

         // suitable thread not found, but GUI thread parked & active, as used previously
         if (suitableParkedThreads.Count == 0 && parkedGUIThread != null)
         {
            ExecutionEngineLog.Trace(Logger, this, call.CallContainer.CallIdentifier + ": Corresponding parked threads are not found, but found parked GUI thread.");
            suitableParkedThreads.Add(parkedGUIThread);
         }

         // we found suitable threads
         if (suitableParkedThreads.Count > 0)
         {
            if (Logger.IsLogVerboseEnabled)
            {
               string trace = call.CallContainer.CallIdentifier.ToString();

               ExecutionEngineLog.Trace(Logger, this, trace + ": Found corresponding parked threads");
               ExecutionEngineLog.Trace(Logger, this, trace + ": Take last one parked thread");
            }

            // take last thread
            ParkedThread selectedParkedThread = suitableParkedThreads[suitableParkedThreads.Count - 1] as ParkedThread;
            DbC.Assert(this, selectedParkedThread != null, "Parked thread object cannot be null");

            // Example: parked requests 3 (GUI), 5 and 8, where 5 and 8 accept the call, select 8.
            // If none accepted it, request 3 would be chosen. A busy selection returns false, so
            // the call is retried later rather than sent elsewhere.
            if (!selectedParkedThread.IsOutgoingCallActive())
            {
               returnValue = selectedParkedThread.BeginOutgoingCall(call);
            }
            else
            {
               // take it later
               ExecutionEngineLog.Trace(Logger, this, call.CallContainer.CallIdentifier + ": Outgoing call is active, ignore the call, take it later.");
            }
         }
         // suitable thread not found, execute as independent call
         else
         {
            ExecutionEngineLog.Trace(Logger, this, call.CallContainer.CallIdentifier + ": Corresponding parked thread is not found, execute as independent");
            // Reached when every parked thread is finished or refuses the call and no unfinished
            // GUI thread is parked.
            returnValue = ExecuteIndependentCall(call);
         }

         return returnValue;
      }

      #region FIELDS

      private ArrayList _OutgoingCalls;
      private ParkedThreadsManager _ParkedThreadsManager;
      private GUIThreadExecution _GUIThreadExecution;
      /// <summary>
      /// True while one invocation of ExecuteOutgoingCalls is dispatching. It is read and written
      /// only under _OutgoingCalls.SyncRoot.
      /// </summary>
      private bool _IsExecutionActive;

      #endregion
   }
}
