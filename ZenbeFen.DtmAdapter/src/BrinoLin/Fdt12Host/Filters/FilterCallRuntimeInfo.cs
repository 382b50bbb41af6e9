/*
 * Produces a new CallRuntimeInformation built from a request's nested handle, state machine signal
 * and destination method parameters, combined with a replacement attribute array. The private
 * constructor leaves the static factory as the only entry point.
 */
using System;

using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces;


namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters
{
   internal sealed class FilterCallRuntimeInfo
   {
      private FilterCallRuntimeInfo()
      {
      }

      public static CallRuntimeInformation CreateWithChangedAttributes(CallRuntimeInformation requestCall, Attribute[] attributes)
      {
         ICallRuntimeInformation call = new CallRuntimeInformation(
                                           requestCall.NestedHandle,
                                           attributes,
                                           requestCall.DTMStateMachineSignal,
                                           requestCall.DestinationMethodParameters
                                        );

         return call as CallRuntimeInformation;
      }
   }
}
