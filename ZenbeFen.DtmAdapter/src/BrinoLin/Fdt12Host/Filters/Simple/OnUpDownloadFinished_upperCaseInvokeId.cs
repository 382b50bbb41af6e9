/*
 * Upper-cases the invoke id of OnUploadFinished and OnDownloadFinished requests on the
 * asynchronous request path. For either signal the call must carry exactly two parameters, the
 * first a string. That string is replaced in the call's parameter array by its upper-case form, so
 * "ab12" becomes "AB12". Any other call is forwarded exactly as received.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple
{
   using System;

   internal sealed class OnUpDownloadFinished_upperCaseInvokeId : SimpleFilterBase
   {
      public OnUpDownloadFinished_upperCaseInvokeId(IDtmAdapterEnvironment env, string invariantFrameName, Version frameVersion)
          : base(env, invariantFrameName, frameVersion, "FDTSignals.IDtmEvents.OnUploadFinished.Request")
      {
      }

      protected override CallRuntimeInformation ExecuteRequest(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<object> requestId, CallRuntimeInformation requestCall)
      {
         if ((requestCall.DTMStateMachineSignal == FDTSignals.IDtmEvents.OnUploadFinished.Request)
             || (requestCall.DTMStateMachineSignal == FDTSignals.IDtmEvents.OnDownloadFinished.Request))
         {
            #region contract

            // These checks come before the cast so that the "as string" on the next step cannot
            // produce null; a null first parameter already fails the type test.
            DbC.Require(this, requestCall.DestinationMethodParameters.Length == 2, "Two parameters are expected for OnUp(Down)loadFinished.Request");
            DbC.Require(this, requestCall.DestinationMethodParameters[0] is string, "The first parameter of OnUp(Down)loadFinished.Request should be an invokeId");

            #endregion
            #region change parameters

            string parameter = requestCall.DestinationMethodParameters[0] as string;
            requestCall.DestinationMethodParameters[0] = parameter.ToUpper();
            
            #endregion
         }
         
         // Returning the call directly matches what the base ExecuteRequest would return; a null
         // here would make SimpleFilterBase drop the call.
         return requestCall;
      }
   }
}
