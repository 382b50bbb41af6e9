/*
 * Holds a fixed number of AsyncResult objects in an array whose size is set at construction and
 * never grows. The slots are filled either in order through Append or at chosen indexes through
 * SetAtPosition. The two methods cannot be mixed until Clear resets the collection. Lookups go by
 * index or by request identifier. The enumerator and the indexer return the raw slots, so slots
 * that were never filled come back as null. An implicit conversion and the AsyncResult property
 * both expose slot 0, which lets a one-element collection stand in for a single result.
 */
using System.Collections;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;


namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation
{
	internal sealed class AsyncResultCollection : IEnumerable
	{
		#region tyepdef's / enum's
			/// <summary>
			/// Records which insertion method the collection is locked into. It stays nothingAdded
			/// until the first Append or SetAtPosition call.
			/// </summary>
			private enum eUseKindToAddResult
			{
				nothingAdded = 0,
				usingAppend = 1,
				usingSetAtPosition = 2
			}
		#endregion

		/// <summary>
		/// Capacity used by the parameterless constructor.
		/// </summary>
		const int c_InitialSize = 1;

		private	AsyncResult [] _AsyncResults = null;
		/// <summary>
		/// Incremented on every Append or SetAtPosition call. Under Append it is also the index of
		/// the next free slot.
		/// </summary>
		private	int		_NumInsertions = 0;
		private eUseKindToAddResult _useKindToAddResult = eUseKindToAddResult.nothingAdded;

		#region	ctor(s)
		public AsyncResultCollection () : this (c_InitialSize)
		{
		}	//	ctor()

		public AsyncResultCollection (int collectionSize)
		{
			// A size of zero or less is rejected, so the array always has at least one slot.
			DbC.Require (this, collectionSize > 0, "Value of the parameter collectionSize should be more than 0.");
			_AsyncResults = new AsyncResult [collectionSize];
		}	//	ctor()
		#endregion

		#region	Collection Operations
		public IEnumerator GetEnumerator ()
		{
			return _AsyncResults.GetEnumerator ();
		}	//	GetEnumerator()

		/// <summary>
		/// Scans the slots in order, skipping null ones, and returns the first result with a
		/// matching RequestIdentifier. Returns null when none matches.
		/// </summary>
		private AsyncResult	searchAsyncResult (int requestIdentifier)
		{
			AsyncResult		asyncResult = null;
			foreach (AsyncResult ar in _AsyncResults)
			{
				if ((ar != null) && (ar.RequestIdentifier == requestIdentifier))
				{
					asyncResult = ar;
					break;
				}
			}
			return asyncResult;
		}	//	searchAsyncResult()


		public void Append (AsyncResult asyncResult)
		{
			DbC.RequireParameterNotNull (this, asyncResult);
			// Fails once as many insertions have been made as there are slots. With size 2, the
			// third Append is refused.
			DbC.Require (this, _AsyncResults.Length > _NumInsertions, "Collection is full. Value cannot be added into this collection.");
			// Append is allowed only while no insertion has been made or every earlier insertion
			// used Append.
			DbC.Require (this, (_useKindToAddResult == eUseKindToAddResult.nothingAdded) 
									|| (_useKindToAddResult == eUseKindToAddResult.usingAppend),
									"mixed use of Method Append() and SetAtPosition()");
			_useKindToAddResult = eUseKindToAddResult.usingAppend;
			_AsyncResults [_NumInsertions] = asyncResult;
			_NumInsertions++;
			return;
		}	//	Append()


		public void SetAtPosition (int position, AsyncResult asyncResult)
		{
			DbC.RequireParameterNotNull (this, asyncResult);
			// Only the upper bound is tested here. An index equal to or above Size is rejected.
			DbC.Require (this, position < _AsyncResults.Length, "Attempt to add result to non expected position.");
			DbC.Require (this, (_useKindToAddResult == eUseKindToAddResult.nothingAdded) 
									|| (_useKindToAddResult == eUseKindToAddResult.usingSetAtPosition),
									"mixed use of Method Append() and SetAtPosition()");
			_useKindToAddResult = eUseKindToAddResult.usingSetAtPosition;
			_AsyncResults [position] = asyncResult;
			// The count rises on every call. Setting the same position twice counts as two
			// insertions.
			_NumInsertions++;
			return;
		}	//	SetAtPosition


		public int Count
		{
			get
			{
				return _NumInsertions;
			}
		}	// Count

		public int FreeCount
		{
			get
			{
				// For example, with size 3 and one Append, this returns 2.
				return _AsyncResults.Length - _NumInsertions;
			}
		}	// FreeCount

		public int Size
		{
			get
			{
				return _AsyncResults.Length;
			}
		}	// Size

		public bool CanAppend ()
		{
			bool		bCanAppend = true;
			// Compares only capacity and insertion count. It does not check which insertion method
			// is active.
			if (_AsyncResults.Length <= _NumInsertions)
			{
				bCanAppend = false;
			}
			return bCanAppend;
		}	// CanAppend()

		public AsyncResult this [int index]
		{
			get
			{
				// The index must lie within 0 to Size-1. A slot in range that was never filled
				// returns null.
				DbC.Require (this, (index >= 0) && (_AsyncResults.Length > index), "AsyncResult object for specified index was not found in the collection.");
				return _AsyncResults [index];
			}	//	get()
		}	//	this ()

		/// <summary>
		/// Returns slot 0 when at least one insertion was made, otherwise null. After
		/// SetAtPosition(2, r) alone, slot 0 is still empty, so the result is null.
		/// </summary>
		public static implicit operator AsyncResult (AsyncResultCollection collection)
		{
			AsyncResult	unwrap = null;
			DbC.RequireParameterNotNull (typeof (AsyncResultCollection), collection);
			if (collection.Count > 0)
			{
				unwrap = collection [0];
			}
			return unwrap;
		}	//	ToAsyncResult()


		/// <summary>
		/// Same rule as the implicit conversion: slot 0 if Count is positive, otherwise null.
		/// </summary>
		public AsyncResult AsyncResult
		{
			get
			{
				AsyncResult	asyncResult = null;
				if (Count > 0)
				{
					asyncResult = this [0];
				}
				return asyncResult;
			}	//	GetAsyncResult
		}	// AsyncResult


		public AsyncResult GetByRequestId (int requestIdentifier)
		{
			AsyncResult	asyncResult = searchAsyncResult (requestIdentifier);
			// A missing identifier fails the assertion instead of returning null to the caller.
			DbC.Assert (this, asyncResult != null, "AsyncResult object for specified Request Identifier was not found in the collection.");
			return asyncResult;
		}	// GetByRequestId()


		public AsyncResult GetByIndex (int index)
		{
			return this [index];
		}	// GetByIndex()


		/// <summary>
		/// Nulls every slot and resets the count and the insertion mode, so either Append or
		/// SetAtPosition can be used again.
		/// </summary>
		public void Clear ()
		{
			int		size;
			size = _AsyncResults.Length;
			for (int i = 0; i < size; i++)
			{
				_AsyncResults [i] = null;
			}
			_NumInsertions = 0;
			_useKindToAddResult = eUseKindToAddResult.nothingAdded;
			return;
		}	//	Clear()
		#endregion
	}
}
