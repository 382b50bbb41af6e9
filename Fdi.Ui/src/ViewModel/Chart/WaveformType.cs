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

		// The names 035's graph view and its data-grid selector give these kinds.
		HORIZONTAL = Horizontal,
		VERTICAL = Vertical,
		HorizontalFFT = Horizontal,
		VerticalFFT = Vertical,
	}
}
