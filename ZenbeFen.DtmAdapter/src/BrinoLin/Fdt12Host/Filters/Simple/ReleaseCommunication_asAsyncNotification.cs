/*
 * Replaces a synchronous ReleaseCommunication call with an asynchronous incoming notification
 * before it continues down the synchronous path.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple
{
   using System;

   internal sealed class ReleaseCommunication_asAsyncNotification : SimpleFilterBase
   {
      public ReleaseCommunication_asAsyncNotification(IDtmAdapterEnvironment env, string invariantFrameName, Version frameVersion)
          : base(env, invariantFrameName, frameVersion, "IDtm.ReleaseCommunication.Request")
      {
      }

      protected override object ExecuteInternal(CallRuntimeInformation syncCall)
      {
         if (syncCall.DTMStateMachineSignal == FDTSignals.IDtm.ReleaseCommunication.Request)
         {
            // The original call object is not passed to the factory. The new call is built only
            // from the parked-thread incoming mode, the same signal, the notification type and
            // fixed flags. Calls with other signals reach the base unchanged.
            syncCall = CallRuntimeInformation.CreateAsynchronousIncoming(
                ExecutionModes.IncomingUsedParkedThreadManager,
                FDTSignals.IDtm.ReleaseCommunication.Request,
                false,
                AsynchronousCallType.AsynchronousNotification,
                false);
         }

         return base.ExecuteInternal(syncCall);
      }
   }
}
