/*
 * Forwards the INetworkData contract to the communication manager, which the injected Lazy handle
 * creates only when a member is first used. Address info, network data, the active protocol list
 * and both change events pass straight through. The proxy stores nothing besides the handle.
 */
using ZenbeFen.FdiDtm.FdtLayer;
using ZenbeFen.Infrastructure.LightInject;

using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.Network;
using System;

namespace ZenbeFen.FdiDtm.FdtLayer
{
	internal sealed class NetworkDataProxy : INetworkData
	{
		public NetworkDataProxy([Inject] Lazy<CommunicationManager> communicationManager)
		{
			this._CommunicationManager = communicationManager;
		}

		private readonly Lazy<CommunicationManager> _CommunicationManager;
		/// <summary>
		/// Returns the manager itself, so the getter and setter of ActiveProtocols both act on that
		/// one instance, and so do the event subscriptions.
		/// </summary>
		public INetworkData NetworkData { get { return this._CommunicationManager.Value; } }

		public AddressInfo GetAddressInfo(System.Guid protocolId)
		{
			return this.NetworkData.GetAddressInfo(protocolId);
		}

		public void SetAddressInfo(AddressInfo deviceAddresses)
		{
			this.NetworkData.SetAddressInfo(deviceAddresses);
		}

		public NetworkDataInfo GetNetworkDataInfo(System.Guid protocolId)
		{
			return this.NetworkData.GetNetworkDataInfo(protocolId);
		}

		public void SetNetworkData(NetworkData networkData)
		{
			this.NetworkData.SetNetworkData(networkData);
		}

		public FdtList<BusCategory> ActiveProtocols
		{
			get { return this.NetworkData.ActiveProtocols; }
			set { this.NetworkData.ActiveProtocols = value; }
		}

		public event AddressInfoChangedEventHandler AddressInfoChanged
		{
			add { this.NetworkData.AddressInfoChanged += value; }
			remove { this.NetworkData.AddressInfoChanged -= value; }
		}

		public event NetworkDataInfoChangedEventHandler NetworkDataInfoChanged
		{
			add { this.NetworkData.NetworkDataInfoChanged += value; }
			remove { this.NetworkData.NetworkDataInfoChanged -= value; }
		}
	}
}
