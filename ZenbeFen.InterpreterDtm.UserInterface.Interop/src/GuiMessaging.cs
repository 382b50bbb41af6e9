using System;
using System.Runtime.InteropServices;

namespace ZenbeFen.InterpreterDtm.UserInterface.Interop;

/// <summary>
/// Gives the UI control of a DTM the connector through which its user interface talks to the DTM.
/// </summary>
[ComVisible(true)]
public interface IGuiMessageConnectorProvider
{
    IGuiMessageConnector GetGuiMessageConnector();
}

/// <summary>
/// The DTM side of the user interface messaging: UI clients register here and send their serialized FDT 2
/// DtmRequestMessage lists; answers come back through an <see cref="IGuiMessageCallback"/>.
/// </summary>
[ComVisible(true)]
public interface IGuiMessageConnector
{
    void RegisterGui(IGuiMessageClient client);

    void UnregisterGui(IGuiMessageClient client);

    void SendRequest(string requestId, byte[] serializedMessages, IGuiMessageCallback callback);

    void CancelRequest(string requestId);

    void SendCloseMeRequest(string invokeId);

    void SendOnApplicationClosedEvent(string invokeId);

    void SendCloseAttemptFailed(string invokeId, string reasonTitle, string reasonMessage);

    void Remove(Guid invokeId, int functionId, IGuiMessageClient guiMessageClient);

    byte[] ShowMessageBox(byte[] requestBytes);

    byte[] GetActiveDeviceTypeInformation();
}

/// <summary>A user interface registered at an <see cref="IGuiMessageConnector"/>; the DTM pushes its events to it.</summary>
[ComVisible(true)]
public interface IGuiMessageClient
{
    string InvokeId { get; }

    string InstanceId { get; }

    void ReceiveDtmSpecificEvent(byte[] serializedEvents);

    void ReceiveTransactionStartedEvent();

    void ReceiveTransactionCommittedEvent(byte[] serializedDataSubsets);

    void ReceiveTransactionClosedEvent();

    void ReceiveCommunicationProgress();

    void UpdateStatusBar(int dtmConnectionState, int uiFunctionDatasetState, int statusFlag);

    void UpdateDtmSystemGuiLabel(string dtmSystemGuiLabel);
}

/// <summary>Receives the outcome of one <see cref="IGuiMessageConnector.SendRequest"/>.</summary>
[ComVisible(true)]
public interface IGuiMessageCallback
{
    void ReceiveResponse(byte[] serializedResponses);

    void RequestCancelled(string reason);

    void RequestFailed(byte[] serializedException, string exceptionTypes);
}

/// <summary>The UI control of a DTM function, removed by its host.</summary>
[ComVisible(true)]
public interface IFdiDtmUserControl
{
    void Remove();
}

/// <summary>
/// Lets the DTM's GUI-thread provider run queued work on the thread that created the DTM; the client identifier
/// names the pipe over which such requests arrive.
/// </summary>
[ComVisible(true)]
public interface IFdiDtmGuiThreadCallback
{
    void GuiThreadCallback();

    string GetClientIdentifier();
}
