using System;
using System.Collections;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation
{
	/// <summary>
	/// Pre-allocates a fixed set of sequence identifiers and hands them out in order through
	/// NextRequestId.
	/// </summary>
	internal class RequestIdentifierCollection : IEnumerable
	{
		const int c_InitialSize = 1;

		private	int [] _RequestIdentifiers = null;
		private	int _Position = 0;

		/// <summary>
		/// a flag to smoothly detect from C# scripts asynchronouse "call stack deeper contexts" reusing the same RequestIdentifierCollection.
		/// </summary>
		bool _Disposed = false;

		#region	ctor(s)
		internal RequestIdentifierCollection (): this (c_InitialSize)
		{
		}	//	ctor()

		internal RequestIdentifierCollection (int collectionSize)
		{
			DbC.Assert (this, collectionSize > 0, "Value of the parameter collectionSize should be more than 0.");
			_RequestIdentifiers = new int [collectionSize];
			int		requestIdentifier = 0;
			// Every identifier is created up front, so Count equals the constructor size whether
			// or not the ids are ever used.
			for (int i = 0; i < _RequestIdentifiers.Length; i++)
			{
				requestIdentifier = CoRoutine.CreateSequenceIdentifier ();
				_RequestIdentifiers [i] = requestIdentifier;
			}
		}	//	ctor()
		#endregion


		#region Dispose Support
		/// <summary>
		/// a flag to smoothly detect from C# scripts asynchronouse "call stack deeper contexts" reusing the same RequestIdentifierCollection.
		/// </summary>
		protected bool Disposed
		{
			get
			{
				return _Disposed;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if(!this.Disposed)
			{
				// Dropping the array makes later access fail, so every guarded member must call
				// CheckDisposedState first.
				_RequestIdentifiers = null;
				_Disposed = true;
			}
		}

		/// <summary>
		/// Smoothly detect from C# scripts asynchronouse "call stack deeper contexts" reusing the same RequestIdentifierCollection.
		/// </summary>
		protected void CheckDisposedState()
		{
			DbC.RequireNotDisposed(this, this.Disposed);
		}
		#endregion


		public IEnumerator GetEnumerator ()
		{
			CheckDisposedState();

			return _RequestIdentifiers.GetEnumerator ();
		}	//	GetEnumerator()


		public void Reset ()
		{
			// Rewinds only the cursor; the same identifiers are handed out again, not new ones.
			_Position = 0; 
			return;
		}	//	Reset()

		public int CurrentRequestId
		{
			get
			{
				// No disposed check here, unlike NextRequestId; after Dispose the array is null.
				DbC.Assert (this, _Position < _RequestIdentifiers.Length, "Request Identifier is not available at the current iteration position.");
				return _RequestIdentifiers [_Position];
			}
		}

		public int NextRequestId ()
		{
			CheckDisposedState();
			// Each id can be taken once per pass; taking more than Count without Reset fails the
			// assertion.
			DbC.Assert (this, _Position < _RequestIdentifiers.Length, "Next Request Identifier is not available.");
			int requestId = _RequestIdentifiers [_Position];
			_Position++;
			return requestId;
		}	//	NextRequestId()

		public int this[int index]
		{
			get
			{
				CheckDisposedState();
				return _RequestIdentifiers [index];
			}
		}	// Default indexer

		public int Count
		{
			get
			{
				// Unguarded as well, so it fails once the array has been released.
				return _RequestIdentifiers.Length;
			}
		}	// Count
	}
}
