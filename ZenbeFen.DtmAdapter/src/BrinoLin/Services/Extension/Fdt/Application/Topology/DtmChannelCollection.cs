/*
 * Keys channels by their identifier string in a Hashtable, with typed add and lookup helpers over
 * the untyped base.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology
{
    [ComVisible(false)]
    class DtmChannelCollection : Hashtable
    {
        /// <summary>
        /// Hashtable.Add throws ArgumentException when the channel id is already present.
        /// </summary>
        public void Add(string channelId, DtmChannel channel)
        {
            this.Add((object)channelId, (object)channel);
        }

        public DtmChannel GetChannel(string channelId)
        {
            // A missing id returns null, because the Hashtable indexer yields null for absent
            // keys.
            return (DtmChannel)this[(object)channelId];
        }
    }
}
