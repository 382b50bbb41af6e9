using System.Collections;
using System.Runtime.InteropServices;

namespace ZenbeFen.DtmAdapter.BrinoLin.FDT12Host
{
	/// <summary>
	/// Keyed by channel id. Hashtable keys are case-sensitive, unlike StringToCallback. Indexed
	/// access through the FDT interface is not supported, so host access is only by enumeration.
	/// </summary>
	[ComVisible(false)]
	sealed class FDTChannelCollection : Hashtable, Jigfdt.Fdt100.IFdtChannelCollection, System.Collections.IEnumerable
	{
		#region Methods 
		#region Add
		///<summary>
		///Adds a channel to the collection.
		///</summary>
		///<param name="channelId">
		///The unique dtm channel id.
		///</param>
		///<param name="channel">
		///The fdt channel interface.
		///</param>
		///<exception cref="System.ArgumentException">
		///The channelId parameter is not unique.
		///</exception>
		internal void Add(string channelId, FDTChannel channel)
		{
			// The cast to object selects Hashtable.Add. Without it the call would resolve to this
			// method and recurse. A duplicate id throws ArgumentException.
			this.Add(channelId, (object) channel);
		}//end Add

		#endregion Add

		#region IFdtChannelCollection.GetEnumerator
		/// <summary>
		/// Enumerates DictionaryEntry pairs of id and channel, not the channels alone.
		/// </summary>
		IEnumerator Jigfdt.Fdt100.IFdtChannelCollection.GetEnumerator()
		{
			return base.GetEnumerator();
		}
		#endregion IFdtChannelCollection.GetEnumerator

		#region Remove
		///<summary>
		///Removes a channel from the collection.
		///</summary>
		///<param name="channelId">
		///The unique dtm channel id.
		///</param>
		internal void Remove(string channelId)
		{
			base.Remove(channelId);
		}
		#endregion Remove

		#region GetChannel
		///<summary>
		///Gets a channel from the collection.
		///</summary>
		///<param name="channelId">
		///The unique dtm channel id.
		///</param>
		///<returns>
		///The fdt channel interface.
		///</returns>
		internal FDTChannel GetChannel(string channelId)
		{
			// An unknown id gives null, because the null indexer result casts to null.
			return (FDTChannel)base[channelId];
		}
		#endregion GetChannel


		#region Indexer 
		#region IFdtChannelCollection.this
		public Jigfdt.Fdt100.IFdtChannel get_Item(ref object pvarIndex)
		{
            throw new System.NotSupportedException("This function is not supported and must be not used");
        }
		#endregion IFdtChannelCollection.this

		#endregion Indexer 
		#endregion Methods 
	}//end class FDTChannelCollection
}
