/*
 * Forces the boolean argument of PrivateDialogEnabled calls to true on the synchronous path. The
 * override of ExecuteInternal matches that signal and requires exactly one bool parameter. It then
 * overwrites that parameter in place, logs the change, and passes every call through the base
 * method to the exit point.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple
{
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
	using System;

   /// <summary>
   /// Set PrivateDialogEnabled to true.
   /// </summary>
   internal sealed class PrivateDialogEnabled : SimpleFilterBase
   {
      public PrivateDialogEnabled(IDtmAdapterEnvironment env, string invariantFrameName, Version frameVersion)
          : base(env, invariantFrameName, frameVersion, "FDTSignals.IDtmParameter.Incoming.GetParameters.Request")
      {
      }

      protected override object ExecuteInternal(CallRuntimeInformation requestCall)
      {
         if (requestCall.DTMStateMachineSignal == FDTSignals.IDtm.PrivateDialogEnabled.Request)
         {
            DbC.Require(this, requestCall.DestinationMethodParameters.Length == 1, "Signal PrivateDialogEnabled must have only one parameter!");
            DbC.Require(this, requestCall.DestinationMethodParameters[0] is bool, "First parameter of signal PrivateDialogEnabled must be type of bool!");

            Log.Info(this, "PrivateDialogEnabled set to true by filter.");
            // A false from the caller is replaced, so the exit point receives true for this signal
            // whatever was passed in.
            requestCall.DestinationMethodParameters[0] = true;
        }

         return base.ExecuteInternal(requestCall);
      }
   }
}
