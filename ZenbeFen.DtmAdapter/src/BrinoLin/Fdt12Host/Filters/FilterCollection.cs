namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters
{
	using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base;
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
	using System.Collections;


	/// <summary>
	/// Collection of host filters that keeps track of the first and the last filter.
	/// </summary>
	internal class FilterCollection : IEnumerable
	{
		private IHostFilterConfiguration _FirstFilter = null;
		private IHostFilterConfiguration _LastFilter = null;
		/// <summary>
		/// Filters are kept in insertion order, which is the order they were added to the chain;
		/// enumeration and the indexer both follow it.
		/// </summary>
		private ArrayList _ArrayCollection = null;
		
		/// <summary>
		/// Constructor with default buffer size
		/// </summary>
		public FilterCollection() : this(5)
		{
		}		
		
		/// <summary>
		/// Constructor with specified buffer size
		/// </summary>
		/// <param name="capacity">initial buffer size</param>
		public FilterCollection(int capacity)
		{
			this._ArrayCollection = new ArrayList(capacity);
			this._FirstFilter = null;
			this._LastFilter = null;
		}

		/// <summary>
		/// Adds the next item to the end of the collection.
		/// </summary>
		/// <param name="nextFilter">The item to add.</param>
		/// <returns>index of the new inserted item.</returns>
		public int Add(IHostFilterConfiguration nextFilter)
		{
			// A null filter is rejected here, so FirstFilter and LastFilter are null only while
			// the collection is empty.
			DbC.RequireParameterNotNull(this,nextFilter);
			// The first filter is fixed by the first Add and never changes afterwards; later adds
			// only move LastFilter.
			if (this._ArrayCollection.Count == 0)
				this._FirstFilter = nextFilter;

			this._LastFilter = nextFilter;
			return this._ArrayCollection.Add(nextFilter);
		}

		/// <summary>
		/// Gets the item at the specified index
		/// </summary>
		/// <value>The item at the specified index</value>
		public IHostFilterConfiguration this[int index]
		{
			get
			{
				// Returns null rather than throwing if the stored item is not an
				// IHostFilterConfiguration; an index out of range still throws.
				return this._ArrayCollection[index] as IHostFilterConfiguration;
			}
		}

		/// <summary>
		/// Gets the value of the first filter
		/// </summary>
		/// <value>The value of the first filter</value>
		public IHostFilterConfiguration FirstFilter
		{
			get
			{
				return this._FirstFilter;
			}
		}

		/// <summary>
		/// Gets the value of the last filter
		/// </summary>
		/// <value>The value of the last filter</value>
		public IHostFilterConfiguration LastFilter
		{
			get
			{
				return this._LastFilter;
			}
		}

		/// <summary>
		/// Gets the number of elements actually contained in the collection.
		/// </summary>
		/// <value>The count. </value>
		public int Count
		{
			get
			{
				return this._ArrayCollection.Count;
			}
    
		}

		/// <summary>
		/// Determines whether this instance is empty.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance is empty; otherwise, <c>false</c>.
		/// </returns>
		public bool IsEmpty()
		{
			return this._ArrayCollection.Count ==0;
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the collection.
		/// </summary>
		/// <returns>
		/// An IEnumerator that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator GetEnumerator()
		{
			// Enumerates the underlying list directly, so adding a filter while enumerating
			// invalidates the enumerator.
			return this._ArrayCollection.GetEnumerator();
		}    
	}
}
