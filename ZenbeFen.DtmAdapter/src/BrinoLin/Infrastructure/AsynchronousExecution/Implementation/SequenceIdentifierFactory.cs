using System;
using System.Collections;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation
{
	/// <summary>
	/// Creates sequence identifiers. 
	/// Every sequence and every queue has to have own unique identifier.
	/// </summary>
	internal class SequenceIdentifierFactory
	{
		#region Public Constants

		/// <summary>
		/// Identifier value that does not denote any request.
		/// </summary>
		public const Int32 UndefinedRequestIdentifier = -1;

		#endregion // Public Constants

		#region Constructor

		/// <summary>
		/// The table is held by reference, not copied, so free intervals are computed from whatever
		/// sequences are registered at the time a search runs.
		/// </summary>
		internal SequenceIdentifierFactory(Hashtable sequences)
		{
			DbC.RequireParameterNotNull(this, sequences);

			_Sequences = sequences;

			MaxValue = MaxValueConst;
			DbC.Require(this, MaxValue > 0 && MaxValue < Int32.MaxValue, "Parameter maxValue is out of ranges");

			this.reset();
		}
		#region Private Members

		/// <summary>
		/// One below Int32.MaxValue so that MaxValue + 1, used as the upper sentinel in
		/// searchFreeInterval, cannot overflow.
		/// </summary>
		private const Int32 MaxValueConst = Int32.MaxValue - 1;
		/// <summary>
		/// Static, so every factory instance shares one lock even though each has its own interval.
		/// </summary>
		private static Object _SyncRoot = new Object();
		private Hashtable _Sequences;

		#endregion // Private Members
		/// <summary>
		/// Protected constructor for the SequenceIdentifierFactory.
		/// </summary>
		/// <param name="maxValue">
		/// The maximum identifier value.
		/// </param>
		protected SequenceIdentifierFactory(Hashtable sequences, Int32 maxValue)
		{
			DbC.RequireParameterNotNull(this, sequences);
            DbC.Require(this, maxValue > 0 && maxValue < Int32.MaxValue, "Parameter maxValue is out of ranges");
			_Sequences = sequences;
			MaxValue = maxValue;

			this.reset();
		}

		#endregion // Constructor


		#region Public Methods

		/// <summary>
		/// Creates new identifier.
		/// </summary>
		/// <returns>Return new identifier.</returns>
		public Int32 Create()
		{
			Int32 result;

			// The increment and interval search must happen as one step, otherwise two callers
			// could receive the same identifier.
			lock (_SyncRoot)
			{
				// Create next identifier
				_MinSequenceId++;

				// If no more values are available
				// we search for a new free interval.
				if (_MinSequenceId > _MaxSequenceId)
				{
					// Search new interval.
					this.searchFreeInterval();

					// Select new value
					_MinSequenceId++;
				}

				// Store the newly created value.
				result = _MinSequenceId;
			}

			// Return value.
			return result;
		}

		#endregion // Public methods

		#region Protected members

		/// <summary>
		/// The maximum SequenceId that will be assigned.
		/// </summary>
		protected Int32   MaxValue;

		/// <summary>
		/// Start value of the interval when are 
		/// identifiers apropriate.
		/// </summary>
		protected Int32   _MinSequenceId;

		/// <summary>
		/// End value of the interval when are 
		/// identifiers apropriate.
		/// </summary>
		protected Int32   _MaxSequenceId;

		#endregion // Protected members

		#region Private Methods

		/// <summary>
		/// Reset this instance of the SequenceIdentifierFactory.
		/// </summary>
		private void reset()
		{
			// Reinitialize counters
			_MinSequenceId = 0;
			// Identifiers are handed out from 1 to MaxValue; zero is never returned because Create
			// increments before reading.
			_MaxSequenceId = MaxValue;
		}


		/// <summary>
		/// Searches available interval for sequence identifiers.
		/// There must be some not used identifiers.
		/// </summary>
		private void searchFreeInterval()
		{
			// Create increments _MinSequenceId after this search, so each branch sets
			// _MinSequenceId one below the first free identifier.
			Boolean foundResult = false;

			// Sort all keys of the sequences in order to get sorted Ids
			ArrayList sequenceIdList = new ArrayList();
			sequenceIdList.AddRange(_Sequences.Keys);
			sequenceIdList.Sort();

			// If it is empty then reset it.
			if (sequenceIdList.Count == 0)
			{
				// With no registered sequences the whole range 1..MaxValue is free again.
				this.reset();
				foundResult = true;
			}

			if (!foundResult)
			{
				// First check if MinSequenceId is bigger than 1
				Int32 firstItem = (Int32)sequenceIdList[0];

				// If the first item in identifierCollection is 
				// greater then 1 then we have initial free identifier space.
				if (firstItem > 1)
				{
					foundResult = true;
					_MinSequenceId = 0;
					// For example, with a lowest used key of 5, the identifiers 1..4 become the
					// new interval.
					_MaxSequenceId = firstItem - 1;
				}
			}


			// Searches through all identifiers to find free hole.
			if (!foundResult)
			{
				// The keys are sorted, so the first gap between neighbours is the lowest free hole
				// above the first key.
				for (Int32 i = 0; i < sequenceIdList.Count; i++)
				{
					Int32 firstValue  = (Int32)sequenceIdList[i];
					// After the last key the gap runs to MaxValue; for example, with keys {1,2,3}
					// and MaxValue 10, the interval becomes 4..10.
					Int32 secondValue = MaxValue + 1;

					if (i + 1 < sequenceIdList.Count)
					{
						secondValue = (Int32)sequenceIdList[i + 1];
					}

					// Hole found
					if (secondValue - firstValue > 1)
					{
						foundResult = true;
						// For example, with neighbours 7 and 10, this gives _MinSequenceId 7, so
						// Create returns 8 and later calls can return 9.
						_MinSequenceId = firstValue;
						_MaxSequenceId = secondValue - 1;
						break;
					}
				}
			}

			// Check if developer did not corrupt the "asynchronousExecutionContexts" 
			// hash table
			DbC.Assert(this, foundResult, "It was not possible to find free interval "
										  + "for sequence identifier.");
		}

		#endregion // Private Methods
	}


}
