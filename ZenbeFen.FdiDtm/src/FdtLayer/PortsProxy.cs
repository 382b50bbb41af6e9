/*
 * Forwards the two-step port query to the communication manager, which is resolved through its
 * Lazy handle on the first call.
 */
using ZenbeFen.FdiDtm.FdtLayer;
using ZenbeFen.Infrastructure.LightInject;

using Fdt.Dtm;
using Fdt.Dtm.Network;
using System;

namespace ZenbeFen.FdiDtm.FdtLayer
{
	internal sealed class PortsProxy : IPorts
	{
		public PortsProxy([Inject] Lazy<CommunicationManager> communicationManager)
		{
			this._CommunicationManager = communicationManager;
		}

		private readonly Lazy<CommunicationManager> _CommunicationManager;
		public IPorts Ports { get { return this._CommunicationManager.Value; } }

		public IAsyncResult BeginGetPortInfo(AsyncCallback callback, object asyncState)
		{
			// The token returned here goes to EndGetPortInfo, which yields the PortInfo. This
			// contract offers no cancel call.
			return this.Ports.BeginGetPortInfo(callback, asyncState);
		}

		public PortInfo EndGetPortInfo(IAsyncResult asyncResult)
		{
			return this.Ports.EndGetPortInfo(asyncResult);
		}
	}
}
