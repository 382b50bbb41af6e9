namespace ZenbeFen.DtmTransparentProxy
{
    using System.Collections;

    public partial class ChannelCollectionProxy
    {
        /// <summary>
        /// Numbers the collections of the process.
        /// </summary>
        private static int _s_InstanceCounter;

        private readonly string _Instance;

        /// <summary>
        /// The channel wrappers in the order they were added (1-based for get_Item).
        /// </summary>
        private readonly ArrayList _Channels;

        /// <summary>
        /// The same wrappers by channel id.
        /// </summary>
        private readonly Hashtable _IdToChannel;

        private readonly RuntimeInformation _RuntimeInformation;
    }
}
