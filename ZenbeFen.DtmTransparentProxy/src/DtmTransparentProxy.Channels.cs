namespace ZenbeFen.DtmTransparentProxy
{
    public sealed partial class DTMTransparentProxy
    {
        /// <summary>
        /// The wrappers of the real DTM's channels, built by the first GetChannels call.
        /// </summary>
        private ChannelCollectionProxy _ChannelCollectionProxy;
    }
}
