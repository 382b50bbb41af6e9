/*
 * Holds conflicts in the order they are added and keeps running counts of critical and fixable
 * ones, so the existence checks need no scan. Every addition, including AddRange, goes through
 * Add, which updates the counts.
 */
using System.Collections;
using System.Collections.Generic;

namespace ZenbeFen.DtmManager.Interfaces
{
	public class Conflicts : IEnumerable<Conflict>
	{
		private int _FixableCount = 0;
		private int _CriticalCount = 0;
		public bool IsFixableExists
		{
			get
			{
				return _FixableCount > 0;
			}
		}

		public bool IsCriticalExists
		{
			get
			{
				return _CriticalCount > 0;
			}
		}

		public bool IsEmpty
		{
			get
			{
				return this._Inner.Count == 0;
			}
		}

		/// <summary>
		/// True for any kind of conflict, including warnings; it is always the opposite of IsEmpty.
		/// </summary>
		public bool HasErrors
		{
			get
			{
				return this._Inner.Count > 0;
			}
		}

		public void Add(Conflict conflict)
		{
			this._Inner.Add(conflict);
			ValidateItem(conflict);
		}

		private void ValidateItem(Conflict conflict)
		{
			// A conflict counts as critical or fixable by its runtime type; a warning raises
			// neither count.
			if(conflict is CriticalConflict)
			{
				_CriticalCount++;
			}
			if(conflict is FixableConflict)
			{
				_FixableCount++;
			}
		}

		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public IEnumerator<Conflict> GetEnumerator()
		{
			return this._Inner.GetEnumerator();
		}

		public void AddRange(IEnumerable<Conflict> conflicts)
		{
			foreach(var conflict in conflicts)
			{
				this.Add(conflict);
			}
		}

		public void Remove(FixableConflict conflict)
		{
			_Inner.Remove(conflict);
			_FixableCount--;
		}

		public Conflict this[int index]
		{
			get
			{
				return this._Inner[index];
			}
		}

		private readonly List<Conflict> _Inner = new List<Conflict>();
	}
}
