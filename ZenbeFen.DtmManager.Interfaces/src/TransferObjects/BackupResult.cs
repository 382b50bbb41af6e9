/*
 * Immutable backup outcome with a code, a file name and optional error details.
 */
namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	/// <summary>
	/// Container for backup result.
	/// </summary>
	public class BackupResult
	{
		/// <summary>
		/// Built by the private constructor, so its code is the enum default and both strings are
		/// null.
		/// </summary>
		public static readonly BackupResult Empty = new BackupResult();

		public BackupResult(BackupResultCodes code, string fileName, string errorDetails = null)
		{
			this.Code = code;
			FileName = fileName;
			ErrorDetails = errorDetails;
		}

		private BackupResult()
		{
		}

		public string FileName { get; }

		public BackupResultCodes Code { get; }

		public string ErrorDetails { get; }
	}
}
