/*
 * Turns outgoing communication callbacks into signals for a SignalSplitter state machine and turns
 * the state machine's answer into the callback's return value. Each callback builds an attribute
 * array that describes the call: outgoing, synchronous or asynchronous kind, and, for some calls,
 * a default return value and a flag that a return value is required. It then wraps its arguments
 * in a request data container, bundles everything into a CallRuntimeInformation through
 * CreateCallInformation, and passes it to SendAndExecute. Dispose clears the shared state machine
 * reference, and CheckDisposedState throws once disposal has happened.
 */
using System;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using FDTSignals = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.FDTSignals;
using IFdtCommunicationDataContainer = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtCommunicationDataContainer;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;

namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDTOutgoingCallAdapter
{
  /// <summary>
  /// Abstract Base Class for CallBack classes
  /// </summary>
  internal abstract class CallbacksBase : IDisposable
  {
    /// <summary>
    /// Set by Dispose(bool) whether or not disposing is true, so CheckDisposedState reports
    /// disposal even after a finalizer-style call.
    /// </summary>
    private  bool _Disposed = false;
    private SignalSplitter _DTMStateMachine;
    protected SignalSplitter DTMStateMachine
    {
      get { return _DTMStateMachine; }
    }

    /// <summary>
    /// The state machine is required up front because every callback sends through it, and the base
    /// class never replaces it.
    /// </summary>
    internal CallbacksBase(SignalSplitter dtmStateMachine)
    {
      DbC.RequireParameterNotNull(this, dtmStateMachine);
      _DTMStateMachine = dtmStateMachine;
    }

    /// <summary>
    /// Standard dispose pattern: managed cleanup runs, then finalization is suppressed for this
    /// instance.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    /// <summary>
    /// The reference is cleared only on the first managed dispose, so repeated Dispose calls do
    /// nothing more. After disposal the DTMStateMachine property returns null.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // free managed resources
        if (!_Disposed)
        {
          _DTMStateMachine = null;
        }
      }
      _Disposed = true;
    }

    protected void CheckDisposedState()
    {
      if (_Disposed)
        throw new ObjectDisposedException(GetType().ToString());
    }

    /// <summary>
    /// Creates a Callinformation Object for using in the code.
    /// </summary>
    /// <param name="signal"></param>
    /// <param name="nestedHandleObject"></param>
    /// <param name="attributes"></param>
    /// <param name="callParametes"></param>
    /// <returns></returns>
    protected CallRuntimeInformation CreateCallInformation(HostSignal signal, NestedHandleObject nestedHandleObject, Attribute[] attributes,
        params object[] callParametes)
    {
      // Check Preconditions
      DbC.RequireMemberNotNull(this, signal);
      // The signal and the attribute array must be non-null. callParametes may be empty, as with
      // GetSupportedProtocols, which passes no containers.
      DbC.RequireParameterNotNull(this, attributes);

      return new CallRuntimeInformation(nestedHandleObject, attributes, signal, callParametes);
    }

    /// <summary>
    /// Creates a Callinformation Object for using in the code.
    /// </summary>
    /// <param name="signal"></param>
    /// <param name="nestedHandleObject"></param>
    /// <param name="attributes"></param>
    /// <param name="callParametes"></param>
    /// <returns></returns>
    protected CallRuntimeInformation CreateCallInformation(ISignalConnector sender, HostSignal signal, NestedHandleObject nestedHandleObject, Attribute[] attributes,
        params object[] callParametes)
    {
      // Check Preconditions
      DbC.RequireMemberNotNull(this, signal);
      // Same checks as the other overload. This one also records the sender, which the runtime
      // information carries alongside the call.
      DbC.RequireParameterNotNull(this, attributes);

      return new CallRuntimeInformation(sender, nestedHandleObject, attributes, signal, callParametes);
    }
  }

  /// <summary>
  /// This class handles the callbacks from FDT interfaces for communication.
  /// </summary>
  internal class CommunicationCallbacks : CallbacksBase, ICommunicationCallbacks
  {
    /// <summary>
    /// All behaviour comes from the base class; this type adds only the explicit interface
    /// implementations below.
    /// </summary>
    public CommunicationCallbacks(SignalSplitter dtmStateMachine)
      : base(dtmStateMachine)
    { }

    #region ICommunicationCallbacks Member

    /// <summary>
    /// An asynchronous notification with no default or required return value, so whatever
    /// SendAndExecute returns is ignored and the caller gets no result.
    /// </summary>
    void ICommunicationCallbacks.AbortRequest(NestedHandleObject nestedHandleObject, bool abortPrimaryConnection, string fieldbusFrame)
    {
      Attribute[] attributes = new Attribute[2]
                                 {
                                   new FDTOutgoingAttribute(),
                                   new AsynchronousAttribute(AsynchronousCallType.AsynchronousNotification)
                                 };

      IFdtCommunicationDataContainer.Outgoing.Abort.Request signalContainer = new IFdtCommunicationDataContainer.Outgoing.Abort.Request(abortPrimaryConnection, fieldbusFrame);

      CallRuntimeInformation rtci = CreateCallInformation(FDTSignals.IFdtCommunication.Outgoing.Abort.Request, nestedHandleObject, attributes, signalContainer);
      DTMStateMachine.SendAndExecute(rtci.DTMStateMachineSignal, rtci);
    }

    /// <summary>
    /// The only callback that forwards a sender, so it uses the CreateCallInformation overload that
    /// takes an ISignalConnector.
    /// </summary>
    bool ICommunicationCallbacks.ConnectRequestRequest(ISignalConnector sender, NestedHandleObject nestedHandleObject, String invokeId, String protocolId, String fieldbusFrame)
    {
      Attribute[] attributes = new Attribute[4]
      {
        new FDTOutgoingAttribute(),
        new AsynchronousAttribute(AsynchronousCallType.AsynchronousRequest),
        new DefaultReturnValueAttribute(DefaultReturnValues.IFdtCommunication.ConnectRequestOutgoing),
        new ReturnValueRequiredAttribute()
      };

      IFdtCommunicationDataContainer.Outgoing.ConnectRequest.Request fdtSignalContainer = new IFdtCommunicationDataContainer.Outgoing.ConnectRequest.Request(invokeId, protocolId, fieldbusFrame);

      CallRuntimeInformation rtci = CreateCallInformation(sender, FDTSignals.IFdtCommunication.Outgoing.ConnectRequest.Request, nestedHandleObject, attributes, fdtSignalContainer);
      IFdtCommunicationDataContainer.Outgoing.ConnectRequest.Response fdtResponseSignalContainer = DTMStateMachine.SendAndExecute(rtci.DTMStateMachineSignal, rtci) as IFdtCommunicationDataContainer.Outgoing.ConnectRequest.Response;

      // The "as" cast yields null when the state machine returns null or a different type, and
      // both cases count as not accepted. For example, a Response with RequestAccepted false also
      // gives false.
      return fdtResponseSignalContainer != null && fdtResponseSignalContainer.RequestAccepted;
    }

    /// <summary>
    /// Same shape as ConnectRequestRequest, but without a sender and without a protocol id in the
    /// request container.
    /// </summary>
    bool ICommunicationCallbacks.DisconnectRequestRequest(NestedHandleObject nestedHandleObject, String invokeId, String fieldbusFrame)
    {
      Attribute[] attributes = new Attribute[4]
      {
        new FDTOutgoingAttribute(),
        new AsynchronousAttribute(AsynchronousCallType.AsynchronousRequest),
        new DefaultReturnValueAttribute(DefaultReturnValues.IFdtCommunication.DisconnectRequestOutgoing),
        new ReturnValueRequiredAttribute()
      };

      IFdtCommunicationDataContainer.Outgoing.DisconnectRequest.Request fdtSignalContainer = new IFdtCommunicationDataContainer.Outgoing.DisconnectRequest.Request(invokeId, fieldbusFrame);

      CallRuntimeInformation rtci = CreateCallInformation(FDTSignals.IFdtCommunication.Outgoing.DisconnectRequest.Request, nestedHandleObject, attributes, fdtSignalContainer);
      IFdtCommunicationDataContainer.Outgoing.DisconnectRequest.Response fdtResponseSignalContainer = DTMStateMachine.SendAndExecute(rtci.DTMStateMachineSignal, rtci) as IFdtCommunicationDataContainer.Outgoing.DisconnectRequest.Response;

      // False unless a DisconnectRequest Response comes back with RequestAccepted set.
      return fdtResponseSignalContainer != null && fdtResponseSignalContainer.RequestAccepted;
    }

    /// <summary>
    /// Identical pattern to DisconnectRequestRequest, using the TransactionRequest signal and
    /// containers.
    /// </summary>
    bool ICommunicationCallbacks.TransactionRequestRequest(NestedHandleObject nestedHandleObject, String invokeId, String fieldbusFrame)
    {
      Attribute[] attributes = new Attribute[4]
      {
        new FDTOutgoingAttribute(),
        new AsynchronousAttribute(AsynchronousCallType.AsynchronousRequest),
        new DefaultReturnValueAttribute(DefaultReturnValues.IFdtCommunication.TransactionRequestOutgoing),
        new ReturnValueRequiredAttribute()
      };

      IFdtCommunicationDataContainer.Outgoing.TransactionRequest.Request fdtSignalContainer = new IFdtCommunicationDataContainer.Outgoing.TransactionRequest.Request(invokeId, fieldbusFrame);

      CallRuntimeInformation rtci = CreateCallInformation(FDTSignals.IFdtCommunication.Outgoing.TransactionRequest.Request, nestedHandleObject, attributes, fdtSignalContainer);
      IFdtCommunicationDataContainer.Outgoing.TransactionRequest.Response fdtResponseSignalContainer = DTMStateMachine.SendAndExecute(rtci.DTMStateMachineSignal, rtci) as IFdtCommunicationDataContainer.Outgoing.TransactionRequest.Response;

      // False unless a TransactionRequest Response comes back with RequestAccepted set.
      return fdtResponseSignalContainer != null && fdtResponseSignalContainer.RequestAccepted;
    }

    /// <summary>
    /// The only synchronous call in this class. It carries a fixed XML default return value and no
    /// data container.
    /// </summary>
    string ICommunicationCallbacks.GetSupportedProtocols(NestedHandleObject nestedHandleObject)
    {
      Attribute[] attributes = new Attribute[3]
      {
        new FDTOutgoingAttribute(),
        new DefaultReturnValueAttribute(@"<?xml version=""1.0""?><FDT xmlns=""x-schema:DTMProtocolsSchema.xml"" xmlns:fdt=""x-schema:FDTDataTypesSchema.xml""><fdt:BusCategories><fdt:BusCategory busCategory=""0000000007-0007-0004-0007-00000007""/></fdt:BusCategories></FDT>"),
        new SynchronousAttribute()
      };

      CallRuntimeInformation rtci = CreateCallInformation(FDTSignals.IFdtCommunication.Outgoing.GetSupportedProtocols.Request, nestedHandleObject, attributes);
      // A direct cast: a null result passes through as null, while a result that is not a string
      // throws InvalidCastException.
      return (String)DTMStateMachine.SendAndExecute(rtci.DTMStateMachineSignal, rtci);
    }

    #endregion
  }
}
