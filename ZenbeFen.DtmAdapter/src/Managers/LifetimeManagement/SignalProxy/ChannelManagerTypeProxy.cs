/*
 * Unpacks channel signal parameters for a ChannelManager. For the get and set calls it wraps the
 * manager's result in the matching signal Response type, so the caller receives a signal object
 * rather than a bare value; GetChannels returns the manager's result unwrapped.
 */
using Fdt100Data = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;

namespace ZenbeFen.DtmAdapter.Managers.LifetimeManagement.SignalProxy
{
    internal class ChannelManagerTypeProxy
    {
        #region Private data

        private readonly ChannelManager _ChannelManager;

        #endregion Private data

        #region Public methods

        public ChannelManagerTypeProxy(ChannelManager channelManager)
        {
            _ChannelManager = channelManager;
        }

        /// <summary>
        /// The parameter array is not read, and the result goes back exactly as the manager
        /// produces it, without a Response wrapper.
        /// </summary>
        public object GetChannels(object[] parameters)
        {
            return _ChannelManager.GetChannels();
        }

        public object GetChannelParameters(object[] parameters)
        {
            // The whole request object sits in slot 0 and carries channel, parameter path and
            // protocol id; any other type there throws InvalidCastException.
            var request = (Fdt100Data.SignalParameter.FDTSignals.IFdtChannelDataContainer.GetChannelParameters.Request)parameters[0];

            var returnValue = _ChannelManager.GetChannelParameters(request.DtmChannel, request.ParameterPath, request.ProtocolId);
            return new Fdt100Data.SignalParameter.FDTSignals.IFdtChannelDataContainer.GetChannelParameters.Response(returnValue);
        }

        public object SetChannelParameters(object[] parameters)
        {
            var request = (Fdt100Data.SignalParameter.FDTSignals.IFdtChannelDataContainer.SetChannelParameters.Request)parameters[0];

            // Same layout as the get call, plus the Parameters payload to write.
            var returnValue = _ChannelManager.SetChannelParameters(request.DtmChannel, request.ParameterPath, request.ProtocolId, request.Parameters);
            return new Fdt100Data.SignalParameter.FDTSignals.IFdtChannelDataContainer.SetChannelParameters.Response(returnValue);
        }

        #endregion Public methods
    }

}
