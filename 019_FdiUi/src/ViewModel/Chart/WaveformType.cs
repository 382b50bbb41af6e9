namespace Fdi.Ui.ViewModel.Chart
{
	/// <summary>
	/// The kind of a waveform, from the type element of the UID WaveformT.
	/// </summary>
	public enum WaveformType
	{
		Horizontal,
		Vertical,
		XY,
		YT,
	}
}
