namespace Fdi.Ui.ViewModel.Layout
{
	/// <summary>
	/// Progress of the first layout of a menu view model.
	/// </summary>
	public enum InitializationState
	{
		Uninitialized,
		Initializing,
		InitializationSucceeded,
		InitializationFailed,
	}
}
