/*
 * Represents one request whose thread waits on an ExecutionResult and can be woken to run outgoing
 * calls for it. The constructor records the current thread's id, so it must run on the thread
 * being parked. It also stamps the call container with a NestedHandle carrying the request id,
 * which later lets OutgoingCallsManager find this entry. An outgoing call goes through
 * BeginOutgoingCall, ExecuteOutgoingCall and EndOutgoingCall in that order. Close, Abort and
 * Finished mark execution finished, after which BeginOutgoingCall refuses new work. The flags are
 * read and changed under lock(this).
 */
using System;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;


namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents
{
   internal sealed class ParkedThread: IComparable
   {
      public readonly int ThreadIdentifier;      
      public readonly int RequestIdentifier;
      public readonly ExecutionResult ExecutionResult;
      public readonly ISyncCallContainer CallRuntimeInformation;  

      public ParkedThread(int requestIdentifier, int GUIThreadIdefitifer, ISyncCallContainer callContainer)
      {
         DbC.RequireParameterNotNull(this, callContainer);

         this.RequestIdentifier = requestIdentifier;
         this.ExecutionResult = new ExecutionResult();

         // AppDomain.GetCurrentThreadId returns the operating system thread id. The GUI check
         // below compares it with the id passed in.
         this.ThreadIdentifier = AppDomain.GetCurrentThreadId();
         this.CallRuntimeInformation = callContainer;         
         _IsExecutionFinished = false;
         _IsOutgoingCallActive = false;
         _IsGUIThread = this.ThreadIdentifier == GUIThreadIdefitifer;

         // build sync nested handle (used for call further parked thread)
         callContainer.NestedHandle = new NestedHandleObject(this.RequestIdentifier);
      }

      public bool IsGUIThread ()
      {
         return _IsGUIThread;
      }

      public void WaitForInterruption()
      {
         this.ExecutionResult.WaitForInterruption();
      }

      /// <summary>
      /// Both Close variants close the ExecutionResult after interrupting it with Finished, whereas
      /// Finished only interrupts.
      /// </summary>
      public void Close()
      {
         lock (this)
         {
            _IsExecutionFinished = true;

            this.ExecutionResult.Interrupt(ExecutionInterruptionReason.Finished);
            this.ExecutionResult.Close();
         }
      }

      public void Close(object defaultValue)
      {
         lock (this)
         {
            _IsExecutionFinished = true;

            // The response value is stored before the Finished interrupt is raised.
            this.ExecutionResult.ResponseValue = defaultValue;               
            this.ExecutionResult.Interrupt(ExecutionInterruptionReason.Finished);
            this.ExecutionResult.Close();
         }
      }

      public void Abort()
      {
         lock (this)
         {
            _IsExecutionFinished = true;

            // Differs from Close only in the interruption reason, FatalError instead of Finished.
            this.ExecutionResult.Interrupt(ExecutionInterruptionReason.FatalError);
            this.ExecutionResult.Close();
         }
      }

      /// <summary>
      /// Returns false without taking the call when execution is already finished. Otherwise it
      /// stores the call and interrupts the ExecutionResult with SynchronousNestedCall. Calling it
      /// while a call is already active violates the DbC requirement.
      /// </summary>
      public bool BeginOutgoingCall(OutgoingCall outgoingCall)
      {
         bool process = false;

         lock (this)
         {
            DbC.Require(this, !_IsOutgoingCallActive, "Nested calls processing is already active");

            if (!_IsExecutionFinished)
            {
               _IsOutgoingCallActive = true;
               _OutgoingCall = outgoingCall;

               process = true;

               this.ExecutionResult.Interrupt(ExecutionInterruptionReason.SynchronousNestedCall);
            }
         }

         return process;
      }

      public void ExecuteOutgoingCall()
      {
         DbC.Assert(this, _OutgoingCall != null, "Outgoing call object cannot be null");

         // The OutgoingCall is passed as the callback's state, the same argument the thread-pool
         // path supplies.
         _OutgoingCall.AsynchronousCallback(_OutgoingCall);
      }

      public void EndOutgoingCall()
      {
         lock (this)
         {
            DbC.Require(this, _IsOutgoingCallActive, "Nested calls processing is not active");

            _IsOutgoingCallActive = false;
            _OutgoingCall = null;

            // Only the SynchronousNestedCall reason is cleared. The stored call was dropped above,
            // so ExecuteOutgoingCall's assertion fails if it is invoked again before the next
            // BeginOutgoingCall.
            this.ExecutionResult.ClearInterruptionReason(ExecutionInterruptionReason.SynchronousNestedCall);
         }
      }

      public bool IsOutgoingCallActive()
      {
         bool return_value;

         lock (this)
         {
            return_value = _IsOutgoingCallActive;
         }

         return return_value;
      }

      public bool IsExecutionFinished()
      {
         bool return_value;

         lock (this)
         {
            return_value = _IsExecutionFinished;
         }

         return return_value;
      }

      public void Finished()
      {
         lock (this)
         {
            // Unlike Close, this leaves the ExecutionResult open.
            _IsExecutionFinished = true;
            this.ExecutionResult.Interrupt(ExecutionInterruptionReason.Finished);
         }
      }

      #region FIELDS

      private bool _IsExecutionFinished;
      private bool _IsOutgoingCallActive;
      private bool _IsGUIThread;      
      private OutgoingCall _OutgoingCall;

      #endregion

      #region IComparable Members

      /// <summary>
      /// Orders by RequestIdentifier ascending, for example 3 before 8; equal ids give 0.
      /// ArrayList.Sort in ParkedThreadsManager relies on this order. A non-ParkedThread argument
      /// fails the assertion.
      /// </summary>
      public int CompareTo(object obj)
      {
         ParkedThread parkedThread = obj as ParkedThread;
         DbC.Assert(this, parkedThread != null, "Cannot compare objects");

         int return_value = 0;

         if (this.RequestIdentifier < parkedThread.RequestIdentifier)
         {
            return_value = -1;
         }
         if (this.RequestIdentifier > parkedThread.RequestIdentifier)
         {
            return_value = 1;
         }

         return return_value;
      }

      #endregion
   }
}
