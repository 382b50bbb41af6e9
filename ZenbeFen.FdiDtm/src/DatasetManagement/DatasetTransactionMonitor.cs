/*
 * Defines dataset transaction states and the contract for reading the current state and holding a
 * state callback.
 */
using System;
using JetBrains.Annotations;

namespace ZenbeFen.FdiDtm.DatasetManagement
{
	public enum DatasetTransactionState
	{
		Started = 0,
		Closed = 1,
		Idle = 2
	}

	public interface IDatasetTransactionMonitor
	{
		DatasetTransactionState State { get; }
		Action<DatasetTransactionState> StateChangedAction { [NotNull] get; set; }
	}
}
