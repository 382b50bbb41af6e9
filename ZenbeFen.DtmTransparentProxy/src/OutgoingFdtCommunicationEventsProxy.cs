/*
 * Relays the four communication events unchanged to a wrapped target and tags each wrapper with an
 * instance label; it does not check the target for null.
 */
using Jigfdt.Fdt100;

namespace ZenbeFen.DtmTransparentProxy
{
	public class OutgoingFdtCommunicationEventsProxy : IFdtCommunicationEvents
	{
		private readonly IFdtCommunicationEvents _realTarget;
        private readonly string _Instance;
        /// <summary>
        /// Static, so the numbering runs across all wrappers in the process.
        /// </summary>
        private static int _s_thisInstanceCounter = 0;

		public OutgoingFdtCommunicationEventsProxy(IFdtCommunicationEvents realTarget, string instanceInfo)
		{
            _s_thisInstanceCounter++;
			_realTarget = realTarget;
            // Incremented before use, so the first wrapper built from "5" is labelled "5_1", and
            // the numbering continues across different instance labels.
            _Instance = instanceInfo + "_" + _s_thisInstanceCounter.ToString();
		}

		#region IFdtCommunicationEvents Members

		/// <summary>
		/// Each event is passed straight to the target; exceptions from it reach the caller.
		/// </summary>
		void IFdtCommunicationEvents.OnAbort(string communicationReference)
		{
			_realTarget.OnAbort(communicationReference);
		}

		void IFdtCommunicationEvents.OnConnectResponse(string invokeId, string response)
		{
			_realTarget.OnConnectResponse(invokeId, response);
		}

		void IFdtCommunicationEvents.OnDisconnectResponse(string invokeId, string response)
		{
			_realTarget.OnDisconnectResponse(invokeId, response);
		}

		void IFdtCommunicationEvents.OnTransactionResponse(string invokeId, string response)
		{
			_realTarget.OnTransactionResponse(invokeId, response);
		}

		#endregion
	}
}
