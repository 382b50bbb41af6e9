/*
 * Message box kinds numbered 0 to 9, each also reachable under a second name with the same value.
 */
namespace Fdi.Ui
{
	public enum MessageBoxKind
	{
		FailedToAcquireLock = 0,
		UipCouldNotCloseProperly = 1,
		FailedToModifyParameter = 2,
		PreEditActionOfParameterFailed = 3,
		PostEditActionOfParameterFailed = 4,
		FailedToModifyWaveform = 5,
		FailedToWriteZoomingValues = 6,
		FailedToInitializeMenu = 7,
		FailedToCreateEddWindow = 8,
		FileOverwirtePrompt = 9,

		// Other names of the kinds above (the DTM's device window factory uses them).
		DeviceLockError = FailedToAcquireLock,
		/// <summary>
		/// Each alias shares its target's value, so Enum.ToString or Enum.GetName on such a value
		/// may return either name, and a switch cannot list both an alias and its target as cases.
		/// </summary>
		MethodError = UipCouldNotCloseProperly,
		ParameterWriteError = FailedToModifyParameter,
		PreEditActionError = PreEditActionOfParameterFailed,
		PostEditActionError = PostEditActionOfParameterFailed,
		WaveformUpdateError = FailedToModifyWaveform,
		WaveformZoomError = FailedToWriteZoomingValues,
		InitializeMenuError = FailedToInitializeMenu,
		WindowCreationError = FailedToCreateEddWindow,
		OverwriteObject = FileOverwirtePrompt,
	}
}
