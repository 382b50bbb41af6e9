/*
 * Base for filters that sit in the call chain as their own entry point, server and client, so
 * subclasses can rewrite or drop calls. Synchronous calls go from Execute to the virtual
 * ExecuteInternal and, by default, to ExecuteDirect and the exit point. Asynchronous requests go
 * from ExecuteRequest to the virtual ExecuteRequest and on to RequiredServer, or are dropped when
 * it returns null. Responses go from ExecuteResponse to the virtual ExecuteResponse and on to
 * ProvidedClient. Every entry requires the filter to be initialized and the call container to be a
 * CallRuntimeInformation.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple
{
   using System;

   internal abstract class SimpleFilterBase : HostFilterBase, ISyncCallExecution, IAsyncCallExecutionServer, IAsyncCallExecutionClient
   {
      /// <summary>
      /// Signal is set once from the constructor. In the shown filters it is used only in log and
      /// contract messages; the matching compares DTMStateMachineSignal instead.
      /// </summary>
      public readonly string Signal;

      protected SimpleFilterBase(IDtmAdapterEnvironment env, string invariantFrameName, Version frameVersion, string signalToFilter)
          : base(env, invariantFrameName, frameVersion)
      {
            Signal = signalToFilter;
        }

      #region implement ISyncCallExecution

      /// <summary>
      /// The entry checks run before any override, so subclasses of ExecuteInternal can rely on a
      /// non-null CallRuntimeInformation.
      /// </summary>
      object ISyncCallExecution.Execute(ISyncCallContainer syncCall)
      {
         #region contract

         DbC.Require(this, this.IsInitialized, "Simple filter is not initialized, call method 'Initalize'");
         DbC.RequireParameterNotNull(this, syncCall);
         DbC.Require(this, syncCall is CallRuntimeInformation, "Parameter syncCall should be type of CallRuntimeInfrmation");

         #endregion

         return this.ExecuteInternal((CallRuntimeInformation)syncCall);
      }

      #endregion

      #region implement IAsyncCallExecutionServer

      void IAsyncCallExecutionServer.ExecuteRequest(
         Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<object> requestId, IAsyncCallContainer requestCall)
      {
         #region contract

         DbC.Require(this, this.IsInitialized, "Simple filter is not initialized, call method 'Initalize'");
         DbC.RequireParameterNotNull(this, requestCall);
         DbC.Require(this, requestCall is CallRuntimeInformation, "Parameter requestCall should be type of CallRuntimeInformation");

         #endregion

         // A subclass that returns null here stops the request. It is logged as a warning and
         // never reaches RequiredServer, so no response arrives through this filter for it.
         CallRuntimeInformation call = this.ExecuteRequest(requestId, (CallRuntimeInformation)requestCall);
         if (call != null)
         {
            base.RequiredServer.ExecuteRequest(requestId, call);
         }
         else
         {
            Log.Warn(this, "Skip execution of call due to filter result: " + requestCall);
         }
      }

      #endregion

      #region implement IAsyncCallExecutionClient

      void IAsyncCallExecutionClient.ExecuteResponse(
         Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<object> requestId, BrinoLinException result, IAsyncCallContainer responseCall)
      {
         #region contract

         DbC.Require(this, this.IsInitialized, "Simple filter is not initialized, call method 'Initalize'");
         // The result parameter must be non-null as well as the call, so every response passing
         // through carries a result object.
         DbC.RequireParameterNotNull(this, result);
         DbC.RequireParameterNotNull(this, responseCall);
         DbC.Require(this, responseCall is CallRuntimeInformation, "Parameter responseCall should be type of CallRuntimeInformation");

         #endregion

         CallRuntimeInformation call = this.ExecuteResponse(requestId, result, (CallRuntimeInformation)responseCall);

         #region contract

         // Unlike requests, responses cannot be dropped: an override that returns null breaks this
         // postcondition before ProvidedClient is reached.
         DbC.Ensure(this, call != null, "Function call ExecuteResponse returned null object!");
         #endregion

         base.ProvidedClient.ExecuteResponse(requestId, result, call);
      }

      #endregion

      #region Connect internal client/server/execution to filter

      /// <summary>
      /// These three sealed overrides make the filter itself the sync entry point, the async server
      /// and the async client, which routes all three paths through the explicit interface methods
      /// above.
      /// </summary>
      protected sealed override ISyncCallExecution InternalGetEntryPoint()
      {
         return this;
      }

      protected sealed override IAsyncCallExecutionServer InternalGetServer()
      {
         return this;
      }

      protected sealed override IAsyncCallExecutionClient InternalGetClient()
      {
         return this;
      }

      #endregion

      #region override to execute call with filter

      /// <summary>
      /// Default is a pass-through. Overrides return the original call, a rebuilt one, or null to
      /// skip the call.
      /// </summary>
      protected virtual CallRuntimeInformation ExecuteRequest(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<object> requestId, CallRuntimeInformation requestCall)
      {
         return requestCall;
      }

      /// <summary>
      /// Default is a pass-through. Overrides must not return null, as the caller ensures a
      /// non-null result.
      /// </summary>
      protected virtual CallRuntimeInformation ExecuteResponse(
         Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<object> requestId, BrinoLinException result, CallRuntimeInformation responseCall)
      {
         return responseCall;
      }

       /// <summary>
       /// Overrides usually change the call and then call this base version, so the call still
       /// reaches the exit point.
       /// </summary>
       protected virtual object ExecuteInternal(CallRuntimeInformation syncCall)
       {
           return ExecuteDirect(syncCall);
       }
       /// <summary>
       /// Kept separate from ExecuteInternal so a subclass can reach the exit point without going
       /// through its own override. ExitPoint must be set before any synchronous call.
       /// </summary>
       protected object ExecuteDirect(CallRuntimeInformation syncCall)
       {
           #region contract

           DbC.RequireMemberNotNull(this, ExitPoint);
           #endregion

           return this.ExitPoint.Execute(syncCall);
       }
       #endregion
   }
}
