using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple
{
   using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
   using System;

   /// <summary>
   /// Reruns a synchronous PrepareToDelete call with the IncomingUsedDoEvents execution mode.
   /// </summary>
   internal sealed class PrepareToDelete : SimpleFilterBase
   {
      public PrepareToDelete(IDtmAdapterEnvironment env, string invariantFrameName, Version frameVersion)
          : base(env, invariantFrameName, frameVersion, "FDTSignals.IDtm.PrepareToDelete.Request")
      {
      }

      protected override object ExecuteInternal(CallRuntimeInformation syncCall)
      {
         object result = null;

         if (syncCall.DTMStateMachineSignal == FDTSignals.IDtm.PrepareToDelete.Request)
         {
            #region contract

            // The call is expected to be synchronous; a violation is reported and processing
            // continues.
            if (!syncCall.IsSynchronous())
               DbC.Fail(this, string.Format("Call '{0}' must be Synchronous", Signal));

            #endregion

            #region filter action

            // When the mode is already IncomingUsedDoEvents, the original call is executed as is.
            if (syncCall.ExecutionMode != ExecutionModes.IncomingUsedDoEvents)
            {
               // The rebuilt call keeps the default result, the signal and the parameters of the
               // original.
               CallRuntimeInformation call = CallRuntimeInformation.CreateSynchronousIncoming(ExecutionModes.IncomingUsedDoEvents, syncCall.DefaultExecutionResult, syncCall.DTMStateMachineSignal as RequestSignal, syncCall.DestinationMethodParameters);
               result = base.ExecuteInternal(call);
               // The trace entry is written only after the rebuilt call has finished.
               Log.Trace(this, string.Format("Filtering '{0}' ...", Signal));
            }
            else
            {
               result = base.ExecuteInternal(syncCall);
            }

            #endregion
         }
         else
         {
            result = base.ExecuteInternal(syncCall);
         }

         return result;
      }
   }
}
