/*
 * Forwards the IOnlineOperation contract to the communication manager held behind a Lazy handle.
 * That contract covers reading data from the device, writing data to it, and querying its status.
 * The manager is resolved on the first call and reused afterwards. Building the proxy therefore
 * costs nothing until a device operation, SupportedTransfers or the status event is first touched.
 */
using ZenbeFen.FdiDtm.FdtLayer;
using ZenbeFen.Infrastructure.LightInject;

using Fdt;
using Fdt.Dtm;
using System;

namespace ZenbeFen.FdiDtm.FdtLayer
{
	internal sealed class OnlineOperationProxy : IOnlineOperation
	{
		public OnlineOperationProxy([Inject] Lazy<CommunicationManager> communicationManager)
		{
			this._CommunicationManager = communicationManager;
		}

		private readonly Lazy<CommunicationManager> _CommunicationManager;
		public IOnlineOperation OnlineOperation { get { return this._CommunicationManager.Value; } }

		public System.IAsyncResult BeginReadDataFromDevice(ProgressCallback progress, System.AsyncCallback callback, object asyncState)
		{
			// The manager receives the same IAsyncResult through Begin, Cancel and End. The token
			// returned here is the one to hand to CancelReadDataFromDevice or
			// EndReadDataFromDevice. The End methods of both transfers return nothing.
			return this.OnlineOperation.BeginReadDataFromDevice(progress, callback, asyncState);
		}

		public void CancelReadDataFromDevice(System.IAsyncResult asyncResult)
		{
			this.OnlineOperation.CancelReadDataFromDevice(asyncResult);
		}

		public void EndReadDataFromDevice(System.IAsyncResult asyncResult)
		{
			this.OnlineOperation.EndReadDataFromDevice(asyncResult);
		}

		public System.IAsyncResult BeginWriteDataToDevice(ProgressCallback progress, System.AsyncCallback callback, object asyncState)
		{
			return this.OnlineOperation.BeginWriteDataToDevice(progress, callback, asyncState);
		}

		public void CancelWriteDataToDevice(System.IAsyncResult asyncResult)
		{
			this.OnlineOperation.CancelWriteDataToDevice(asyncResult);
		}

		public void EndWriteDataToDevice(System.IAsyncResult asyncResult)
		{
			this.OnlineOperation.EndWriteDataToDevice(asyncResult);
		}

		/// <summary>
		/// Device status has only a Begin and End pair here, with no cancel call. The status itself
		/// comes back from EndReadDeviceStatus.
		/// </summary>
		public System.IAsyncResult BeginReadDeviceStatus(ProgressCallback progress, System.AsyncCallback callback, object asyncState)
		{
			return this.OnlineOperation.BeginReadDeviceStatus(progress, callback, asyncState);
		}

		public DeviceStatus EndReadDeviceStatus(System.IAsyncResult asyncResult)
		{
			return this.OnlineOperation.EndReadDeviceStatus(asyncResult);
		}

		public SupportedTransfer SupportedTransfers { get { return this.OnlineOperation.SupportedTransfers; } }

		public event DeviceStatusChangedEventHandler DeviceStatusChanged
		{
			add { this.OnlineOperation.DeviceStatusChanged += value; }
			remove { this.OnlineOperation.DeviceStatusChanged -= value; }
		}
	}
}
