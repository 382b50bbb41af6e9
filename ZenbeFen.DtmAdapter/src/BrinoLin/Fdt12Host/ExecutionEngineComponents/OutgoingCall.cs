/*
 * Immutable description of one queued outgoing call: the callback that carries it out, the thread
 * mode that decides where it runs, an operation identifier and the call container. The constructor
 * enforces a non-null callback and container and rejects ThreadModes.Default. As a result, the
 * dispatch code in OutgoingCallsManager only meets concrete modes.
 */
using System.Threading;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;

using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;


namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents
{
   internal sealed class OutgoingCall
   {
      public readonly IAsyncCallContainer CallContainer;
      /// <summary>
      /// Invoked with this OutgoingCall as its state argument, both when queued on the thread pool
      /// and when a parked thread runs it.
      /// </summary>
      public readonly WaitCallback AsynchronousCallback;
      public readonly ThreadModes ThreadMode;
      /// <summary>
      /// Not checked for null. OutgoingCallsManager reads its Name only inside a try block when
      /// logging a failed dispatch.
      /// </summary>
      public readonly ManualDtmOperation<object> CallIdentifier;

      public OutgoingCall(WaitCallback asynchronousCallback, ThreadModes threadMode, ManualDtmOperation<object> callIdentifier, IAsyncCallContainer callContainer)
      {
         DbC.RequireParameterNotNull(this, asynchronousCallback);
         DbC.RequireParameterNotNull(this, callContainer);
         DbC.Require(this, threadMode != ThreadModes.Default, "Default execution mode is not possible here");

         this.AsynchronousCallback = asynchronousCallback;
         this.CallContainer = callContainer;
         this.ThreadMode = threadMode;
         this.CallIdentifier = callIdentifier;
      }
   }
}
