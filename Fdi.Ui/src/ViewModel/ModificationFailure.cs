namespace Fdi.Ui.ViewModel
{
	/// <summary>
	/// Why the last parameter modification failed.
	/// </summary>
	public enum ModificationFailure
	{
		None,
		FailedToAcquireLock,
		PreEditActionFailed,
		InvalidModification,
		InvalidUserInput,
		FailedToWrite,
		PostEditActionFailed,
	}
}
