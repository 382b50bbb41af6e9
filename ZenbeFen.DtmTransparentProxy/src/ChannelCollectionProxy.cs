/*
 * Stores channels both in an insertion-ordered list and in an id-keyed table, filled together by
 * the internal Add and read through the COM-facing indexer and enumerators. The indexer treats a
 * string key as a channel id and any other key as a one-based position converted with
 * Convert.ToInt32. Lookup failures go to the exceptions handler of the shared RuntimeInformation
 * and give null instead of throwing. ToString reports the instance name, the count and the ids in
 * sorted order.
 */
namespace ZenbeFen.DtmTransparentProxy
{
    using System;
    using System.Collections;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using Jigfdt.Fdt100;
    using log4net;

    /// <summary>
    /// Collection of <see cref="IFdtChannel"/>.
    /// </summary>
    [ComVisible(true)]
    public partial class ChannelCollectionProxy : IFdtChannelCollection, IEnumerable
    {
        #region===Ctor&Dtor
        internal ChannelCollectionProxy(string dtmProxyInstance, RuntimeInformation runtimeInformation)
        {
            // The counter's current value is appended and then incremented, so a proxy instance
            // "dtm_3" with counter 0 gives "dtm_3_chCol_0".
            this._Instance = dtmProxyInstance + "_chCol_" + (_s_InstanceCounter++).ToString();
            this._Channels = new ArrayList();
            this._IdToChannel = new Hashtable();
            this._RuntimeInformation = runtimeInformation;
        }
        #endregion

        #region ===Member and methods implementing 'IFdtChannelCollection'
        int IFdtChannelCollection.Count
        {
            get
            {
                return _Channels.Count;
            }
        }

        IFdtChannel IFdtChannelCollection.get_Item(ref object key)
        {
            IFdtChannel res = null;
            try
            {
                // An empty collection returns null before the key is examined, so even a key that
                // cannot be converted causes no exception here.
                if (_Channels.Count != 0)
                {
                    if (key is string)
                    {
                        // get by id
                        string keyText = key as string;
                        // An unknown id leaves the result null rather than throwing.
                        if (_IdToChannel.Contains(keyText))
                        {
                            res = _IdToChannel[keyText] as IFdtChannel;
                        }
                    }
                    else
                    {
                        // get by index
                        int index = Convert.ToInt32(key);
                        // Positions are one-based: key 1 reads element 0. A key of 0, or one above
                        // Count, throws ArgumentOutOfRangeException, and a non-numeric key throws
                        // while converting; both are caught below.
                        res = (IFdtChannel)_Channels[index - 1];
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only reported, so the caller still receives null.
                _RuntimeInformation.ExceptionsHandler.ProcessExceptionHandling(MethodInfo.GetCurrentMethod(), ex);
            }
            return res;
        }

        IEnumerator IFdtChannelCollection.GetEnumerator()
        {
            return _Channels.GetEnumerator();
        }
        #endregion

        #region ===Member and methods implementing 'IEnumerable'
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Channels.GetEnumerator();
        }
        #endregion

        #region--- internal methods ---
        internal void Add(string id, IFdtChannel channel)
        {
            // The table is updated first, so a duplicate or null id throws before the list changes
            // and the two stores keep the same count.
            this._IdToChannel.Add(id, channel);
            this._Channels.Add(channel);
        }
        #endregion

        #region--- public methods ---
        public override string ToString()
        {
            StringBuilder res = new StringBuilder();

            res.Append("ChannelCollectionProxy(");
            res.Append("_Instance=");
            res.Append(this._Instance);
            res.Append(", ");
            res.Append("Count= ");
            // The count comes from the id table, which Add keeps equal to the list count.
            res.Append(this._IdToChannel.Count);
            res.Append(Environment.NewLine);

            string[] ids = new string[this._IdToChannel.Count];
            this._IdToChannel.Keys.CopyTo(ids, 0);  // all elements are strings in this context!, see script: "IdToChannel.Add(((IFdtChannel)channel).id, proxyChannel)"
            // Sorting makes the listing independent of hash order.
            Array.Sort(ids);

            foreach (string id in ids)
            {
                res.Append(id);
                res.Append(Environment.NewLine);
            }

            res.Append(")");

            return res.ToString();
        }
        #endregion
    }
}
