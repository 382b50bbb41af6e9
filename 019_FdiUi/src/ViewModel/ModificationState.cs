namespace Fdi.Ui.ViewModel
{
	/// <summary>
	/// Stage of a parameter modification: none, preparing (lock and pre-edit actions), pending
	/// (value edited), completing (write and post-edit actions), or failed.
	/// </summary>
	public enum ModificationState
	{
		None,
		PreparingModification,
		ModificationPending,
		CompletingModification,
		ModificationFailed,
		ModificationNone = None,
	}
}
