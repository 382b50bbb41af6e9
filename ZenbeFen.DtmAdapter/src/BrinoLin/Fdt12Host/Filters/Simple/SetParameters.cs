/*
 * Makes sure the adapter name passed to incoming SetParameters calls is "FDT" on the synchronous
 * path. A matching call must have exactly two parameters, the first a string. A non-empty name
 * that is not "FDT" is overwritten in the call's own parameter array and logged. Every call then
 * goes through the base ExecuteInternal to the exit point.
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
   /// Ensure that parameter AdapterName of method SetParameters is set to FDT
   /// </summary>
   internal sealed class SetParameters : SimpleFilterBase
   {
      public SetParameters(IDtmAdapterEnvironment env, string invariantFrameName, Version frameVersion)
          : base(env, invariantFrameName, frameVersion, "FDTSignals.IDtmParameter.Incoming.SetParameters.Request")
      {
      }

      protected override object ExecuteInternal(CallRuntimeInformation requestCall)
      {
         // result is the same object as requestCall, so the write below changes the incoming call
         // itself rather than a copy.
         CallRuntimeInformation result = requestCall;
         string requiredCommunicationProtocolName = "FDT";

         if (requestCall.DTMStateMachineSignal == FDTSignals.IDtmParameter.Incoming.SetParameters.Request)
         {
            // A null first parameter fails the string test, so adapterName below is never null.
            DbC.Require(this, requestCall.DestinationMethodParameters.Length == 2, "Signal Incoming.GetParameters must have only two parameter!");
            DbC.Require(this, requestCall.DestinationMethodParameters[0] is string, "First parameter of signal Incoming.GetParameters must be type of string!");

            string adapterName = (string)requestCall.DestinationMethodParameters[0];
			
            // An empty name is left as it is, and so is "FDT". For example, "HART" is replaced by
            // "FDT", while "" stays "". The comparison is ordinal, so "fdt" is also replaced.
            if ( (false == adapterName.Equals(string.Empty)) &&
                 (false == adapterName.Equals(requiredCommunicationProtocolName))
               )
            {
               Log.Info(this, "Change parameter of signal Incoming.SetParameters from " + adapterName + "to " + requiredCommunicationProtocolName + ".");
               result.DestinationMethodParameters[0] = requiredCommunicationProtocolName;
            }
         }

         return base.ExecuteInternal(result);
      }
   }
}
