/*
 * Implements IGuiMessageConnector by forwarding every call to a connector supplied through an
 * injected Lazy. The actual connector is created on the first call that reads Connector, not when
 * the proxy is built. After Dispose, Connector returns null, so any further forwarded call throws
 * a NullReferenceException.
 */
using ZenbeFen.InterpreterDtm.UserInterface.Interop;
using System;
using System.Runtime.InteropServices;
using ZenbeFen.Infrastructure;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement
{
    /// <summary>
    /// Marks the class as visible to COM clients, which reach the connector through this proxy.
    /// </summary>
    [ComVisible(true)]
    internal sealed class GuiMessageConnectorProxy : ManualMarshalByRefObject, IGuiMessageConnector
    {
        public GuiMessageConnectorProxy ([Inject] Lazy<IGuiMessageConnector> connector)
        {
            // Storing the Lazy does not create the connector yet.
            this._Connector = connector;
        }

        public override void Dispose()
        {
            // Dropping the Lazy releases this proxy's hold on the connector before the base class
            // disposes.
            this._Connector = null;
            base.Dispose();
        }

        public IGuiMessageConnector Connector
        {
            get
            {
                // The null-conditional returns null after Dispose instead of failing on the
                // cleared field.
                return this._Connector?.Value;
            }
        }

        public void RegisterGui(IGuiMessageClient client)
        {
            Connector.RegisterGui(client);
        }

        public void UnregisterGui(IGuiMessageClient client)
        {
            Connector.UnregisterGui(client);
        }

        public void SendRequest(string requestId, byte[] serializedMessages, IGuiMessageCallback callback)
        {
            Connector.SendRequest(requestId, serializedMessages, callback);
        }

        public void CancelRequest(string requestId)
        {
            Connector.CancelRequest(requestId);
        }

        public void SendCloseMeRequest(string invokeId)
        {
            Connector.SendCloseMeRequest(invokeId);
        }

        public void SendOnApplicationClosedEvent(string invokeId)
        {
            Connector.SendOnApplicationClosedEvent(invokeId);
        }

        public byte[] ShowMessageBox(byte[] requestBytes)
        {
            return Connector.ShowMessageBox(requestBytes);
        }

        public byte[] GetActiveDeviceTypeInformation()
        {
            return Connector.GetActiveDeviceTypeInformation();
        }

        public void SendCloseAttemptFailed (string invokeId, string reasonTitle, string reasonMessage)
        {
            Connector.SendCloseAttemptFailed (invokeId, reasonTitle, reasonMessage);
        }

        public void Remove(Guid invokeId, int functionId, IGuiMessageClient guiMessageClient)
        {
            Connector.Remove(invokeId, functionId, guiMessageClient);
        }

        private Lazy<IGuiMessageConnector> _Connector;
    }
}
