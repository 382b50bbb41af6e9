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

		// The names the views (034's grid, 035's waveform data grid) give these stages.
		NotStarted = None,
		Displaying = None,
		PreparingForModification = PreparingModification,
		OK = ModificationPending,
		DataIsModified = ModificationPending,
		BeingSaved = CompletingModification,
		Failed = ModificationFailed,
		UpdateFailed = ModificationFailed,
	}
}
