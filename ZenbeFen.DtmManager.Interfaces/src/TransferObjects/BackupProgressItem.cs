namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	/// <summary>
	/// Container for different types of backup operations.
	/// </summary>
	public struct BackupProgressItem
	{
		/// <summary>
		/// Count is the number of entries of the given backup entry type.
		/// </summary>
		public BackupProgressItem(int count, BackupEntryType type)
		{
			this.Count = count;
			this.BackupEntryType = type;
		}

		public int Count;

		public BackupEntryType BackupEntryType;
	}
}
